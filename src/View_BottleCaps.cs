/*
 * Shows the local player's bottle-cap count as text. It redraws when caps change, when milestones
 * are created and when the parent journal opens. UpdateData records current and target values, but
 * the redraw reads the count directly from the player.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class View_BottleCaps : UI_View
{
    [SerializeField]
    private TMP_Text text;

    private int currentDisplayValue;

    private int targetValue;

    private void Start()
    {
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnBottleCapsUpdated.AddListener(UpdateData);
        PlayerDataManager.Instance.GetLocalPlayer().GetCallbackManager().OnMilestonesCreated.AddListener(UpdateVisuals);
        // A Menu_Journal must exist on this object or a parent.
        transform.GetComponentInParent<Menu_Journal>().OnJournalOpen.AddListener(UpdateVisuals);
    }

    public void UpdateData(int current, int target)
    {
        currentDisplayValue = current;
        targetValue = target;
        UpdateVisuals();
    }

    public override void UpdateVisuals()
    {
        // Inactive views skip the redraw, and the journal-open event refreshes them later.
        if (isActiveAndEnabled)
        {
            text.SetText($"{PlayerDataManager.Instance.GetLocalPlayer().GetBottleCaps()}");
        }
    }

    private IEnumerator UpdateVisualsRoutine()
    {
        yield return null;
        int lerpValue = currentDisplayValue;
        // t rises by fixedDeltaTime each fixed step, so the count takes about one second, around
        // 50 steps at 0.02.
        for (float t = 0f; t <= 1f; t += Time.fixedDeltaTime)
        {
            // CeilToInt rounds up, so going from 10 to 13 at t = 0.5 gives 11.5, which shows as
            // 12.
            lerpValue = Mathf.CeilToInt(Mathf.Lerp(currentDisplayValue, targetValue, t));
            yield return new WaitForFixedUpdate();
            text.SetText($"{lerpValue}");
        }

        // Sets the exact target, because the loop can end just before t reaches 1.
        text.SetText($"{targetValue}");
    }
}
