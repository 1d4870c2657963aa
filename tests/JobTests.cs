using Xunit;

namespace Tests;

/// <summary>
/// One short test a job of the game, each through the player from a fresh start.
/// </summary>
public class JobTests {
	[Fact]
	public void StartOpensTheTitleScreenWithItsIntroAndMusic () {
		string printed = new GameRun().Play("wait 12", "show TitleScreenPanel", "show TitleScreenStartButtonLabel");
		Assert.Contains("TitleScreenPanel active=true", printed);
		Assert.Contains("text=Start >", printed);
		Assert.Contains("[audio] play MainMenu on MusicController", printed);
	}
}
