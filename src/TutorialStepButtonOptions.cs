/// <summary>
/// A flag set of tutorial step buttons; Next | Back gives both (3).
/// </summary>
[System.Flags]
public enum TutorialStepButtonOptions
{
    Next = 1 << 0,
    Back = 1 << 1
}
