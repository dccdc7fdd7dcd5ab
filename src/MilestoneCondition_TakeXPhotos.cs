/*
 * Counts one progress step for every OnPhotoTaken event, with no check on the photo. The
 * description shows the milestone's ProgressNeeded as its number.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Condition_Take_X_Photos", menuName = "Milestones/Condition/Number of photos Condition", order = 1)]
public class MilestoneCondition_TakeXPhotos : MilestoneCondition
{
    public override System.Action Initialize(PlayerCallbackManager playerCallbackManager, Milestone milestone)
    {
        m_Milestone = milestone;
        playerCallbackManager.OnPhotoTaken.AddListener(HandlePictureTaken);
        return () => Cleanup(playerCallbackManager);
    }

    private void HandlePictureTaken(PhotoData photoData)
    {
        Debug.Log($"[{GetType()}] Checking condition photo",this);
        TriggerProgress();
    }

    public override void Cleanup(PlayerCallbackManager callbackManager)
    {
        Debug.Log($"[{GetType()}] Cleanup for Take photos",this);
        callbackManager.OnPhotoTaken.RemoveListener(HandlePictureTaken);
    }
    
    public override bool HasDescriptionOverride(string original, out string message)
    {
            // Reads m_Milestone, which Initialize sets, so the description depends on Initialize
            // having run first.
            message = string.Format(original, m_Milestone.ProgressNeeded);
            return true;
    }
}
