// The bird gym scene, built in code: demo slots for the placeholder birds with a panel of buttons each, the gym camera,
// the restart controls, the grid of every bird definition, and the animation test helpers with their proxy bird.
// GymEcho stands in for the renderer: it prints what the player would see change (a bird's animation, the camera).
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Editor;

public partial class GymScene
{
    public const string Name = "BirdGym";

    // Assets outlive a scene load: the restart's reload finds the same bird definitions (renewed after an engine reset).
    static List<BirdDefinition> birdAssets;

    /// <summary>
    /// This is the static list itself, not a copy.
    /// </summary>
    public List<BirdDefinition> Birds;
    public List<SplineGroup> Groups;
    public GymCameraController GymCamera;
    public GymRestartController Restart;
    public BirdGymSpawner Grid;
    public ProxyBird Proxy;
    public AnimationClip TestClip, SparrowClip;
    public Dictionary<string, BehaviorDemoSlot> Slots = new Dictionary<string, BehaviorDemoSlot>();
    public Dictionary<string, BirdAnimationHelper> Helpers = new Dictionary<string, BirdAnimationHelper>();
    Transform ui;

    // The Play buttons a slot's panel offers for its category: label and BehaviorDemoSlot method.
    static readonly Dictionary<BehaviorCategory, string> PlayButtons = new Dictionary<BehaviorCategory, string>
    {
        [BehaviorCategory.Branch] = "Perch:PlayPerch Shy:PlayBranchShy Peck:PlayBranchPeck Poop:PlayBranchPoop Preen:PlayBranchPreen Shook:PlayBranchShook Sing:PlayBranchSing",
        [BehaviorCategory.Ground] = "Idle:PlayIdle PeckHop:PlayPeckHop Moon:PlayMoon Dead:PlayDead Shy:PlayGroundShy Preen:PlayGroundPreen Sing:PlayGroundSing Peck:PlayGroundPeck Poop:PlayGroundPoop",
        [BehaviorCategory.Soaring] = "Soar:PlaySoar Poop:PlayPoop Sleepy:PlaySleepy",
        [BehaviorCategory.Water] = "Swim:PlaySwim Dive:PlayDive",
    };
    /// <summary>
    /// Added after the Play buttons of every slot panel. Labels become button names, so within one
    /// panel they must be unique and hold no space or colon.
    /// </summary>
    const string SlotButtons = "Start:StartDemo Stop:StopDemo Focus:FocusCamera Follow:FollowCamera Unfollow:StopFollowingCamera";

    /// <summary>
    /// Matches the asset's name, as in "Barn Owl". An unknown name throws.
    /// </summary>
    public BirdDefinition Bird(string name) => Birds.First(b => b.name == name);

    public void Build()
    {
        // A destroyed entry compares equal to null, and then the whole list is made anew rather
        // than patched.
        if (birdAssets == null || birdAssets.Any(b => b == null)) birdAssets = MainScene.BirdAssets();
        Birds = birdAssets;
        ui = Obj("GymUI").transform;
        Add<Canvas>("Canvas", ui);
        var title = Add<TextMeshProUGUI>("Title", ui);
        title.text = "Bird gym";
        title.gameObject.AddComponent<ConsoleEcho>().Shown = "The bird gym is ready.";

        var camera = Obj("GymCamera");
        // The MainCamera tag makes Camera.main return this camera.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0f, 2.5f, -6f);
        GymCamera = camera.AddComponent<GymCameraController>();
        camera.AddComponent<GymEcho>().Watch = CameraSays;

        Groups = MainScene.SplineGroups(Obj("Splines").transform);
        // Its start and end events sit at 0 and 1.5 s, the clip's whole length, so the proxy's
        // relay reports both.
        TestClip = Clip("Robin Sing (test)", 1.5f, false, ("AnimationStart", 0f), ("AnimationEnd", 1.5f));
        SparrowClip = Clip("Sparrow Idle (gym)", 2f, false);

        var slots = Obj("Slots").transform;
        Slot(slots, "Robin", Bird("Robin"), BehaviorCategory.Branch, BirdBehaviorType.Branch_Perch, new Vector3(0f, 0f, 0f));
        Slot(slots, "Sparrow", Bird("Sparrow"), BehaviorCategory.Ground, BirdBehaviorType.Ground_Idle, new Vector3(3f, 0f, 0f)).overrideClip = SparrowClip;
        var owl = Slot(slots, "Owl", Bird("Barn Owl"), BehaviorCategory.Branch, BirdBehaviorType.Branch_Perch, new Vector3(6f, 0f, 0f));
        owl.mode = DemoSlotMode.SplineDriven;
        // The first Branch_Perch group, which in SplineGroups is OakBranch. First throws if there
        // is none.
        owl.splineGroup = Groups.First(g => g.GetComponent<BirdBehavior>().GetBirdBehaviorType() == BirdBehaviorType.Branch_Perch);
        // A slot with a behaviour but a null bird definition.
        Slot(slots, "Spare", null, BehaviorCategory.Ground, BirdBehaviorType.Ground_Idle, new Vector3(9f, 0f, 0f));

        var controls = Obj("GymControls");
        Restart = controls.AddComponent<GymRestartController>();
        Restart.demoRoot = slots;
        // Every button of this panel targets the restart controller.
        Panel("Gym", "RestartAll:RestartAllDemos", _ => Restart);

        Grid = Add<BirdGymSpawner>("GymGrid");
        Grid.transform.position = new Vector3(0f, 0f, 10f);
        Grid.gameObject.AddComponent<GymEcho>().Watch = IconsSay;

        BuildProxy();
    }

    static AnimationClip Clip(string name, float length, bool loop, params (string function, float time)[] events) =>
        new AnimationClip { name = name, length = length, isLooping = loop, events = events.Select(e => new AnimationEvent { functionName = e.function, time = e.time }).ToArray() };

    BehaviorDemoSlot Slot(Transform parent, string label, BirdDefinition bird, BehaviorCategory category, BirdBehaviorType behaviour, Vector3 position)
    {
        var go = Obj(label + "Slot", parent);
        go.transform.position = position;
        go.AddComponent<SplineFollower>();
        var slot = go.AddComponent<BehaviorDemoSlot>();
        slot.birdDefinition = bird;
        slot.selectedCategory = category;
        slot.behaviorType = behaviour;
        // The slot's last child with an Animator. After a respawn adds a child, the newest bird is
        // the one watched.
        go.AddComponent<GymEcho>().Watch = BirdWatch(go.transform, () => slot.transform.Cast<Transform>().Select(t => t.GetComponentInChildren<Animator>()).LastOrDefault(a => a != null));
        Slots[label] = slot;
        // Each button calls its method on this slot, and the label is not used.
        Panel(label, PlayButtons[category] + " " + SlotButtons, _ => slot);
        return slot;
    }

    // A panel of buttons named LABEL/BUTTON, wired as the inspector would; its title lists them for `look`.
    void Panel(string label, string buttons, Func<string, MonoBehaviour> target)
    {
        var panel = Obj(label, ui);
        var pairs = buttons.Split(' ').Select(p => p.Split(':')).ToArray();
        Add<TextMeshProUGUI>("Buttons", panel.transform).text = $"{label}: {string.Join(" ", pairs.Select(p => p[0]))}";
        // The target is chosen by the button's label, which lets the Tests panel route each button
        // to its own helper.
        foreach (var p in pairs) Add<Button>(p[0], panel.transform).onClick.AddPersistentListener(target(p[0]), p[1]);
    }

    void BuildProxy()
    {
        var proxy = Obj("ProxyBird");
        proxy.transform.position = new Vector3(0f, 0f, -3f);
        proxy.AddComponent<SplineFollower>();
        Proxy = proxy.AddComponent<ProxyBird>();
        var model = UnityEngine.Object.Instantiate(Bird("Robin").Variants[0], proxy.transform);
        model.name = "Model";
        // Finish puts the Animator on the model's root, so this is the model itself.
        var animated = model.GetComponentInChildren<Animator>().gameObject;
        var echo = proxy.AddComponent<GymEcho>();
        echo.Watch = BirdWatch(proxy.transform, () => Proxy.GetComponentInChildren<Animator>());
        var relay = animated.AddComponent<AnimationEventRelay>();
        // The relay's events print through Say at once, not through Watch, so each event shows
        // even when the watched text is unchanged.
        relay.OnAnimationStarted.AddPersistentListener(echo, "Say", "the clip's start event");
        relay.OnAnimationEnded.AddPersistentListener(echo, "Say", "the clip's end event");

        Helper("RobinSing", Bird("Robin"), BirdBehaviorType.Branch_Sing, TestClip);
        Helper("OwlPerch", Bird("Barn Owl"), BirdBehaviorType.Branch_Perch, null);
        Helper("JayShook", Bird("Blue Jay"), BirdBehaviorType.Branch_Shook, null);
        // Must come after every Helper call, since the buttons are read from Helpers.
        Panel("Tests", string.Join(" ", Helpers.Keys.Select(k => k + ":TestAnimation")), k => Helpers[k]);
    }

    void Helper(string label, BirdDefinition bird, BirdBehaviorType behaviour, AnimationClip clip)
    {
        var helper = Add<BirdAnimationHelper>("Test" + label);
        helper.targetBird = bird;
        helper.targetBehaviour = behaviour;
        helper.animationClipToTest = clip;
        // Runs the helper's OnValidate after its fields are set, as an edit in the inspector
        // would.
        Engine.Send(helper, "OnValidate");
        Helpers[label] = helper;
    }

    // ---- what the player sees ----
    // A bird's animation: its state and clip, whether a clip that does not loop is replayed, and, for a bird that can
    // move, whether it flies or rests where it is. A bird spawned again in the same place is counted.
    static Func<string> BirdWatch(Transform mover, Func<Animator> find)
    {
        Animator seen = null;
        string state = null;
        float time = 0f;
        bool replayed = false;
        int spawns = 0;
        Vector3 at = mover.position;
        return () =>
        {
            var animator = find();
            if (animator == null) return "no bird";
            var info = animator.GetCurrentAnimatorStateInfo(0);
            var now = (string)Get(animator, "state");
            // Counts as replayed once the normalized time goes backwards (0.9 then 0.1, for
            // example), and stays so until the state or the animator changes.
            replayed = animator == seen && now == state && (replayed || info.normalizedTime < time);
            // The first animator is spawn 1, so the count is shown only from the second on.
            if (animator != seen) spawns++;
            seen = animator;
            state = now;
            time = info.normalizedTime;
            var clip = (AnimationClip)Get(animator, "clip");
            var bird = animator.transform;
            while (bird.parent != mover) bird = bird.parent;
            var follower = mover.GetComponent<SplineFollower>();
            // "Flying" when the mover has moved since the last look. "Still" only with an enabled
            // follower that has a group. Otherwise nothing.
            string where = mover.position != at ? ", flying" : follower.enabled && follower.splineGroup != null ? $", still at {mover.position}" : "";
            at = mover.position;
            return $"{bird.name}{(spawns > 1 ? $" (spawn {spawns})" : "")} plays {now} ({clip?.name}{(info.loop ? ", looping" : "")}){(replayed ? ", replayed" : "")}{where}";
        };
    }

    string CameraSays()
    {
        var target = (Transform)Get(GymCamera, "_target");
        if (target == null) return "free";
        // Named after its demo slot when under one, else after its root.
        string what = $"{(target.GetComponentInParent<BehaviorDemoSlot>()?.transform ?? target.root).name}/{target.name}";
        if ((bool)Get(GymCamera, "_isFollowing")) return $"follows {what}";
        var rest = target.position + (Vector3)Get(GymCamera, "_offset");
        // At rest within 1 mm of target plus offset, which is a squared distance under 1e-6.
        return (GymCamera.transform.position - rest).sqrMagnitude < 1e-6f ? $"rests at {GymCamera.transform.position} looking at {what}" : $"moves to focus on {what}";
    }

    Vector3 lastCamera;
    string IconsSay()
    {
        var at = GymCamera.transform.position;
        bool still = at == lastCamera;
        lastCamera = at;
        var icons = UnityEngine.Object.FindObjectsByType<SpriteRenderer>(FindObjectsSortMode.None).Where(s => s.name == "IconCutout").ToArray();
        // Reports only while the camera has kept still since the last frame. A null return prints
        // nothing.
        if (!still || icons.Length == 0) return null;
        int facing = icons.Count(i =>
        {
            var to = at - i.transform.position;
            // Height is ignored, so an icon counts when it faces the camera within 1 degree
            // horizontally.
            to.y = 0f;
            return Vector3.Angle(i.transform.forward, to) < 1f;
        });
        return $"{facing} of {icons.Length} icons face the camera at {at}";
    }
}

public class GymEcho : MonoBehaviour
{
    public Func<string> Watch;
    string last;

    public void Say(string text) => ConsoleInput.Output($"[{name}] {text}");

    void LateUpdate()
    {
        var now = Watch?.Invoke();
        // A null neither prints nor clears the last text, so the same text after a gap of nulls is
        // not repeated.
        if (now == null || now == last) return;
        last = now;
        Say(now);
    }
}
