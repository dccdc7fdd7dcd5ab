/// <summary>
/// Three ways to select photos: by high score, by recency, or all.
/// </summary>
public enum PhotoSearchOptions
{
    HighScore,
    MostRecent,
    All
}
