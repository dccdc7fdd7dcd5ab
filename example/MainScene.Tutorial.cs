// The tutorial the director plays: its steps, the tutorial menu with a display per step type, spawn points.
using AYellowpaper.SerializedCollections;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using static Editor;

public partial class MainScene
{
    public TutorialStep FirstStep;

    StepDisplay StepDisplayUnder(Transform parent, string name)
    {
        var holder = Obj(name + "Panel", parent);
        var display = Add<StepDisplay>(name, holder.transform);
        Set(display, "_displayImage", Add<Image>("Image", display.transform));
        var title = Add<TextMeshProUGUI>("Title", display.transform);
        title.gameObject.AddComponent<ConsoleEcho>();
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

    void BuildTutorial()
    {
        FirstStep = Asset<TutorialStep>("Welcome", ("titleText", "Welcome"), ("descText", "Birds live here. Take their picture."),
            ("stepType", TutorialStepType.Screen), ("ButtonOptions", TutorialStepButtonOptions.Next));

        var directorGo = Obj("TutorialDirector", Managers.transform);
        var director = directorGo.AddComponent<PlayableDirector>();
        Tutorial = directorGo.AddComponent<TutorialDirector>();
        var menu = Add<Menu_Tutorial>("Menu_Tutorial", UI.transform);
        var displays = new SerializedDictionary<TutorialStepType, StepDisplay> { [TutorialStepType.Screen] = StepDisplayUnder(menu.transform, "ScreenStep") };
        Set(menu, "tutorialStepDisplays", displays);
        Tutorial.steps = new[] { FirstStep };
        Set(Tutorial, "stepToStartFrom", FirstStep);
        Set(Tutorial, "tutorialUI", menu);
        Set(Tutorial, "director", director);
        Set(Tutorial, "skipTutorialAction", Action("SkipTutorial"));
        var spawns = new SerializedDictionary<TutorialStepType, Transform>
        {
            [TutorialStepType.Screen] = Obj("ScreenSpawnPoint", directorGo.transform).transform,
            [TutorialStepType.Interactive] = Obj("InteractiveSpawnPoint", directorGo.transform).transform,
        };
        Set(Tutorial, "spawnPointReferences", new SerializableDictionary<TutorialStepType, Transform>());
        foreach (var s in spawns) ((SerializableDictionary<TutorialStepType, Transform>)Get(Tutorial, "spawnPointReferences"))[s.Key] = s.Value;
    }
}
