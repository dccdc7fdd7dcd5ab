/// <summary>
/// Shows as many star images as ScoreManager awards for the given photo score.
/// </summary>
public class StarScoreDisplays : NumberOfObjectsDisplay<UnityEngine.UI.Image>, IView<PhotoScore>
{
    public void UpdateVisuals(PhotoScore Data)
    {
        UpdateReferences();
        SetElementsVisible(ScoreManager.Instance.GetStarsForScore(Data));
    }
}
