/*
 * Counts progress when a scored photo's main bird shows TargetBehaviour. Initialize stores the
 * milestone, hooks CheckForBehaviour to OnPhotoTaken and returns a closure that removes it again.
 * The mission generator picks TargetBehaviour at random from allowedBehaviours. The behaviour is
 * saved as its integer enum value, and LoadAdditionalInfo restores it on a later run.
 */
using System.Collections.Generic;
using Fusion;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "Condition_BirdBehaviour_", menuName = "Milestones/Condition/Bird Behaviour Photo Condition",
    order = 1)]
public class MilestoneCondition_PhotographBehaviour : MilestoneCondition
{
    public BirdBehaviorType TargetBehaviour;
    [SerializeField] private List<BirdBehaviorType> allowedBehaviours = new List<BirdBehaviorType>();
    public override System.Action Initialize(PlayerCallbackManager playerCallbackManager, Milestone milestone)
    {
        m_Milestone = milestone;
        playerCallbackManager.OnPhotoTaken.AddListener(CheckForBehaviour);
        return () => Cleanup(playerCallbackManager);
    }

    public void CheckForBehaviour(PhotoData photoData)
    {
        Debug.Log($"[{GetType()}] Checking condition {TargetBehaviour}",this);
        
        if(! photoData.MainBirdScores() ) 
            return;
        
        // Both tests are required, so a photo with no main bird never counts, whatever
        // MainBirdBehavior reports.
        if (photoData.MainBird !=  null && photoData.MainBirdBehavior == TargetBehaviour)
        {
            TriggerProgress();
            return;
        }
    }

    public override void Cleanup(PlayerCallbackManager callbackManager)
    {
        Debug.Log($"[{GetType()}]  Cleanup for behaviour",this);
        callbackManager.OnPhotoTaken.RemoveListener(CheckForBehaviour);
    }

    public BirdBehaviorType GenerateTargetBehaviourFromAllowedList()
    {
        // Integer Random.Range excludes the upper bound, so with three entries the index is 0, 1
        // or 2. allowedBehaviours must hold at least one entry, since an empty list yields index 0
        // and the indexer throws.
        int index = UnityEngine.Random.Range(0, allowedBehaviours.Count);
        return allowedBehaviours[index];
    }
    

    public override bool HasDescriptionOverride(string original, out string result)
    {
        // The localized name, not the enum identifier, fills the {0} slot of original.
        string behaviourString = BirdseedLocalizedStrings.GetLocalizedStringForBehaviour(TargetBehaviour);
        result = string.Format(original, behaviourString);
        return true;
    }


    public override bool GenerateAdditionalInfo(out string additionalData)
    {
        // Stored as the enum's integer value, which LoadAdditionalInfo casts back. The cast
        // accepts any integer, even one with no named member.
        additionalData = $"{(int)TargetBehaviour}";
        return true;
    }

    public override void LoadAdditionalInfo(string info)
    {
        // Text that does not parse is handled like an error and falls back to Soaring_Idle.
        if (int.TryParse(info, out int result))
        {
            TargetBehaviour = (BirdBehaviorType)result;
        }
        else
        {
            Debug.LogError($"[{GetType()}] Info {info} was not bein able to be converted into a int with value {result}",this);
            TargetBehaviour = BirdBehaviorType.Soaring_Idle;
        }
    }
}
