/*
 * Types commands into a started game: an unknown name is reported, look prints a description, and
 * clicking Next sets milestone progress.
 */
using Xunit;

public class InputTests
{
    [Fact]
    public void TypedLinesReachTheGameAndAMissingNameIsReported()
    {
        var game = new TestGame().Started();
        game.Do("click Nowhere");
        Assert.True(game.Saw("nothing active named 'Nowhere'"));
        game.Do("look");
        Assert.True(game.Saw("Description: Birds live here."));
        game.Do("click Next");
        game.WaitFor("Set progress to 1 for Milestone");
    }
}
