/*
 * Returns the first Fusion runner that exists and is running, or null if none is.
 */
using System.Linq;
using Fusion;

public static class FusionUtils
{
    public static NetworkRunner GetGameplayRunner()
    {
        return NetworkRunner.Instances.FirstOrDefault(r => r != null && r.IsRunning);
    }
}
