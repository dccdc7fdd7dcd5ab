/*
 * Feeds an assigned milestone catalogue into the daily milestones view on the same object and asks
 * it to redraw at start.
 */
using UnityEngine;

public class Test_MenuDailyMilestones : MonoBehaviour
{
    [SerializeField]
    private View_DailyMilestones menu;
    [SerializeField]
    private MilestoneCatalogue testMilestones;

    private void Awake()
    {
        // Overwrites the inspector value, so the view must sit on this object.
        menu = GetComponent<View_DailyMilestones>();
    }

    private void Start()
    {
        if (testMilestones)
        {
            menu.dailyMilestonesObjects = testMilestones.MilestoneList;
            menu.UpdateVisuals();
        }
    }
}
