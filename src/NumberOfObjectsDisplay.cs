/*
 * Shows a count by enabling the first N components of type T among a parent's children and
 * disabling the rest. Subclasses map their data to N. Because it runs in edit mode, the references
 * and visibility also update in the editor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public abstract class NumberOfObjectsDisplay<T> : MonoBehaviour where T: MonoBehaviour
{
    [SerializeField]
    protected List<T> individualElements = new List<T>();

    [SerializeField]
    protected Transform _contentParent;
    [SerializeField]
    public HorizontalOrVerticalLayoutGroup layourGroup;

    private void Awake()
    {
        if (_contentParent == null)
        {
            // Without an assigned parent, the component's own children are used.
            _contentParent = this.transform;
        }
    }

    public void UpdateReferences()
    {
        // Rebuilt only when the counts differ, so swapping a child without changing the count
        // keeps the old references; children without T are skipped, which keeps the counts unequal
        // and triggers a rebuild on every call.
        if (individualElements.Count != _contentParent.transform.childCount)
        {
            individualElements.Clear();


            for (int i = 0; i < _contentParent.childCount; i++)
            {
                T tComponent;
                if (_contentParent.GetChild(i).TryGetComponent<T>(out tComponent))
                {
                    individualElements.Add(tComponent);
                }
            }
        }
    }


    public void SetElementsVisible(int numberOfVisible)
    {
        // References are gathered lazily when the list is empty.
        if (individualElements.Count == 0)
            UpdateReferences();

        for (int i = 0; i < individualElements.Count; i++)
        {
            // Only the components are toggled and their GameObjects stay active; with 3 elements
            // and numberOfVisible 2, indices 0 and 1 are enabled and 2 is disabled, while 0 or
            // less disables all.
            individualElements[i].enabled = (i < numberOfVisible);
        }
    }
}
