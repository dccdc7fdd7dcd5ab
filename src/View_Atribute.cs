/*
 * List element that writes an unlockable item's attribute name and description into two text
 * fields. SetData and the data overload of UpdateVisuals both redraw from the given item without
 * keeping it.
 */
using System;
using TMPro;
using UnityEngine;

public class View_Atribute : MonoBehaviour, IUIListElement<UnlockableItemDescriptor>
{
    [SerializeField]
    private TMP_Text t_title;

    [SerializeField]
    private TMP_Text t_desc;

    public void ClearData()
    {
    }

    public void UpdateVisuals()
    {
    }

    public void SetData(UnlockableItemDescriptor data, Action<UnlockableItemDescriptor> onClick = null)
    {
        // The item is not stored, so the parameterless UpdateVisuals cannot redraw it.
        UpdateVisuals(data);
    }

    public void UpdateVisuals(UnlockableItemDescriptor Data)
    {
        t_title?.SetText(Data.GetAttributeName());
        t_desc?.SetText(Data.GetDescription());
    }
}
