/*
 * List row for a bird definition. The Button on the same object is fetched in Awake and sends
 * clicks to the callback given in SetData, along with the stored bird. Redrawing hands the bird to
 * the view and sets the frame sprite that matches its rarity.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class Button_LifeList : MonoBehaviour, IUIListElement<BirdDefinition>
{
    [SerializeField] private Button button;
    private BirdDefinition thisBird;
    [SerializeField] private View_BirdDefinition view;
    [SerializeField] private Image _frame;

    private Action<BirdDefinition> OnBirdSelected;

    public void ClearData()
    {
        
    }

    private void Awake()
    {
        // Any serialized button is replaced by the Button on this object, which RequireComponent
        // ensures is present.
        button = GetComponent<Button>();
        button.onClick.AddListener(HandleBirdSelected);
    }

    public void HandleBirdSelected()
    {
        // Does nothing if SetData was never given a callback.
        OnBirdSelected?.Invoke(thisBird);
    }

    public void SetData(BirdDefinition data, Action<BirdDefinition> callback = null)
    {
        thisBird = data;
        OnBirdSelected = callback;

        UpdateVisuals();
    }

    public void UpdateVisuals()
    {
        view.UpdateVisuals(thisBird);
        // Needs SetData to have supplied a bird first, because the frame is chosen from its
        // rarity.
        _frame.sprite = UIDefaults.Instance.GetRarityFrameFor(thisBird.rarity);
    }
}
