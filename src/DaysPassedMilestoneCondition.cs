using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Condition_DaysPassed_", menuName = "Milestones/Condition/Days Passed", order = 1)]
public class DaysPassedMilestoneCondition : MilestoneCondition
{
    [SerializeField] private int _targetDays = 0;

    public override void Cleanup(PlayerCallbackManager callbackManager)
    {
    }

    public override Action Initialize(PlayerCallbackManager callbackManager, Milestone milestone)
    {
        m_Milestone = milestone;
        
        // Cleanup does not remove this listener, so the returned action leaves it subscribed.
        // OnDayPassed does nothing and never calls TriggerProgress.
        callbackManager.OnFirstDailyLogin.AddListener(OnDayPassed);

        return () => Cleanup(callbackManager);
    }

    private void OnDayPassed()
    {
    }
}
