// Milestones: the progression catalogue (with the tutorial-completed milestone), the daily missions catalogue, their
// conditions and rewards, the daily missions page (Menu_DailyMilestones, for the journal's missions tab) and the
// milestone debug panel.
using System.Collections.Generic;
using AYellowpaper.SerializedCollections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Editor;

public partial class MainScene
{
    public MilestoneCatalogue ProgressionPool, MissionsPool;
    public MilestoneManager Milestones;
    // The journal's missions page: BuildJournal puts it under its TabGroup as the missions tab. The row prefab serves
    // any other View_DailyMilestones (the home page's).
    public Menu_DailyMilestones MissionsMenu;
    public ButtonDailyMilestone MissionRowPrefab;
    public Menu_MilestoneDebug MilestoneDebug;
    public UnlockableItem StrapItem, FilterItem;

    /// <summary>
    /// Each call makes a new reward asset, e.g. Caps(50) gives 50 Bottle Caps with itemID
    /// reward_caps_50. BuildMissions calls it once per amount and shares each asset across
    /// milestones.
    /// </summary>
    UnlockableItem_Reward Caps(int amount) => Asset<UnlockableItem_Reward>($"{amount} Bottle Caps", ("itemID", $"reward_caps_{amount}"),
        ("DisplayName", $"{amount} Bottle Caps"), ("bottleCapsAwarded", amount), ("unlockableItemClass", UnlockableItemClass.Reward));

    // A milestone and its condition, as the editor saves them (the condition's hidden m_Milestone is serialized with it).
    Milestone MakeMilestone<T>(string id, string text, int needed, ScoringParameterData.ScoreDifficulty difficulty, UnlockableItem[] unlocks,
        UnlockableItem[] discovers, params (string field, object value)[] condition) where T : MilestoneCondition
    {
        // The condition asset is built first from the given field pairs, then the milestone
        // holding it. A null discovers becomes an empty array, while unlocks is stored as passed.
        var c = Asset<T>($"Condition {id}", condition);
        var m = Asset<Milestone>(id, ("ID_Milestone", id), ("MilestoneCondition", c), ("BackupDescription", text), ("ProgressNeeded", needed),
            ("MissionDifficulty", difficulty), ("UnlockableItems", unlocks), ("DiscoverableItems", discovers ?? new UnlockableItem[0]));
        // The back-reference can only be set once the milestone exists, which is why it follows
        // both Asset calls.
        c.m_Milestone = m;
        return m;
    }

    void BuildMissions()
    {
        // One reward asset per difficulty, with amounts matching the RewardValues set next: Easy
        // 25, Medium 50, Hard 100.
        var easy = Caps(25); var medium = Caps(50); var hard = Caps(100);
        Set(Scoring, "RewardValues", new SerializedDictionary<ScoringParameterData.ScoreDifficulty, int>
        {
            [ScoringParameterData.ScoreDifficulty.Easy] = 25, [ScoringParameterData.ScoreDifficulty.Medium] = 50, [ScoringParameterData.ScoreDifficulty.Hard] = 100,
        });
        StrapItem = Asset<UnlockableItem>("Leather Strap", ("itemID", "strap_leather"), ("DisplayName", "Leather Strap"), ("isStoreItem", true),
            ("isCosmetic", true), ("unlockableItemClass", UnlockableItemClass.Cosmetic));
        FilterItem = Asset<UnlockableItem>("Sepia Filter", ("itemID", "filter_sepia"), ("DisplayName", "Sepia Filter"), ("isStoreItem", true),
            ("isCosmetic", true), ("SoftCurrencyPrice", 80), ("unlockableItemClass", UnlockableItemClass.Cosmetic));
        // Both items are added straight to Items, followed by one OnValidate on the catalogue for
        // the pair.
        Items.Add(StrapItem);
        Items.Add(FilterItem);
        Engine.Send(Catalogue, "OnValidate");

        var E = ScoringParameterData.ScoreDifficulty.Easy; var M = ScoringParameterData.ScoreDifficulty.Medium; var H = ScoringParameterData.ScoreDifficulty.Hard;
        // The tutorial-completed milestone is listed first; it is the same object BuildJournal
        // adds journal unlocks to. keen_photographer needs 10 photos and unlocks the strap and the
        // medium caps; regular_visitor needs 3, sets _targetDays 3, and also discovers the sepia
        // filter.
        ProgressionPool = Asset<MilestoneCatalogue>("Progression", ("MilestoneList", new List<Milestone>
        {
            TutorialCompleted,
            MakeMilestone<MilestoneCondition_TakeXPhotos>("keen_photographer", "Take {0} photos", 10, M, new UnlockableItem[] { StrapItem, medium }, null),
            MakeMilestone<DaysPassedMilestoneCondition>("regular_visitor", "Visit on 3 days", 3, H, new UnlockableItem[] { hard }, new[] { FilterItem }, ("_targetDays", 3)),
        }));
        // Six mission milestones, each rewarding the caps asset of its difficulty. The first needs
        // Birds to hold at least one bird when this runs.
        MissionsPool = Asset<MilestoneCatalogue>("Missions", ("MilestoneList", new List<Milestone>
        {
            MakeMilestone<MilestoneCondition_PhotographSpecificBird>("mission_bird", "Photograph a {0}", 1, E, new UnlockableItem[] { easy }, null, ("TargetBird", Birds[0])),
            MakeMilestone<MilestoneCondition_PhotographRarity>("mission_rarity", "Photograph {0} birds", 2, M, new UnlockableItem[] { medium }, null),
            MakeMilestone<MilestoneCondition_PhotographBehaviour>("mission_behaviour", "Photograph a bird: {0}", 1, M, new UnlockableItem[] { medium }, null,
                ("allowedBehaviours", new List<BirdBehaviorType> { BirdBehaviorType.Branch_Perch, BirdBehaviorType.Branch_Sing, BirdBehaviorType.Ground_Idle, BirdBehaviorType.Branch_Peck })),
            MakeMilestone<MilestoneCondition_MinStars>("mission_stars", "Take a photo of {0} stars or more", 2, H, new UnlockableItem[] { hard }, null, ("minStars", 2)),
            MakeMilestone<MilestoneCondition_Photobomb>("mission_photobomb", "Fit {0} birds in one photo", 1, H, new UnlockableItem[] { hard }, null, ("minBirds", 2)),
            MakeMilestone<MilestoneCondition_TakeXPhotos>("mission_photos", "Take {0} photos", 3, E, new UnlockableItem[] { easy }, null),
        }));
        // The manager is added under Managers and gets both pools right away.
        Milestones = Add<MilestoneManager>("MilestoneManager", Managers.transform);
        Milestones.PlayerProgressionPool = ProgressionPool;
        Milestones.MissionsPool = MissionsPool;

        // BuildMissionsMenu sets MissionRowPrefab, which any later MissionsView call reads,
        // including the journal home's.
        BuildMissionsMenu();
        BuildMilestoneDebug();
    }

    /// <summary>
    /// A TextMeshPro child that gets a ConsoleEcho only when echo is true. A mission row's
    /// description and progress echo; its reward quantity does not.
    /// </summary>
    TMP_Text Text(string name, Transform parent, bool echo = false)
    {
        var text = Add<TextMeshProUGUI>(name, parent);
        if (echo) text.gameObject.AddComponent<ConsoleEcho>();
        return text;
    }

    void BuildMissionsMenu()
    {
        var row = Prefab("MissionRow");
        MissionRowPrefab = row.AddComponent<ButtonDailyMilestone>();
        Set(MissionRowPrefab, "_description", Text("MissionDescription", row.transform, true));
        Set(MissionRowPrefab, "m_progressImage", Add<Image>("MissionProgressBar", row.transform));
        Set(MissionRowPrefab, "_completedSignifier", Obj("MissionCompleted", row.transform, false));
        Set(MissionRowPrefab, "_progressText", Text("MissionProgress", row.transform, true));
        Set(MissionRowPrefab, "_rewardImage", Add<Image>("MissionRewardIcon", row.transform));
        Set(MissionRowPrefab, "_rewardQty", Text("MissionReward", row.transform));

        MissionsMenu = Add<Menu_DailyMilestones>("Menu_DailyMilestones", UI.transform);
        // The page's view is built after the row prefab above, so its rows use that prefab.
        Set(MissionsMenu, "view_DailyMilestones", MissionsView("View_DailyMilestones", "MissionRows", MissionsMenu.transform));
    }

    // A daily-missions view listing MissionRowPrefab rows (the missions page and the journal's home).
    public View_DailyMilestones MissionsView(string name, string rowsName, Transform parent)
    {
        // The UIList sits on the view's own object and places rows under a child named rowsName.
        // This keeps the home rows (HomeMissionRows) apart from the page's (MissionRows).
        var view = Add<View_DailyMilestones>(name, parent);
        var list = view.gameObject.AddComponent<UIList>();
        Set(list, "contentParent", Obj(rowsName, view.transform).transform);
        Set(view, "buttonPrefab", MissionRowPrefab);
        Set(view, "m_list_dailyMilestones", list);
        return view;
    }

    void BuildMilestoneDebug()
    {
        var row = Prefab("MilestoneDebugRow");
        var button = row.AddComponent<Button_MilestoneDebug>();
        Set(button, "button", row.AddComponent<Button>());
        var namer = row.AddComponent<RowName>();
        namer.Prefix = "Milestone_";
        // One assignment makes the text both the RowName label and the button's description, so a
        // debug row is named Milestone_ plus its description without spaces.
        Set(button, "description", namer.Label = Text("DebugDescription", row.transform));
        Set(button, "progress", Text("DebugProgress", row.transform, true));

        MilestoneDebug = Add<Menu_MilestoneDebug>("Menu_MilestoneDebug", UI.transform);
        var list = MilestoneDebug.gameObject.AddComponent<UIList>();
        Set(list, "contentParent", Obj("MilestoneDebugRows", MilestoneDebug.transform).transform);
        Set(MilestoneDebug, "buttonPrefab", button);
        Set(MilestoneDebug, "m_list_milestones", list);
    }
}
