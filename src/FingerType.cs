/// <summary>
/// Five fingers plus None, which is 0 and the default.
/// </summary>
public enum FingerType
{
    None,
    Thumb,
    Index,
    Middle,
    Ring,
    Pinky
}
