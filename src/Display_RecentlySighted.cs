/*
 * Shows a bird's image, plus its name if the local player has unlocked it, or "???" if not.
 * SetData stores the bird and redraws, and the unlock status is looked up fresh on each redraw.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Display_RecentlySighted : MonoBehaviour, IUIListElement<BirdDefinition>
{
    [SerializeField] private Image birdImage;
    private UnlockStatus unlocked;
    [SerializeField] private TMP_Text birdName;
    [SerializeField] private Image bannerImage;

    private BirdDefinition birdDefinition;

    public void SetData(BirdDefinition data, Action<BirdDefinition> callback = null)
    {
        birdDefinition = data;
       UpdateVisuals(); 
    }

    public void ClearData()
    {
        
    }

    public void UpdateVisuals()
    {
        unlocked = PlayerDataManager.Instance.GetLocalPlayer().GetUnlockStatusOfBird(birdDefinition);
        
        // The image is shown even for a bird that is still locked; only the name is hidden.
        birdImage.sprite = birdDefinition.SpriteVisual;
        birdName.SetText(unlocked == UnlockStatus.unlocked ? birdDefinition.DisplayName : "???");

    }
}
