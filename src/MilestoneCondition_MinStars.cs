/*
 * Condition that reacts to OnPhotoTaken: a photo counts when its main bird scores and its Stars
 * reach minStars, and each such photo adds one progress step. It also publishes minStars as
 * additional info and inserts it into the description text.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Condition_Stars_", menuName = "Milestones/Condition/Minimum star score", order = 1)]
public class MilestoneCondition_MinStars : MilestoneCondition
{
    public int minStars = 2;

    public override Action Initialize(PlayerCallbackManager playerCallbackManager, Milestone milestone)
    {
        m_Milestone = milestone;
        playerCallbackManager.OnPhotoTaken.AddListener(CheckScore);
        
        return () => Cleanup(playerCallbackManager);
    }

    public void CheckScore(PhotoData photoData)
    {
        Debug.Log($"[{GetType()}] checking condition",this);
        if (!photoData.MainBirdScores())
        {
            return;
        }
        
        // The check is inclusive: with minStars 2, a 2-star photo counts and a 1-star photo does
        // not.
        if (photoData.Stars >= minStars)
        {
            TriggerProgress();
            return;
        }
    }

    public override void Cleanup(PlayerCallbackManager callbackManager)
    {
        callbackManager.OnPhotoTaken.RemoveListener(CheckScore); 
    }
    
    public override bool GenerateAdditionalInfo(out string additionalData)
    {
        additionalData = $"{minStars}";
        return true;
    }

    public override void LoadAdditionalInfo(string info)
    {
    }

    public override bool HasDescriptionOverride(string original, out string result)
    {
        // The original text is a format string whose {0} receives minStars, so "Take a {0}-star
        // photo" becomes "Take a 2-star photo"; any index above {0} makes string.Format throw.
        result = string.Format(original, minStars);
        return true;
    }
}
