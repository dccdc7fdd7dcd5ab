/*
 * Counts days toward a milestone. Initialize binds the milestone and subscribes OnDayPassed to
 * OnFirstDailyLogin, and each raise calls TriggerProgress. The returned Action unsubscribes
 * through Cleanup.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Condition_DaysPassed_", menuName = "Milestones/Condition/Days Passed", order = 1)]
public class DaysPassedMilestoneCondition : MilestoneCondition
{
    [SerializeField] private int _targetDays = 0;

    public override void Cleanup(PlayerCallbackManager callbackManager)
    {
        callbackManager.OnFirstDailyLogin.RemoveListener(OnDayPassed);
    }

    public override Action Initialize(PlayerCallbackManager callbackManager, Milestone milestone)
    {
        m_Milestone = milestone;
        
        // Each first login of a calendar day adds one day.
        callbackManager.OnFirstDailyLogin.AddListener(OnDayPassed);

        // The closure captures the manager passed in, so invoking it later removes the listener
        // from that same instance.
        return () => Cleanup(callbackManager);
    }

    private void OnDayPassed()
    {
        TriggerProgress();
    }
}
