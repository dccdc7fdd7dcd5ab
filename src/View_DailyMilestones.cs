/*
 * Shows the daily milestones by waiting on MilestoneManager's async fetch inside a coroutine. It
 * then fills the list with one button per milestone.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class View_DailyMilestones : UI_View
{
    [SerializeField]
    private ButtonDailyMilestone buttonPrefab;

    [SerializeField]
    private UIList m_list_dailyMilestones;

    public List<Milestone> dailyMilestonesObjects;

    public override void UpdateVisuals()
    {
        StartCoroutine(UpdateVisualsWhenReady());
    }

    private IEnumerator UpdateVisualsWhenReady()
    {
        Task<List<Milestone>> task = MilestoneManager.Instance.GetDailyMilestonesAsync();
        // Checks once per frame, so the wait never blocks the main thread.
        while (!task.IsCompleted)
        {
            yield return null;
        }
        // A null result becomes an empty list. If the task faulted, reading Result throws and the
        // list is not populated.
        dailyMilestonesObjects = task.Result ?? new List<Milestone>();
        m_list_dailyMilestones.PopulateList<Milestone, ButtonDailyMilestone>(dailyMilestonesObjects, buttonPrefab.gameObject);
    }
}
