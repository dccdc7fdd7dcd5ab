/// <summary>
/// Two demo slot modes: behaviour alone, or driven along a spline.
/// </summary>
public enum DemoSlotMode
{
    BehaviorOnly,
    SplineDriven,
}
