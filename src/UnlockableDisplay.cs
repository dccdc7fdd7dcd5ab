/*
 * Shows an assigned unlockable item's name and hides its own GameObject when no item is set.
 * SetItem assigns the item and refreshes the view.
 */
using TMPro;
using UnityEngine;

public class UnlockableDisplay : MonoBehaviour
{
    [SerializeField]
    protected TMP_Text _name;

    public UnlockableItem targetItem;

    public virtual void UpdateVisuals()
    {
        _name.text = targetItem !=null ? targetItem.DisplayName : "";

        gameObject.SetActive(targetItem != null);

    }
    public void SetItem(UnlockableItem unlockableItem)
    {
        targetItem = unlockableItem;
        UpdateVisuals();
    }
}
