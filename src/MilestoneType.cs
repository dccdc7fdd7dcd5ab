/// <summary>
/// Daily shares Mission's value 1, so the two compare equal.
/// </summary>
public enum MilestoneType
{
    Progression,
    Mission,
    TrailPass,
    Daily = Mission
}
