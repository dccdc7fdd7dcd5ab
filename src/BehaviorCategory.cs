/// <summary>
/// Lists four habitat categories: ground, branch, water and soaring.
/// </summary>
public enum BehaviorCategory
{
    Ground,
    Branch,
    Water,
    Soaring
}
