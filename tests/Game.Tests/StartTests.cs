/*
 * Checks start-up on a fresh data folder: a profile is created, the camera and kit lens spawn, and
 * a second game on the same folder finds that profile. It also checks that OnDataLoaded listeners
 * have already run by the time UserDataLoaded reads true.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartUpOnAnEmptyFolderCreatesAProfileAndStartsTheTutorialThenFindsItAgain()
    {
        var game = new TestGame().Started();
        Assert.True(game.Saw("[session] Single session ready"));
        Assert.True(game.Saw("Created new user"));
        Assert.True(game.Saw("Spawned: HandheldCamera"));
        Assert.True(game.Saw("Spawned: KitLens"));
        Assert.True(game.Saw("The logo is shown."));
        Assert.Equal(0, game.Errors());

        var again = new TestGame(dataFolder: game.DataFolder);
        again.WaitFor("Found existing user");
    }

    [Fact]
    public void TheSaveCountsAsLoadedOnlyOnceItsDataIsHandedOver()
    {
        var game = new TestGame();
        bool handed = false;
        SaveManager.Instance.OnDataLoaded.AddListener(() => handed = true);
        Assert.True(game.Until(() => SaveManager.Instance.UserDataLoaded));
        Assert.True(handed);
    }
}
