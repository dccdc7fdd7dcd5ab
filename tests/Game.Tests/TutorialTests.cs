/*
 * Plays the tutorial through the console and checks how its steps advance, fail, get skipped and
 * clean up. Current reads the tutorial's currentStep field through Editor.Get, so a test can check
 * which step object is active after the titles have moved on. Steps are reached by clicking Next
 * or by calling JumpTo and PauseStep directly. Some tests shorten a step's InnactionFailureTime so
 * its idle timeout fires quickly. Titles are counted because returning to a step logs its title
 * again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;
using static Editor;

public class TutorialTests
{
    static TutorialStep Current(TestGame game) => (TutorialStep)Get(game.Main.Tutorial, "currentStep");

    static int Count(TestGame game, string text) { lock (game.Lines) return game.Lines.Count(l => l.Contains(text)); }

    /// <summary>
    /// Passes once the text has appeared at least the given number of times, such as a second
    /// '[Title] Welcome' after stepping back.
    /// </summary>
    static void Seen(TestGame game, string text, int times) => Assert.True(game.Until(() => Count(game, text) >= times), $"never saw '{text}' {times} times");

    static TestGame AtGrabStep()
    {
        var game = new TestGame().Started();
        game.Do("click Next");
        game.WaitFor("[Title] Your Camera");
        game.Do("click Next");
        game.WaitFor("[Title] Grab the Camera");
        return game;
    }

    // Waits for the bird to be out, then aims the held camera at it and presses the shutter.
    static void Shoot(TestGame game, string bird)
    {
        // Runs a second after the bird appears before aiming, and a second and a half after the
        // shutter before the caller checks anything.
        Assert.True(game.Until(() => GameObject.Find(bird) != null), $"no {bird}");
        game.Run(1);
        game.Do($"aim HandheldCamera(Clone) {bird}");
        game.Do("press Shutter");
        game.Run(1.5f);
    }

    [Fact]
    public void StepsShowTheirTitleTextPictureAndTimelineMoveNextAndBackAndGrantTheirMilestone()
    {
        var game = new TestGame().Started();
        game.WaitFor("[timeline] Timeline_Welcome plays (3 s)");
        game.Do("click Back");
        // The first step has no active Back button.
        Assert.True(game.Saw("nothing active named 'Back'"));
        game.Do("click Next");
        game.WaitFor("[Title] Your Camera");
        game.WaitFor("Reward claimed for milestone Welcome Seen");
        Assert.True(game.Saw("The step's picture is shown."));
        // The new step's timeline replaces the director's asset and is playing.
        Assert.Equal(game.Main.CameraIntroStep.timelineReference, game.Main.TutorialTimeline.playableAsset);
        Assert.Equal(PlayState.Playing, game.Main.TutorialTimeline.state);
        game.Do("look");
        Assert.True(game.Saw("Description: A camera waits on the stand."));

        game.Do("click Back");
        Seen(game, "[Title] Welcome", 2);
        game.Do("click Next");
        Seen(game, "[Title] Your Camera", 2);
        game.Do("click Next");
        game.WaitFor("[Title] Grab the Camera");
        // The grab step shows no active Next, so only grabbing the camera moves past it.
        game.Do("click Next");
        Assert.True(game.Saw("nothing active named 'Next'"));
        Assert.Same(game.Main.GrabStep, Current(game));
        Assert.Equal(0, game.Errors());
    }

    [Fact]
    public void InteractiveStepsCompleteWhenThePlayerDoesWhatTheyAskAndAWrongPurchaseFailsTheBuyStep()
    {
        var game = AtGrabStep();
        game.Do("grab HandheldCamera(Clone)");
        // The kit lens cannot be removed during the grab step; once the robin is photographed, the
        // lens step allows it.
        game.Do("unsnap KitLens(Clone)");
        Assert.True(game.Saw("'KitLens(Clone)' stays where it is"));
        game.WaitFor("[Title] Photograph the Robin");
        Shoot(game, "Bird Robin");
        game.WaitFor("[Title] Change the Lens");
        game.Do("unsnap KitLens(Clone)");
        game.WaitFor("[LensName] None");
        game.Do("snap TeleLens HandheldCamera(Clone)");
        game.WaitFor("Right Lens eqipped");
        game.WaitFor("[Title] Open the Journal");
        game.WaitFor("100 Bottlecaps Earned!");
        game.Do("press OpenJournal");
        game.Do("click Tab_Store");
        game.WaitFor("[Title] Buy the Guide");
        game.Run(1);

        // Buying the wrong item leads to the 'Not That One' failure step, and Next returns to the
        // buy step, where buying the guide adds DefaultGuide to the inventory.
        game.Do("click Store_BirdSeed");
        game.Do("click Buy");
        game.WaitFor("[Title] Not That One");
        game.Do("click Next");
        Seen(game, "[Title] Buy the Guide", 2);
        game.Run(1);
        game.Do("click Store_Naturalist'sFieldGuide");
        game.Do("click Buy");
        game.WaitFor("[Title] Daily Missions");
        Assert.True(game.Until(() => game.Main.Inventory.Contains(game.Main.DefaultGuide)));

        game.Do("click Next");
        game.WaitFor("[Title] A Visitor");
        Shoot(game, "Bird Blue Jay");
        game.WaitFor("flies off towards");
        game.Do("click Next");
        game.WaitFor("[Title] Another Visitor");
        Shoot(game, "Bird Barn Owl");
        game.WaitFor("[Title] Well Done");
        game.Do("click Next");
        game.WaitFor("Reward claimed for milestone Tutorial Completed");
        Assert.Null(Current(game));
        Assert.Equal(0, game.Errors());
    }

    [Fact]
    public void SkipEndsTheTutorialStartsTheGameAndTheNextStartSkipsIt()
    {
        var game = AtGrabStep();
        // photosAreFree is set during the tutorial and cleared by skipping it.
        Assert.True((bool)Get(game.Main.Inventory, "photosAreFree"));
        game.Do("press SkipTutorial");
        game.WaitFor("Reward claimed for milestone Tutorial Completed");
        game.WaitFor("new milestones incoming");
        Assert.True(game.Until(() => game.Main.Home.isActiveAndEnabled), "the game systems never opened the journal");
        Assert.False((bool)Get(game.Main.Inventory, "photosAreFree"));
        Assert.Null(Current(game));

        // The grab the skipped step waited for no longer moves the tutorial on.
        game.Do("grab HandheldCamera(Clone)");
        // The run gives any leftover listener time to act; the step must stay null and Welcome
        // must not reappear.
        game.Run(1);
        Assert.Null(Current(game));
        Assert.Equal(1, Count(game, "[Title] Welcome"));
        Assert.Equal(0, game.Errors());

        // A second game on the same folder finds the profile with the tutorial finished, so
        // milestones start and no tutorial title is shown.
        var again = new TestGame(dataFolder: game.DataFolder);
        again.WaitFor("Found existing user");
        again.WaitFor("Milestones active");
        again.Run(1);
        Assert.False(again.Saw("[Title] Welcome"));
    }

    [Fact]
    public void AStepFailsToItsFailureStepWhenIdleTooLongOrAfterTooManyWrongPhotosAndTheOldStepCannotMoveOn()
    {
        var game = new TestGame().Started();
        // A one-second idle limit makes the grab step fail to 'Need a Hand?' within the
        // three-second wait. The limit goes back to 60 before the retry so the retried step does
        // not fail again.
        game.Main.GrabStep.InnactionFailureTime = 1;
        game.Do("click Next");
        game.Do("click Next");
        game.WaitFor("[Title] Grab the Camera");
        game.WaitFor("[Title] Need a Hand?", 3);
        game.Main.GrabStep.InnactionFailureTime = 60;
        game.Do("click Next");
        Seen(game, "[Title] Grab the Camera", 2);
        game.Do("grab HandheldCamera(Clone)");
        game.WaitFor("[Title] Photograph the Robin");

        // Three photos of nothing use up the step's tries.
        for (int i = 0; i < 3; i++)
        {
            // Aiming at the player gives a photo with no bird in it.
            game.Do("aim HandheldCamera(Clone) Player");
            game.Do("press Shutter");
            game.Run(1.2f);
        }
        game.WaitFor("[Title] Missed It");
        game.Do("click Next");
        Seen(game, "[Title] Photograph the Robin", 2);
        Shoot(game, "Bird Robin");
        game.WaitFor("[Title] Change the Lens");
        game.Run(1);
        // A robin photo during the lens step leaves that step current, because the finished photo
        // step no longer reacts.
        Assert.Same(game.Main.LensStep, Current(game));
        Shoot(game, "Bird Robin");
        Assert.Same(game.Main.LensStep, Current(game));
        Assert.Equal(0, game.Errors());
    }

    [Fact]
    public void PreviousWithNoHistoryStaysAndTheMenuStepsMenuShownAfterTheEndDoesNotRestartTheTutorial()
    {
        var game = new TestGame().Started();
        // With no earlier step to return to, PreviousStep keeps the first step.
        game.Main.Tutorial.PreviousStep();
        game.Run(0.3f);
        Assert.Same(game.Main.FirstStep, Current(game));

        game.Main.Tutorial.JumpTo(game.Main.LensStep);
        game.WaitFor("[Title] Change the Lens");
        // Jumping straight to the menu step still grants the 100-cap reward.
        game.Main.Tutorial.JumpTo(game.Main.MenuStep);
        game.WaitFor("100 Bottlecaps Earned!");
        game.Do("press OpenJournal");
        game.Do("click Tab_Store");
        game.WaitFor("[Title] Buy the Guide");
        game.Do("press SkipTutorial");
        Assert.True(game.Until(() => game.Main.Home.isActiveAndEnabled));

        // Opening the store again after the skip must not restart the tutorial from Welcome.
        game.Do("click Tab_Store");
        game.Run(1);
        Assert.Null(Current(game));
        Assert.Equal(1, Count(game, "[Title] Welcome"));
        Assert.Equal(0, game.Errors());
    }

    [Fact]
    public void AStepLeftByItsButtonLeavesNoControllerBehindWhoseTimeoutOrPhotoListenerStillActs()
    {
        var game = new TestGame().Started();
        // This 6-second limit on the visitor step is used to show that, once the step is left, its
        // timer no longer acts; the wait below runs 8 seconds from here.
        game.Main.EncounterStep.InnactionFailureTime = 6;
        game.Do("grab HandheldCamera(Clone)");
        float start = Time.time;
        game.Main.Tutorial.JumpTo(game.Main.EncounterStep);
        game.WaitFor("[Title] A Visitor");
        Assert.True(game.Until(() => GameObject.Find("Bird Blue Jay") != null), "no Bird Blue Jay");
        game.Do("click Next");
        game.WaitFor("[Title] Another Visitor");
        // The visitor step's controller component must be gone once Next leaves that step.
        Assert.True(game.Until(() => Object.FindObjectsByType<Interactive_Tutorial_SecondEncounter>(FindObjectsSortMode.None).Length == 0), "the visitor step's controller stays");

        // The ended step's 6 s limit ends nothing, and the jay it brought stays put when photographed.
        game.Until(() => Time.time > start + 8, 30);
        Assert.Same(game.Main.Encounter2Step, Current(game));
        Shoot(game, "Bird Blue Jay");
        game.WaitFor("[ResultBird] Blue Jay");
        game.Run(2);
        // No flies-off line may appear for the jay, unlike on the visitor step that brought it.
        lock (game.Lines) Assert.DoesNotContain(game.Lines, l => l.StartsWith("[bird] Blue Jay") && l.Contains("flies off"));
        Assert.Equal(0, game.Errors());
    }

    [Fact]
    public void LeavingAStepWithoutTimelineWhileTheTimelinePausedBeforeItPlaysAgainMovesOn()
    {
        var game = new TestGame().Started();
        game.Do("click Next");
        game.WaitFor("[timeline] Timeline_Camera plays");
        // The timeline is paused on the camera step; on the grab step, which has none, a second
        // PauseStep is expected to leave it playing and grabbing still moves on.
        game.Main.Tutorial.PauseStep();
        game.Do("click Next");
        game.WaitFor("[Title] Grab the Camera");
        game.Main.Tutorial.PauseStep();
        Assert.Equal(PlayState.Playing, game.Main.TutorialTimeline.state);
        game.Do("grab HandheldCamera(Clone)");
        game.WaitFor("[Title] Photograph the Robin");
        Assert.Equal(0, game.Errors());
    }
}
