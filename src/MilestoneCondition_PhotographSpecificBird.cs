/*
 * Counts progress when a scored photo contains TargetBird. Initialize hooks CheckForBird to
 * OnPhotoTaken and returns a closure that unhooks it. The bird is saved by its itemID and looked
 * up again through BirdManager when loaded, so the stored string must match an ID that
 * GetBirdDefByID knows.
 */
using Fusion;
using UnityEngine;

[CreateAssetMenu(fileName = "Condition_PhotoBird_", menuName = "Milestones/Condition/Bird Photo Condition",
       order = 1)]
public class MilestoneCondition_PhotographSpecificBird : MilestoneCondition
{
       [SerializeField] public BirdDefinition TargetBird;

       public override System.Action Initialize(PlayerCallbackManager playerCallbackManager, Milestone milestone)
       {
              m_Milestone = milestone;
              playerCallbackManager.OnPhotoTaken.AddListener(CheckForBird);
              return () => Cleanup(playerCallbackManager);
       }

       public void CheckForBird(PhotoData photoData)
       {
              // The null-conditional keeps this log from throwing while TargetBird is unset.
              Debug.Log($"[{GetType()}] checking condition for {TargetBird?.DisplayName}",this);
              
              if(! photoData.MainBirdScores() ) 
                     return;
       
              if(photoData.HasThisBird(TargetBird, false))
              {
                     TriggerProgress();
              }
       }

       public override void Cleanup(PlayerCallbackManager callbackManager)
       {
              Debug.Log($"[{GetType()}]  Cleanup for specific bird {TargetBird?.DisplayName}",this);
              callbackManager.OnPhotoTaken.RemoveListener(CheckForBird);
       }
       
       
       public override bool HasDescriptionOverride(string original, out string result)
       {
              // With TargetBird null the argument is null, and string.Format writes a null
              // argument as empty text.
              result = string.Format(original, TargetBird?.SpeciesName);
              return true;
       }

       public override bool GenerateAdditionalInfo(out string additionalData)
       {
              // The bool reports whether a bird was set. A missing bird gives an empty string and
              // false; a bird with a null itemID gives an empty string and true.
              if (TargetBird != null)
              {
                     additionalData = TargetBird.itemID ?? "";
                     return true;
              }
              
              additionalData = "";
              return false;
       }

       public override void LoadAdditionalInfo(string info)
       {
              // Whatever the lookup returns replaces TargetBird, including its result for an
              // unknown ID.
              TargetBird = BirdManager.Instance.GetBirdDefByID(info);
       }
}
