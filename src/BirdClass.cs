/// <summary>
/// Three bird size classes; perchHopper is 0 and the default.
/// </summary>
public enum BirdClass
{
    perchHopper,
    midBoi,
    bigBoy
}
