// Milestones: the progression catalogue (with the tutorial-completed milestone) and the daily missions catalogue.
using System.Collections.Generic;
using UnityEngine;
using static Editor;

public partial class MainScene
{
    public MilestoneCatalogue ProgressionPool, MissionsPool;
    public MilestoneManager Milestones;

    void BuildMissions()
    {
        ProgressionPool = Asset<MilestoneCatalogue>("Progression", ("MilestoneList", new List<Milestone> { TutorialCompleted }));
        MissionsPool = Asset<MilestoneCatalogue>("Missions", ("MilestoneList", new List<Milestone>()));
        Milestones = Add<MilestoneManager>("MilestoneManager", Managers.transform);
        Milestones.PlayerProgressionPool = ProgressionPool;
        Milestones.MissionsPool = MissionsPool;
    }
}
