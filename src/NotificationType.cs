/// <summary>
/// Nine notification kinds; Normal is 0 and the default.
/// </summary>
public enum NotificationType
{
    Normal,
    Warning,
    Error,
    Success,
    TooFar,
    NewBird,
    NewItem,
    BottleCaps,
    NewPurchase
}
