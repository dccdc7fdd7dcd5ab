/*
 * Counts progress when any bird in a scored photo has TargetRarity. Initialize hooks CheckRarity
 * to OnPhotoTaken, and the closure it returns removes it. The rarity is stored as its integer enum
 * value and read back by LoadAdditionalInfo.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Condition_BirdRarity_", menuName = "Milestones/Condition/Bird Rarity Photo Condition",
    order = 1)]
public class MilestoneCondition_PhotographRarity : MilestoneCondition
{
    public BirdRarity TargetRarity;
    
    public override System.Action Initialize(PlayerCallbackManager playerCallbackManager, Milestone milestone)
    {
        m_Milestone = milestone;
        playerCallbackManager.OnPhotoTaken.AddListener(CheckRarity);
        return () => Cleanup(playerCallbackManager);
    }

    public void CheckRarity(PhotoData photoData)
    {
        Debug.Log($"[{GetType()}] Checking condition {TargetRarity}",this);

        if(! photoData.MainBirdScores() ) 
            return;
        
        // The loop stops at the first match, so a photo with several birds of the target rarity
        // adds one step, not one per bird.
        foreach (var item in photoData.Birds)
        {
            if (item.rarity == TargetRarity)
            {
                // Adds one step through the manager with its defaults: Progression type and no
                // frame delay.
                MilestoneManager.Instance.AddProgressToMilestone(m_Milestone);
                return;
            }
        }
    }
    
    public override void Cleanup(PlayerCallbackManager callbackManager)
    {
        Debug.Log($"[{GetType()}] Cleanup for Rarity",this);
        callbackManager.OnPhotoTaken.RemoveListener(CheckRarity);

    }
    
    public override bool HasDescriptionOverride(string original, out string result)
    {
        // The enum member's name fills the {0} slot of original, not a localized string.
        result = string.Format(original, TargetRarity);
        return true;
    }

    public override bool GenerateAdditionalInfo(out string additionalData)
    {
        additionalData = $"{(int)TargetRarity}";
        return true;
    }

    public override void LoadAdditionalInfo(string info)
    {
        int.TryParse(info, out int result);
        // A failed parse leaves result at 0, which passes this test and is cast like any other
        // value. Only negative numbers are logged, and they leave TargetRarity unchanged.
        if (result > -1)
        {
            TargetRarity = (BirdRarity)result;
        }
        else
        {
            Debug.LogError($"[{GetType()}] Error Loading additional info",this);
        }
    }
}
