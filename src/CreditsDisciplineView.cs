/*
 * Shows one credits discipline: SetData stores the entry and at once writes its title and its
 * names, one per line, into two text fields.
 */
using System;
using TMPro;
using UnityEngine;

public class CreditsDisciplineView : MonoBehaviour, IUIListElement<CreditsDisciplineData>
{
    [SerializeField] private TMP_Text title;
    [SerializeField] private TMP_Text names;

    private CreditsDisciplineData data;

    public void SetData(CreditsDisciplineData data, Action<CreditsDisciplineData> onClick = null)
    {
        this.data = data;
        UpdateVisuals();
    }

    public void ClearData()
    {
        data = null;
    }

    /// <summary>
    /// Needs SetData first, because data must not be null here.
    /// </summary>
    public void UpdateVisuals()
    {
        title.SetText(data.DisciplineTitle);
        names.SetText(string.Join("\n", data.Names));
    }
}
