/*
 * Base ScriptableObject for milestone conditions. A subclass's Initialize stores the Milestone in
 * m_Milestone, subscribes to a PlayerCallbackManager event and returns an Action that undoes the
 * subscription. Its handler calls TriggerProgress, which adds one Progression step through
 * MilestoneManager.
 */
using System;
using UnityEngine;

public abstract class MilestoneCondition : ScriptableObject
{
    [SerializeField] private bool delayMilestoneProgressTrigger = true;
    [SerializeField] private int maxFrameDelay = 5;
    [HideInInspector] public Milestone m_Milestone;
    public abstract Action Initialize(PlayerCallbackManager callbackManager, Milestone milestone);

    public abstract void Cleanup(PlayerCallbackManager callbackManager);

    public virtual bool HasDescriptionOverride(string original, out string message)
    {
        message = original;
        return false;
    }

    public virtual bool GenerateAdditionalInfo(out string additionalData)
    {
        additionalData = "";
        return false;
    }

    public virtual void TriggerProgress()
    {
        // Nothing is reported until Initialize has set m_Milestone.
        if (m_Milestone)
        {
            if (!delayMilestoneProgressTrigger)
            {
                MilestoneManager.Instance.AddProgressToMilestone(m_Milestone, 1, MilestoneType.Progression, 0);
                return;
            }

            // The int overload of Random.Range excludes its upper bound, so the default
            // maxFrameDelay of 5 passes a value from 0 to 4 where the branch above passes 0.
            MilestoneManager.Instance.AddProgressToMilestone(m_Milestone, 1, MilestoneType.Progression, UnityEngine.Random.Range(0, maxFrameDelay));
        }
    }

    public virtual void LoadAdditionalInfo(string info) { }
}
