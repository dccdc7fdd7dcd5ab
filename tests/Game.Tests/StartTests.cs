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
}
