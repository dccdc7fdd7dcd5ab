/*
 * Counts a progress step each time a scored photo holds at least minBirds birds. Initialize stores
 * the milestone, subscribes CheckScore to OnPhotoTaken and returns a closure that unsubscribes it.
 * minBirds is written as a decimal string by GenerateAdditionalInfo and read back by
 * LoadAdditionalInfo.
 */
using Fusion;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "Condition_Photobomb_", menuName = "Milestones/Condition/Photobomb star score",
    order = 1)]
public class MilestoneCondition_Photobomb : MilestoneCondition
{
    public int minBirds = 2;
    
    public override System.Action Initialize(PlayerCallbackManager playerCallbackManager, Milestone milestone)
    {
        m_Milestone = milestone;
        playerCallbackManager.OnPhotoTaken.AddListener(CheckScore);
        return () => Cleanup(playerCallbackManager);
    }

    public void CheckScore(PhotoData photoData)
    {
        Debug.Log($"[{GetType()}] checking condition number of birds",this);
        
        if(! photoData.MainBirdScores() ) 
            return;

        // The bound is inclusive: with minBirds 2, a photo of two birds counts and a photo of one
        // does not.
        if (photoData.PhotoScore.NumBirds >= minBirds)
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
        additionalData = $"{minBirds}";
        return true;
    }

    public override void LoadAdditionalInfo(string info)
    {
        // Text that does not parse leaves result at 0, so minBirds becomes 0 and the bird-count
        // check cannot fail for non-negative counts.
        int.TryParse(info, out int result);
        minBirds = result;
    }

    public override bool HasDescriptionOverride(string original, out string result)
    {
        result = string.Format(original, minBirds);
        return true;
    }
}
