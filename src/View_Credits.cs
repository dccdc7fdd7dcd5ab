/*
 * Credits screen that parses an assigned CSV text asset into disciplines on each redraw. It then
 * fills a list with one view per discipline.
 */
using UnityEngine;

public class View_Credits : UI_View, IView
{
    [Header("Setup")]
    [SerializeField]
    private TextAsset creditsCsv;

    [SerializeField]
    private UIList uIList;

    [SerializeField]
    private CreditsDisciplineView creditsPrefab;

    private CreditsData creditsData;

    public override void UpdateVisuals()
    {
        // With no CSV assigned, nothing is parsed or drawn.
        if (creditsCsv != null)
        {
            creditsData = CreditsCsvParser.Parse(creditsCsv.text);
            uIList.PopulateList<CreditsDisciplineData, CreditsDisciplineView>(creditsData.Disciplines, creditsPrefab.gameObject);
        }
    }
}
