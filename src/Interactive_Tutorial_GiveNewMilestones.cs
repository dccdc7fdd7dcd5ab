/*
 * Tutorial step that, on start, unlocks a default field guide for the local player, applies it to
 * the bird pool odds, regenerates the daily pool and rerolls milestones.
 */
using UnityEngine;

public class Interactive_Tutorial_GiveNewMilestones : TutorialRuntimeController
{
    [SerializeField]
    FieldGuide defaultGuide;

    public override void Initialize(TutorialStep step, TutorialDirector director)
    {
        base.Initialize(step, director);


        defaultGuide.Unlock(PlayerDataManager.Instance.GetLocalPlayer());
        Debug.Log($"[{this.GetType()}] Unlock guide", this);

        BirdManager.Instance.ModifyBasePoolProbability(defaultGuide);
        BirdManager.Instance.GenerateDailyPool();

        MilestoneManager.Instance.RerollMilestones();
    }


}
