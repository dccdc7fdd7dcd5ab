/// <summary>
/// Four camera lens kinds; Kit is 0 and the default.
/// </summary>
public enum LensType
{
    Kit,
    Telephoto,
    UltraTele,
    SuperTelephoto
}
