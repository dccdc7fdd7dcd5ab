// The tutorial the director plays: its steps (screen steps, an interactive step per controller, the failure steps
// they fall back to, timelines as placeholder PlayableAssets), the tutorial menu with a display per step type, the
// skip action and the spawn points.
using AYellowpaper.SerializedCollections;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using static Editor;

public partial class MainScene
{
    /// <summary>
    /// The steps in success order, plus the three failure steps GrabHelpStep, PhotoMissedStep and
    /// BuyWrongStep, which are left out of the director's steps list.
    /// </summary>
    public TutorialStep FirstStep, CameraIntroStep, GrabStep, GrabHelpStep, PhotoStep, PhotoMissedStep, LensStep, MenuStep,
        BuyStep, BuyWrongStep, MissionsStep, EncounterStep, Encounter2Step, LastStep;
    public Milestone WelcomeSeen, JournalGiven;
    public PlayableDirector TutorialTimeline;

    /// <summary>
    /// Builds a step display inside a "&lt;name&gt;Panel" holder. The Next and Back buttons are
    /// bound to the Tutorial value at call time, so Tutorial must be assigned before this runs.
    /// BuildTutorial does that before building the displays.
    /// </summary>
    StepDisplay StepDisplayUnder(Transform parent, string name)
    {
        var holder = Obj(name + "Panel", parent);
        var display = Add<StepDisplay>(name, holder.transform);
        var image = Add<Image>("Image", display.transform);
        // The picture starts hidden; its ConsoleEcho carries the line used when it is shown.
        image.gameObject.SetActive(false);
        image.gameObject.AddComponent<ConsoleEcho>().Shown = "The step's picture is shown.";
        Set(display, "_displayImage", image);
        var title = Add<TextMeshProUGUI>("Title", display.transform);
        title.gameObject.AddComponent<TitleEcho>();
        Set(display, "_titleText", title);
        Set(display, "_descText", Add<TextMeshProUGUI>("Description", display.transform));
        var next = Add<Button>("Next", display.transform);
        var back = Add<Button>("Back", display.transform);
        next.onClick.AddPersistentListener(Tutorial, "NextStep");
        back.onClick.AddPersistentListener(Tutorial, "PreviousStep");
        Set(display, "_nextButton", next);
        Set(display, "_prevButton", back);
        return display;
    }

    /// <summary>
    /// The title is both the asset name and the shown title. A buttons value of 0 means no Next or
    /// Back. The timeout defaults to -1 and is stored in InnactionFailureTime.
    /// </summary>
    static TutorialStep Step(string title, string text, TutorialStepButtonOptions buttons, TutorialStepType type = TutorialStepType.Screen,
        TutorialRuntimeController controller = null, float timeout = -1) =>
        Asset<TutorialStep>(title, ("titleText", title), ("descText", text), ("stepType", type), ("ButtonOptions", buttons),
            ("interactiveHelperClass", controller), ("InnactionFailureTime", timeout));

    // A placeholder timeline: nothing to see, only its length.
    static PlayableAsset Timeline(string name, double seconds) => Asset<PlayableAsset>(name, ("duration", seconds));

    // An interactive step's controller, a prefab the director clones for each run of the step.
    static T Controller<T>(string name, params (string field, object value)[] fields) where T : TutorialRuntimeController
    {
        // The controller is a component on a new prefab; each given field is set by name on it.
        var c = Prefab(name).AddComponent<T>();
        foreach (var (field, value) in fields) Set(c, field, value);
        return c;
    }

    void BuildTutorial()
    {
        // both combines the Next and Back flags.
        const TutorialStepButtonOptions next = TutorialStepButtonOptions.Next, both = next | TutorialStepButtonOptions.Back;
        WelcomeSeen = Asset<Milestone>("Welcome Seen", ("ID_Milestone", "tutorial_welcome"), ("ProgressNeeded", 1));
        // Built without Step because it also needs a completion milestone and a 3-second timeline.
        FirstStep = Asset<TutorialStep>("Welcome", ("titleText", "Welcome"), ("descText", "Birds live here. Take their picture."),
            ("stepType", TutorialStepType.Screen), ("ButtonOptions", TutorialStepButtonOptions.Next), ("onCompleteMilestone", WelcomeSeen),
            ("timelineReference", Timeline("Timeline_Welcome", 3)));
        CameraIntroStep = Step("Your Camera", "A camera waits on the stand. It has twelve shots.", both);
        // An 8 by 8 blank texture covers the whole sprite, with the pivot in the middle.
        CameraIntroStep.imageSprite = Sprite.Create(new Texture2D(8, 8) { name = "camera-picture" }, new Rect(0, 0, 8, 8), Vector2.one / 2);
        CameraIntroStep.timelineReference = Timeline("Timeline_Camera", 2);

        // Interactive with no buttons and a 60-second timeout; on failure it goes to GrabHelpStep.
        GrabStep = Step("Grab the Camera", "Reach out and take hold of the camera.", 0, TutorialStepType.Interactive,
            Controller<Interactive_Tutorial_Camera>("Tutorial_Camera", ("cameraItem", CameraItem), ("firstLens", FirstLens)), 60);
        GrabHelpStep = Step("Need a Hand?", "The camera is on the stand in front of you. Grab it.", next);
        // Allows 3 failed attempts and a 120-second timeout before PhotoMissedStep.
        PhotoStep = Step("Photograph the Robin", "A robin has landed nearby. Aim and press the shutter.", 0, TutorialStepType.Interactive,
            Controller<Interactive_Tutorial_TakePhotoOf>("Tutorial_TakePhotoOf", ("targetBird", BirdById("bird_robin")), ("allowedFailedAttempts", 3)), 120);
        PhotoMissedStep = Step("Missed It", "That was not the robin. Try again.", next);

        // Leaving the lens step hands over the journal with its store page, a few bottle caps and a guide to buy.
        LensStep = Step("Change the Lens", "Take the Kit Lens off and put the Tele Lens on.", 0, TutorialStepType.Interactive,
            Controller<Interactive_Tutorial_LensExchange>("Tutorial_LensExchange", ("targetLens", TeleLensItem)));
        // Completing the lens step grants the journal and store page keys plus a reward of 100
        // bottle caps. The guide-only discoverables list is replaced by BuildTutorialTargets.
        JournalGiven = Asset<Milestone>("Journal Given", ("ID_Milestone", "tutorial_journal"), ("ProgressNeeded", 1),
            ("UnlockableItems", new UnlockableItem[] { PageKey("journal"), PageKey("store"),
                Asset<UnlockableItem_Reward>("Tutorial Bottle Caps", ("itemID", "reward_caps_tutorial"), ("DisplayName", "Tutorial Bottle Caps"),
                    ("bottleCapsAwarded", 100), ("unlockableItemClass", UnlockableItemClass.Reward)) }),
            ("DiscoverableItems", new UnlockableItem[] { NaturalistGuide }));
        LensStep.onCompleteMilestone = JournalGiven;
        MenuStep = Step("Open the Journal", "Press the journal button and choose the Store tab.", 0, TutorialStepType.Interactive,
            Controller<Interactive_Tutorial_OpenMenu>("Tutorial_OpenMenu", ("targetMenu", PageKey("store"))));
        // With FailIfPurchaseIsWrong and _maxAttempts 1, a single wrong purchase sends the player
        // to BuyWrongStep.
        BuyStep = Step("Buy the Guide", "Buy the Naturalist's Field Guide with your bottle caps.", 0, TutorialStepType.Interactive,
            Controller<Interactive_Tutorial_BuyObject>("Tutorial_BuyObject", ("targetPurchase", NaturalistGuide), ("FailIfPurchaseIsWrong", true), ("_maxAttempts", 1)));
        BuyWrongStep = Step("Not That One", "That was not the guide. Look for the Naturalist's Field Guide.", next);
        // An interactive step that still shows both Next and Back.
        MissionsStep = Step("Daily Missions", "Each day brings new birds and new missions.", both, TutorialStepType.Interactive,
            Controller<Interactive_Tutorial_GiveNewMilestones>("Tutorial_GiveNewMilestones", ("defaultGuide", DefaultGuide)));
        EncounterStep = Step("A Visitor", "A blue jay is on the lawn. Photograph it, then carry on.", next, TutorialStepType.Interactive,
            Controller<Interactive_Tutorial_SecondEncounter>("Tutorial_SecondEncounter", ("targetBird", BirdById("bird_jay")), ("splineGroup", GroupByName("Lawn"))));
        // The same findable key goes on the oak branch group and into the second encounter's
        // controller, so both refer to one key.
        var oak = Asset<FindableKey>("Key_Findable_OakBranch");
        Set(GroupByName("OakBranch").gameObject.AddComponent<Findable>(), "key", oak);
        Encounter2Step = Step("Another Visitor", "An owl is on the oak branch. Photograph it.", 0, TutorialStepType.Interactive,
            Controller<Interactive_Tutorial_SecondEncounter2>("Tutorial_SecondEncounter2", ("targetBird", BirdById("bird_owl")), ("findableKey", oak)));
        LastStep = Step("Well Done", "You are ready to explore on your own.", both);
        // Only the last step has completeTutorial set.
        LastStep.completeTutorial = true;

        // The eleven steps are chained in order. The loop links FirstStep to CameraIntroStep, and
        // so on up to Encounter2Step to LastStep; LastStep gets no success step.
        var order = new[] { FirstStep, CameraIntroStep, GrabStep, PhotoStep, LensStep, MenuStep, BuyStep, MissionsStep, EncounterStep, Encounter2Step, LastStep };
        for (int i = 0; i + 1 < order.Length; i++) order[i].StepOnSuccess = order[i + 1];
        // Each failure step leads back to the step it replaces. For example, a missed robin goes
        // to PhotoMissedStep, and its Next returns to PhotoStep.
        foreach (var (step, failure) in new[] { (GrabStep, GrabHelpStep), (PhotoStep, PhotoMissedStep), (BuyStep, BuyWrongStep) })
        {
            step.StepOnFailure = failure;
            failure.StepOnSuccess = step;
        }

        // The PlayableDirector and the TutorialDirector share one object, as TimelineEcho looks up
        // the director on that object.
        var directorGo = Obj("TutorialDirector", Managers.transform);
        TutorialTimeline = directorGo.AddComponent<PlayableDirector>();
        Tutorial = directorGo.AddComponent<TutorialDirector>();
        var menu = Add<Menu_Tutorial>("Menu_Tutorial", UI.transform);
        // There are two step types, and each gets its own display under the tutorial menu.
        var displays = new SerializedDictionary<TutorialStepType, StepDisplay>
        {
            [TutorialStepType.Screen] = StepDisplayUnder(menu.transform, "ScreenStep"),
            [TutorialStepType.Interactive] = StepDisplayUnder(menu.transform, "InteractiveStep"),
        };
        Set(menu, "tutorialStepDisplays", displays);
        // Only the success chain is listed; failure steps are reached through StepOnFailure.
        Tutorial.steps = order;
        Set(Tutorial, "stepToStartFrom", FirstStep);
        Set(Tutorial, "tutorialUI", menu);
        Set(Tutorial, "director", TutorialTimeline);
        Set(Tutorial, "skipTutorialAction", Action("SkipTutorial"));
        // Entries are added to the dictionary the director already holds rather than to a new one.
        var spawns = (SerializableDictionary<TutorialStepType, Transform>)Get(Tutorial, "spawnPointReferences");
        spawns[TutorialStepType.Screen] = Obj("ScreenSpawnPoint", directorGo.transform).transform;
        spawns[TutorialStepType.Interactive] = Obj("InteractiveSpawnPoint", directorGo.transform).transform;
        // Only the interactive spawn point is moved; the screen one stays at its parent's
        // position.
        spawns[TutorialStepType.Interactive].position = new Vector3(0, 1.1f, 0.4f);
        directorGo.AddComponent<TimelineEcho>();
    }

    /// <summary>
    /// Returns the first bird whose itemID matches.
    /// </summary>
    BirdDefinition BirdById(string id) => Birds.Find(b => b.itemID == id);
    SplineGroup GroupByName(string name) => BirdGroups.Find(g => g.name == name);

    // After the stores exist: the store page answers to the store key, so the menu step can find it; bird seed is on
    // sale beside the guide.
    void BuildTutorialTargets()
    {
        StoreMenu.gameObject.AddComponent<BirdseedMenu>().menuKey = PageKey("store");
        // Replaces the whole array set in BuildTutorial, so the guide stays and bird seed is
        // added.
        JournalGiven.DiscoverableItems = new UnlockableItem[] { NaturalistGuide, BirdSeed };
    }
}

// The renderer's stand-in for the tutorial's timelines: a line when the director starts playing one.
public class TimelineEcho : MonoBehaviour
{
    /// <summary>
    /// Starting at Paused means a director already playing at the first LateUpdate still gets its
    /// line.
    /// </summary>
    PlayState last = PlayState.Paused;

    void LateUpdate()
    {
        var director = GetComponent<PlayableDirector>();
        // A line is written only on the change into Playing. With "0.#", a 3-second timeline shows
        // "3" and 2.5 seconds shows "2.5".
        if (director.state == PlayState.Playing && last != PlayState.Playing) ConsoleInput.Output($"[timeline] {director.playableAsset.name} plays ({director.playableAsset.duration:0.#} s)");
        last = director.state;
    }
}

// The renderer's stand-in for a step display's title: a line each time the display shows a step.
public class TitleEcho : MonoBehaviour
{
    string last;

    /// <summary>
    /// Clearing on enable makes a reshown display write its title again even when the text has not
    /// changed.
    /// </summary>
    void OnEnable() => last = null;

    void LateUpdate()
    {
        var text = GetComponent<TMP_Text>().text;
        // Empty titles are skipped; the tag is the GameObject's name, "Title" for step displays.
        if (text != last && !string.IsNullOrEmpty(text)) ConsoleInput.Output($"[{name}] {text}");
        last = text;
    }
}
