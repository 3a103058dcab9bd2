using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartShowsTheTutorial()
    {
        var game = AppFixture.NewGame();
        Assert.StartsWith("page: TutorialPage", game.Show());
    }
}
