/*
 * Shows the local player's hard-currency amount, read fresh on every redraw.
 */
using TMPro;
using UnityEngine;

public class View_HardCurrency : UI_View
{
    [SerializeField]
    private TMP_Text text;

    public override void UpdateVisuals()
    {
        text.SetText($"{PlayerDataManager.Instance.GetLocalPlayer().GetHardCurrency()}");
    }
}
