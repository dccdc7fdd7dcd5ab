/*
 * Global time-scale controller, reached through the static Instance that Awake sets. SlowTime and
 * StopTime each set TimeScale and start one coroutine. After that effect's duration, the coroutine
 * restores the scale to 1 and hands the cooldown to Update, which counts it down frame by frame.
 * Only one effect can run at a time, and each effect has its own cooldown. Unity's Time.timeScale
 * is never changed: other components read the TimeScale field themselves.
 */
using System.Collections;
using UnityEngine;

public class CustomTimeManager : MonoBehaviour
{
    public static CustomTimeManager Instance; // Singleton instance

    public float TimeScale;

    [SerializeField] private float m_TimeSlowScale;
    public float TimeSlowDuration;
    public float TimeSlowCooldown;

    public float TimeStopDuration;
    public float TimeStopCooldown;

    private bool mIsTimeSlowed;
    private bool mIsTimeStopped;

    private bool mIsSlowTimerOn;
    private bool mIsStopTimerOn;

    private float mTimeSlowCooldownTimer;
    private float mTimeStopCooldownTimer;

    void Awake()
    {
        Instance = this;
    }

    public void SlowTime()
    {
        // If any time action is already happening, return
        if (mIsTimeSlowed || mIsTimeStopped || mTimeSlowCooldownTimer > 0)
            return;

        mIsTimeSlowed = true;
        // The cooldown is loaded now but only starts dropping once the slow ends, because Update
        // gates it on mIsSlowTimerOn. Example: duration 3 and cooldown 5 allow the next slow about
        // 8 seconds after this one starts.
        mTimeSlowCooldownTimer = TimeSlowCooldown;

        TimeScale = m_TimeSlowScale;

        StartCoroutine("ExecuteTimeScaleChange");
    }

    public void StopTime()
    {
        // If any time action is already happening, return
        if (mIsTimeSlowed || mIsTimeStopped || mTimeStopCooldownTimer > 0)
            return;

        mIsTimeStopped = true;
        mTimeStopCooldownTimer = TimeStopCooldown;

        TimeScale = 0f;

        StartCoroutine("ExecuteTimeScaleChange");
    }

    IEnumerator ExecuteTimeScaleChange()
    {
        // Exactly one of the two flags is set when the coroutine starts, so a false mIsTimeSlowed
        // means a stop is running.
        if (mIsTimeSlowed)
        {
            yield return new WaitForSeconds(TimeSlowDuration);

            mIsTimeSlowed = false;
            mIsSlowTimerOn = true;
        }
        else
        {
            yield return new WaitForSeconds(TimeStopDuration);

            mIsTimeStopped = false;
            mIsStopTimerOn = true;
        }

        TimeScale = 1f;
    }

    private void Update()
    {
        if (mIsSlowTimerOn)
        {
            // Time.deltaTime follows Unity's own time scale, not this class's TimeScale, so
            // cooldowns keep running while time is "stopped".
            mTimeSlowCooldownTimer -= Time.deltaTime;

            if (mTimeSlowCooldownTimer <= 0)
            {
                mIsSlowTimerOn = false;
            }
        }

        if (mIsStopTimerOn)
        {
            mTimeStopCooldownTimer -= Time.deltaTime;

            if (mTimeStopCooldownTimer <= 0)
            {
                mIsStopTimerOn = false;
            }
        }
    }
}
