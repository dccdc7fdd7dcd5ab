/*
 * Asset holding on/off flags, durations and cooldowns for slow-time and stop-time upgrades.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TimeScaleUpgrade", menuName = "Scriptable Objects/TimeScaleUpgrade")]
public class TimeScaleUpgrade : ScriptableObject
{
    public bool IsTimeSlowUpgrade;
    public float TimeSlowDuration;
    public float TimeSlowCooldown;

    public bool IsTimeStopUpgrade;
    public float TimeStopDuration;
    public float TimeStopCooldown;
}
