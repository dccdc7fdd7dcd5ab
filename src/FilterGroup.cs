/*
 * Holds filter tabs under a content parent. SetupFilterButtons tries to get a FilterInventoryTab
 * from each child, but it does not store the tab or call the callback. AddFilter and RemoveFilter
 * have empty bodies.
 */
using UnityEngine;
using UnityEngine.Events;

public class FilterGroup : MonoBehaviour
{
    [SerializeField] private Transform _contentParent;
    [SerializeField] private FilterInventoryTab buttonPrefab;
    private UIList list;


    public void SetupFilterButtons(System.Action<UnlockableItemClass> callback)
    {
        for (int i = 0; i < _contentParent.transform.childCount; i++)
        {
            if (_contentParent.GetChild(i))
            {
                _contentParent.GetChild(i).TryGetComponent(out FilterInventoryTab tab);
            }
        }
    }

    public void AddFilter(UnlockableItemClass itemClass)
    {
        
    }

    public void RemoveFilter(UnlockableItemClass itemClass)
    {
        
    }
}
