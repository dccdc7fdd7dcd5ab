/*
 * Tests the bird gym's demo slots, camera, restart controls, grid and proxy test animations. Gym
 * builds the scene and returns once the Robin slot has started its first behaviour, so the slots
 * are already spawned. Tests click the gym's buttons as "Slot/Button", read state through
 * game.Host.Gym (Slots, Bird, GymCamera, Grid, Proxy, Restart), and check log lines. Several tests
 * also cover bad setups (no definition, no model, no spline group, an unknown key) and check that
 * these log a message without raising errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Editor;

// The bird gym scene (example/GymScene.cs), played through the console input.
public class GymTests
{
    static TestGame Gym()
    {
        var game = new TestGame(GymScene.Name);
        game.WaitFor("[RobinSlot] Robin_Variant0 plays Branch_Perch");
        return game;
    }

    /// <summary>
    /// Looked up again on every call, so it finds a respawned bird's new Animator.
    /// </summary>
    static Animator AnimatorOf(TestGame game, string slot) => game.Host.Gym.Slots[slot].GetComponentInChildren<Animator>();

    [Fact]
    public void DemoSlotsShowTheirBirdsPlayEachBehaviourFlyTheirSplineAndReplayClipsThatDoNotLoop()
    {
        var game = Gym();
        var gym = game.Host.Gym;
        // The slot's animator runs the bird definition's own override controller.
        Assert.Same(gym.Bird("Robin").animatorOverrideController, AnimatorOf(game, "Robin").runtimeAnimatorController);
        game.WaitFor("[SparrowSlot] Sparrow_Variant0 plays Ground_Idle (Sparrow Idle (gym))");
        // The bird's speed override outlasts the controller swap, with and without an override clip.
        Assert.Equal(gym.Bird("Robin").animationSpeedOverride, AnimatorOf(game, "Robin").GetFloat("AnimationSpeed"));
        Assert.Equal(gym.Bird("Sparrow").animationSpeedOverride, AnimatorOf(game, "Sparrow").GetFloat("AnimationSpeed"));
        game.WaitFor("[SpareSlot] no bird");

        game.Do("click Robin/Sing");
        game.WaitFor("[RobinSlot] Robin_Variant0 plays Branch_Sing (Branch_Sing, looping)");
        game.Do("click Robin/Poop");
        // Poop does not loop, so the slot plays it again. The wait allows up to 5 s.
        game.WaitFor("[RobinSlot] Robin_Variant0 plays Branch_Poop (Branch_Poop), replayed", 5);

        game.WaitFor("[OwlSlot] Barn Owl_Variant0 plays Branch_Perch (Branch_Perch, looping), flying");
        var landing = gym.Slots["Owl"].splineGroup.MovementSteps[1].transform.position;
        // The owl flies its spline until it sits exactly on the second movement step, within 15 s.
        Assert.True(game.Until(() => gym.Slots["Owl"].transform.position == landing, 15));

        game.Do("click Spare/Start");
        // Starting a slot with no bird logs a message but adds no error, as the next line checks.
        Assert.True(game.Saw("No BirdDefinition set on SpareSlot"));
        Assert.Equal(0, game.Errors());
    }

    [Fact]
    public void TheGymCameraFocusesOnAndFollowsASlotsBirdThenStops()
    {
        var game = Gym();
        var camera = game.Host.Gym.GymCamera.transform;
        var head = game.Host.Gym.Slots["Robin"].GetComponentInChildren<HeadMarker>().transform;
        game.Do("click Robin/Focus");
        game.WaitFor("[GymCamera] rests at");
        // Focusing places the camera at the head plus (0, 2, -5.5).
        Assert.Equal(head.position + new Vector3(0f, 2f, -5.5f), camera.position);
        // Once it rests, the camera is the user's to move: the focus no longer pulls it back.
        var moved = camera.position + new Vector3(1f, 0f, 1f);
        camera.position = moved;
        game.Run(0.5f);
        Assert.Equal(moved, camera.position);

        game.Do("click Owl/Follow");
        game.WaitFor("[GymCamera] follows OwlSlot/Head");
        var owlHead = game.Host.Gym.Slots["Owl"].GetComponentInChildren<HeadMarker>().transform;
        // Following tracks the owl's head at the same offset, to within half a metre.
        Assert.True(game.Until(() => (camera.position - (owlHead.position + new Vector3(0f, 2f, -5.5f))).magnitude < 0.5f));

        game.Do("click Owl/Unfollow");
        game.WaitFor("[GymCamera] free");
        var at = camera.position;
        game.Run(0.5f);
        // Once unfollowed, the camera stays still.
        Assert.Equal(at, camera.position);
    }

    [Fact]
    public void TheRKeyAndTheRestartButtonReloadTheGymAndRestartAllRestartsEverySlot()
    {
        var game = Gym();
        var first = game.Host.Gym;
        game.Do("press T");
        // An unknown key only logs a message, and the gym is not reloaded.
        Assert.True(game.Saw("no input action or key named 'T'"));
        Assert.Same(first, game.Host.Gym);

        game.Do("press R");
        Assert.NotSame(first, game.Host.Gym);
        // R reloads the gym as a new instance, so the ready line appears twice.
        Assert.Equal(2, game.Lines.Count(l => l == "The bird gym is ready."));

        var second = game.Host.Gym;
        game.Do("click Restart Behaviors (R)");
        Assert.NotSame(second, game.Host.Gym);

        var robin = AnimatorOf(game, "Robin");
        // Restart All respawns all four slots, so the Robin's old Animator is destroyed and a
        // second spawn follows.
        game.Do("click Gym/RestartAll");
        Assert.True(game.Saw("[GymRestartController] Restarted 4 demo slot(s)."));
        Assert.True(robin == null);
        game.WaitFor("[RobinSlot] Robin_Variant0 (spawn 2) plays Branch_Perch");
        Assert.Equal(0, game.Errors());
    }

    [Fact]
    public void TheGymGridLaysOutOneLabelledCellPerBirdWithIconsFacingTheCamera()
    {
        var game = Gym();
        var count = game.Host.Gym.Birds.Count;
        game.WaitFor($"Spawned {count} birds.");
        // The grid reports one icon facing the camera for each bird.
        game.WaitFor($"[GymGrid] {count} of {count} icons face the camera");
        game.Do("look");
        Assert.True(game.Saw("Robin/Label_TextMesh: ROBIN"));
        // The label lists controller, rarity, size bucket and behaviours in that order.
        Assert.True(game.Saw("Robin/Label_TextMesh: Controller: Robin Animations / Rarity: common / Size: 1.00 (Large) / Behaviors: Branch_Perch, Branch_Sing"));
        Assert.True(game.Saw("[gui] button: Restart Behaviors (R)"));

        game.Do("click Sparrow/Focus");
        game.WaitFor("[GymCamera] rests at");
        // After the camera moves to the Sparrow, every icon faces the camera's new position.
        game.WaitFor($"[GymGrid] {count} of {count} icons face the camera at {game.Host.Gym.GymCamera.transform.position}");

        game.Do("press R");
        game.WaitFor("The bird gym is ready.");
        // After a reload the grid root holds one cell per bird, with no leftovers.
        Assert.Equal(count, GameObject.Find("=== BirdGym Spawned ===").transform.childCount);
    }

    [Fact]
    public void TestAnimationSendsABirdAndItsSplineToTheProxyAndTheRelayReportsTheClipsStartAndEnd()
    {
        var game = Gym();
        var gym = game.Host.Gym;
        game.Do("click Tests/RobinSing");
        // The test clip replaces the controller's Branch_Sing clip on the proxy.
        Assert.True(game.Saw("Clip name Branch_Sing replaced with Robin Sing (test)"));
        game.WaitFor("[ProxyBird] Model plays Branch_Sing (Robin Sing (test))");
        game.WaitFor("[ProxyBird] the clip's start event");
        // The end event can take up to 5 s.
        game.WaitFor("[ProxyBird] the clip's end event", 5);
        // The proxy follows the spline group that matches the behaviour.
        Assert.Equal("SongPost", gym.Proxy.GetComponent<SplineFollower>().splineGroup.name);

        game.Do("click Tests/JayShook");
        // A behaviour with no matching spline group logs a message but still plays.
        Assert.True(game.Saw("No spline group found for behavior type Branch_Shook."));
        game.WaitFor("[ProxyBird] Model plays Branch_Shook");
        var controller = (AnimatorOverrideController)gym.Proxy.GetComponentInChildren<Animator>().runtimeAnimatorController;
        // The proxy's override controller is built on the Blue Jay's own override controller.
        Assert.Same(gym.Bird("Blue Jay").animatorOverrideController, controller.runtimeAnimatorController);
        Assert.Equal(gym.Bird("Blue Jay").animationSpeedOverride, gym.Proxy.GetComponentInChildren<Animator>().GetFloat("AnimationSpeed"));
        Assert.Equal(0, game.Errors());
    }

    [Fact]
    public void StartDemoStopsOnASplineSlotWithoutGroupOrABirdWithoutModelAndReEnablingRespawnsOnlyWhenAsked()
    {
        var game = Gym();
        var spare = game.Host.Gym.Slots["Spare"];
        // A definition with only a display name has no variants, so no model and no Animator
        // spawn.
        spare.birdDefinition = Asset<BirdDefinition>("Modelless", ("DisplayName", "Modelless"));
        game.Do("click Spare/Start");
        Assert.True(game.Saw("BirdDefinition Modelless has no Variants[0]."));
        Assert.True(game.Saw("No Animator found after spawn on SpareSlot"));

        spare.birdDefinition = game.Host.Gym.Bird("Robin");
        spare.mode = DemoSlotMode.SplineDriven;
        game.Do("click Spare/Start");
        Assert.True(game.Saw("SplineDriven mode but no SplineGroup assigned on SpareSlot"));
        // SplineDriven mode without a group disables the follower, and the bird falls back to
        // Ground_Idle.
        Assert.False(spare.GetComponent<SplineFollower>().enabled);
        game.WaitFor("[SpareSlot] Robin_Variant0 plays Ground_Idle");

        var robin = game.Host.Gym.Slots["Robin"];
        var first = AnimatorOf(game, "Robin");
        robin.loopRestartOnEnable = false;
        robin.gameObject.SetActive(false);
        robin.gameObject.SetActive(true);
        game.Run(0.2f);
        // With loopRestartOnEnable off, re-enabling keeps the same bird and Animator.
        Assert.Same(first, AnimatorOf(game, "Robin"));
        robin.loopRestartOnEnable = true;
        robin.gameObject.SetActive(false);
        robin.gameObject.SetActive(true);
        // With it on, re-enabling respawns the bird.
        game.WaitFor("[RobinSlot] Robin_Variant0 (spawn 2) plays Branch_Perch");
        Assert.Equal(0, game.Errors());
    }

    [Fact]
    public void FocusWithoutTheSlotsOffsetUsesTheCamerasDefaultAndRestartAllTakesInactiveSlotsOnlyUnderItsRoot()
    {
        var game = Gym();
        var gym = game.Host.Gym;
        game.Do("click Robin/Focus");
        game.WaitFor("[GymCamera] rests at");
        gym.Slots["Sparrow"].useOffsetOverride = false;
        game.Do("click Sparrow/Focus");
        game.WaitFor("looking at SparrowSlot/Head");
        var head = gym.Slots["Sparrow"].GetComponentInChildren<HeadMarker>().transform;
        // Without the slot's override, the camera uses its default offset from the head.
        Assert.Equal(head.position + gym.GymCamera.defaultOffset, gym.GymCamera.transform.position);

        gym.Slots["Spare"].gameObject.SetActive(false);
        game.Do("click Gym/RestartAll");
        // With the root set, the inactive Spare slot is still counted: four slots.
        Assert.True(game.Saw("Restarted 4 demo slot(s)."));
        gym.Restart.demoRoot = null;
        game.Do("click Gym/RestartAll");
        // Without the root, the inactive slot is not found, which leaves three.
        Assert.True(game.Saw("Restarted 3 demo slot(s)."));
    }

    [Fact]
    public void GridCellsLabelSizeBucketsAndControllerTypesAndTintTheTileOfABirdWithoutModel()
    {
        var game = Gym();
        var spawned = game.Host.Gym.Birds.Count;
        // Asset builds a BirdDefinition with the given fields. A null controller name leaves the
        // target controller unset.
        BirdDefinition Def(string name, float min, float max, string controller) => Asset<BirdDefinition>(name, ("DisplayName", name),
            ("sizeRange", new FloatRange { min = min, max = max }), ("targetController", controller == null ? null : new AnimatorOverrideController { name = controller }));
        Def("Tiny", 0.2f, 0.3f, "AOC_birdController_TypeA");
        Def("Small", 0.5f, 0.5f, "AOC_TypeB");
        Def("Middling", 0.7f, 0.8f, "typec");
        Def("Odd", 0.76f, 0.76f, null);
        // Rebuilding the grid adds a cell for each of the four new definitions.
        game.Host.Gym.Grid.Rebuild();
        game.Do("look");
        Assert.True(game.Saw($"Spawned {spawned + 4} birds."));
        // The shown size is the middle of the size range: (0.2 + 0.3) / 2 = 0.25, which falls in
        // Extra Small. The type letter comes from the end of the controller name, whatever its
        // case or prefix.
        Assert.True(game.Saw("Tiny/Label_TextMesh: Controller: Type A (AOC_birdController_TypeA) / Rarity: common / Size: 0.25 (Extra Small) / Behaviors: None"));
        Assert.True(game.Saw("Small/Label_TextMesh: Controller: Type B (AOC_TypeB) / Rarity: common / Size: 0.50 (Small)"));
        // A size of (0.7 + 0.8) / 2 = 0.75 is Medium, while the next case's 0.76 is Large.
        Assert.True(game.Saw("Middling/Label_TextMesh: Controller: Type C (typec) / Rarity: common / Size: 0.75 (Medium)"));
        Assert.True(game.Saw("Odd/Label_TextMesh: Controller: None / Rarity: common / Size: 0.76 (Large)"));
        var root = GameObject.Find("=== BirdGym Spawned ===").transform;
        Assert.Equal(spawned + 4, root.childCount);
        var odd = root.Find("Odd");
        Assert.Null(odd.Find("Bird"));
        Assert.Null(odd.Find("IconCutout"));
        // The cell with no controller gets no bird model and no icon cutout, and its tile is
        // tinted red (1, 0.4, 0.4).
        Assert.Equal(new Color(1f, 0.4f, 0.4f, 1f), odd.Find("Tile").GetComponent<Renderer>().sharedMaterial.color);
        Assert.NotNull(root.Find("Robin/Bird"));
    }
}
