/// <summary>
/// The kind of a tutorial step: a plain screen or an interactive one.
/// </summary>
public enum TutorialStepType
{
    Screen,
    Interactive
}
