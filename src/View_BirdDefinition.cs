/*
 * Detail panel for one bird that fills its title, image, rarity, class and discovery date from a
 * BirdDefinition. It keeps that definition so a later DoCall can play one of the bird's calls
 * through the audio source. ClearData drops the stored definition, after which DoCall does nothing
 * until UpdateVisuals runs again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class View_BirdDefinition : MonoBehaviour, IView<BirdDefinition>
{
    [SerializeField]
    private TMP_Text t_title;

    [SerializeField]
    private Image t_bigImage;

    [SerializeField]
    private TMP_Text t_rarity;

    [SerializeField]
    private TMP_Text t_discoveredon;

    [SerializeField]
    private TMP_Text t_class;

    [SerializeField]
    private RarityDisplay rarityDisplay;

    private BirdDefinition displayDefinition;

    [SerializeField]
    private AudioSource audioSource;

    public void UpdateVisuals(BirdDefinition displayDefinition)
    {
        // Kept only so DoCall knows which bird's calls to play.
        this.displayDefinition = displayDefinition;
        t_title?.SetText(displayDefinition.GetDisplayName());
        t_bigImage.sprite = displayDefinition.SpriteVisual;
        t_rarity?.SetText($"{displayDefinition.rarity}");
        t_class?.SetText(displayDefinition.GetClass());
        // The date comes from the local player's own record, looked up by the bird's item ID.
        t_discoveredon?.SetText("Discovered: " + PlayerDataManager.Instance.GetLocalPlayer().GetDiscoveryDateFor(displayDefinition.itemID));
        rarityDisplay?.UpdateVisuals(displayDefinition.rarity);
    }

    public void DoCall()
    {
        // This is false before any UpdateVisuals and after ClearData, so nothing plays then.
        if (displayDefinition)
        {
            // Stops whatever the source is playing before a new call starts.
            audioSource.Stop();
            // GetRandomCall returns an index into Calls, or -1 for a bird with no calls.
            int call = displayDefinition.GetRandomCall();
            if (call != -1)
                audioSource.PlayOneShot(displayDefinition.Calls[call]);
        }
    }

    public void ClearData()
    {
        displayDefinition = null;
    }
}
