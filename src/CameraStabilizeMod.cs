/// <summary>
/// Base for stabilizer mods, holding the camera kept between attach and detach.
/// </summary>
public abstract class CameraStabilizeMod : CameraBehaviourMod
{
    protected HandheldCamera cachedCamera;
}
