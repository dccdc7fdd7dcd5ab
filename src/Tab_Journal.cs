/*
 * Drives a journal tab's look from its TabHeader's lock and selection events. Awake caches the
 * icon's sprite and subscribes to both events. HandleUnlocked stores the lock state and swaps in a
 * placeholder icon and locked color. HandleSelected is ignored while locked; otherwise it picks
 * left or right sprite states from UIDefaults, tints the icon and makes the selected tab
 * non-interactive.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Tab_Journal : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private RectTransform tabGraphic;
    [SerializeField] private Image icon;
    [SerializeField] private Sprite cachedIcon;
    [SerializeField] private TMP_Text tabTitle;
    private TabHeader tabHeader;
    [SerializeField] private Selectable selectable;
    
    private Vector2 originalAnchoredPosition;
    private Vector2 originalSizeDelta;
    private Tween moveTween;

    [SerializeField] private Vector2 _offset = new Vector2(10, 0);
    
    [SerializeField] private bool unlocked;
    [SerializeField] private bool _ignoreColorchange;
    [SerializeField] private TabDirection tabDirection;
    public enum TabDirection
    {
        TabLeft,
        TabRight
    }


    void Awake()
    {
        tabHeader = GetComponent<TabHeader>();
        // Cache original position and size
        originalAnchoredPosition = tabGraphic.anchoredPosition;
        originalSizeDelta = tabGraphic.sizeDelta;
        // The sprite set in the scene replaces the serialized value here, so HandleUnlocked can
        // restore it after showing the unknown-tab placeholder.
        cachedIcon = icon.sprite;
        tabHeader.OnSetLocked.AddListener(HandleUnlocked);
        tabHeader.OnSetSelected.AddListener(HandleSelected);
    }

    public void HandleSelected(bool selected)
    {
        // Selection changes are dropped while locked, so a locked tab keeps the placeholder sprite
        // and locked color that HandleUnlocked set.
        if(!unlocked) return;
        
        selectable.spriteState = GetTabState(selected, tabDirection);
        if (!_ignoreColorchange)
        {
            icon.color = selected ? UIDefaults.Instance.SelectedColor : UIDefaults.Instance.UnselectedColor;
        }

        // The selected tab cannot be clicked again, while unselected unlocked tabs stay
        // interactive.
        selectable.interactable = !selected;
    }
    
    private SpriteState GetTabState(bool selected, TabDirection tabDirection)
    {
        SpriteState state = new SpriteState();
        // Left and right tabs use separate sprite sets, each with a selected and a selectable
        // state.
        switch (tabDirection)
        {
            case TabDirection.TabLeft:
                state = selected ? UIDefaults.Instance.spriteSelectedState : UIDefaults.Instance.spriteSelectableState;
                break;
            case TabDirection.TabRight:
                state = selected ? UIDefaults.Instance.spriteSelectedStateRight : UIDefaults.Instance.spriteSelectableStateRight;
                break;
        }
        return state;
    }

    public void HandleUnlocked(bool Unlocked)
    {
        unlocked = Unlocked;
        selectable.interactable = Unlocked;
        icon.sprite = Unlocked ? cachedIcon : UIDefaults.Instance.unknownTab;
        // An unlocked tab starts in the unselected color, or in the selected color when color
        // changes are ignored, because HandleSelected will not retint it in that case.
        icon.color = Unlocked ? (_ignoreColorchange ? UIDefaults.Instance.SelectedColor : UIDefaults.Instance.UnselectedColor) : UIDefaults.Instance.LockedColor;
    }
    public void OnSelect(BaseEventData eventData)
    {
    }

    public void OnDeselect(BaseEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(!selectable.interactable) return;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if(!selectable.interactable) return;
    }
}
