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
		// A returning player who skips the intro's stalk sees the girl lit white for good.
		printed = new GameRun().Saved("NumOfSessionsPlayed", 1).Play("wait 1", "touch 100 100", "wait 0.1", "untouch", "wait 6",
			"get TitleScreenSafeGirl MeshRenderer.material.color");
		Assert.Contains("TitleScreenSafeGirl MeshRenderer.material.color=RGBA(1, 1, 1, 1)", printed);
	}
}
