/*
 * Turns a click on this object's Button into an onFilterSelected event that carries the serialized
 * targetClass.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class FilterInventoryTab : MonoBehaviour
{
    [SerializeField] private UnlockableItemClass targetClass;
    [SerializeField] private Button _button;

    public UnityEngine.Events.UnityEvent<UnlockableItemClass> onFilterSelected;
    void Awake()
    {
        // This replaces any Inspector value, and RequireComponent guarantees the Button exists.
        _button = GetComponent<Button>();
    }

    void Start()
    {
        _button.onClick.AddListener(FilterItemsView);
    }

    public void FilterItemsView()
    {
        onFilterSelected.Invoke(targetClass);
    }
}
