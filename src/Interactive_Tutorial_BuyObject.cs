/*
 * Tutorial step that completes once the local player's inventory contains the target item. It
 * checks again on every inventory change, and it can fail the step after a set number of changes
 * that leave the item missing.
 */
using UnityEngine;

public class Interactive_Tutorial_BuyObject : TutorialRuntimeController
{
    [SerializeField]
    int _maxAttempts = 5;

    public UnlockableItem targetPurchase;

    [SerializeField] bool FailIfPurchaseIsWrong;

    public override void Initialize(TutorialStep step, TutorialDirector director)
    {
        base.Initialize(step, director);

        // OnStepEnded removes this listener, so later inventory changes cannot reach an ended
        // step.
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPlayerInventoryChanged.AddListener(CheckForItem);
    }

    void CheckForItem()
    {
        if (PlayerDataManager.Instance.GetLocalPlayer().Contains(targetPurchase))
        {
            CompletePlayerAction();
        }
        else if(FailIfPurchaseIsWrong)
        {
            // Each change without the item uses up one attempt: with the default 5, the fifth such
            // change fails the step.
            _maxAttempts--;

            if(_maxAttempts <= 0)
            {
                FailPlayerAction();
            }
        }
    }

    public override void OnStepEnded()
    {
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnPlayerInventoryChanged.RemoveListener(CheckForItem);
        Destroy(gameObject);
    }
}
