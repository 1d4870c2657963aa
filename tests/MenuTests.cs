/*
 * Drives the game through GameRun scripts of clicks, key presses, waits and inspection steps, then
 * asserts on the text that Play returns: screens, label texts, saved preferences, audio events and
 * native platform calls. Each test builds a run, sometimes seeded with saved values through Saved,
 * plays its steps and checks fragments of the log. InOrder checks that fragments appear in
 * sequence and Count counts how often one appears. Returning and WithTimeAttackOffered seed saves,
 * so tests can skip first-visit screens or reach the Time Attack purchase. ToFirstLevel is the
 * shared route from the title screen to level 1-1.
 */
using Xunit;
using static Tests.GameRun;

namespace Tests;

/// <summary>
/// The menus, purchases, saves, music and sound effects and localisation, through the player.
/// </summary>
public class MenuTests {
	/// <summary>
	/// Prefix of a logged native platform call; tests append the method name and its arguments
	/// exactly as printed.
	/// </summary>
	const string Native = "[native] org.calnelia.platformcommunicator.PlatformCommunicator.";
	/// <summary>
	/// Route from the title screen through the first lock and the comic strip into level 1-1; each
	/// wait gives the screen transition time to finish before the next click.
	/// </summary>
	static readonly string[] ToFirstLevel = { "click TitleScreenStartButton", "wait 0.5", "click LockButton0", "wait 0.5",
		"click ComicStripNextButton", "wait 3.5", "click LevelCog_0:0", "wait 2" };

	/// <summary>
	/// Each part is printed, in this order.
	/// </summary>
	static void InOrder (string printed, params string[] parts) {
		// at moves past the end of each match, so every part must start after the previous one
		// ends. For example, parts "ab" then "b" in the text "ab" fail, because the search for "b"
		// starts at index 2.
		int at = 0;
		foreach (string part in parts) {
			// Ordinal comparison keeps the current culture from changing how fragments match.
			int i = printed.IndexOf(part, at, StringComparison.Ordinal);
			// The failure message carries the whole log, so the missing fragment can be found in
			// context.
			Assert.True(i >= 0, "not printed (in order): " + part + "\n" + printed);
			at = i + part.Length;
		}
	}

	/// <summary>
	/// Splitting on the part gives one more piece than there are matches: "x-x" split on "x" gives
	/// three pieces, so the count is 2. Overlapping matches are not counted.
	/// </summary>
	static int Count (string printed, string part) { return printed.Split(part).Length - 1; }

	/// <summary>
	/// A returning player: the lock select intro, comic and tutorial were seen in an earlier session.
	/// </summary>
	static GameRun Returning () {
		// These three flags mark the first-visit screens as seen, so routes such as ToFirstLevel
		// reach gameplay without stopping for them.
		return new GameRun().Saved("LockSelectIntroShown", 1).Saved("ComicShown", 1).Saved("TutorialShown", 1);
	}

	[Fact]
	public void TitleScreenOpensItsScreensAndLinks () {
		string printed = new GameRun().Play("wait 12", "show TitleScreenShopButton", "click TitleScreenFacebookButton",
			"click TitleScreenQuitButton", "show AreYouSureLabel", "click AreYouSureScreenNoButton", AskScreen("TitleScreen"),
			"click TitleScreenOptionsButton", AskScreen("OptionsScreen"), "click OptionsScreenBackButton",
			"click TitleScreenStartButton", AskScreen("LockSelect"));
		// The shop button is active but sits at x=2000 with its UIButton disabled.
		Assert.Contains("TitleScreenShopButton active=true pos=(2000, 0, 0)\n  UIButton enabled=false", printed);
		// The link is opened through the native layer, and Quit asks for confirmation before No
		// returns to the title; Options and Start then open their screens in turn.
		InOrder(printed, Native + "openURLInBrowser(http://tiny.cc/safecrackerfacebook)", "text=Are you sure you want to quit?",
			Screen("TitleScreen"), Screen("OptionsScreen"), Screen("LockSelect"));
	}

	[Fact]
	public void OptionsToggleSettingsAndOpenItsScreens () {
		string printed = new GameRun().Play("wait 12", "click TitleScreenOptionsButton", "show OptionsScreenMusicButtonLabel",
			"click OptionsScreenMusicButton", "click OptionsScreenSFXButton", "show OptionsScreenMusicButtonLabel",
			"show OptionsScreenSFXButtonLabel", "prefs", "click OptionsScreenAchievementsButton", "click OptionsScreenLeaderboardsButton",
			"click OptionsScreenResetSaveGameButton", AskScreen("AreYouSure"), "click AreYouSureScreenNoButton",
			"click OptionsScreenCreditsButton", AskScreen("Credits"), "click CreditsScreenBackButton",
			"click OptionsScreenBackButton", AskScreen("TitleScreen"), "click TitleScreenOptionsButton", "key Escape", "wait 0.1",
			AskScreen("TitleScreen"));
		// Toggling Music changes its tick label to a cross, and both mutes are saved as 1.
		InOrder(printed, "text=%TICK Music", "text=%CROSS Music", "text=%CROSS Sound Effects", "MusicMuted=1", "SFXMuted=1",
			Screen("AreYouSure"), Screen("Credits"), Screen("TitleScreen"), Screen("TitleScreen"));
		// The Achievements and Leaderboards buttons show the same error popup, so it is expected
		// exactly twice.
		Assert.Equal(2, Count(printed, Native + "showOkPopup(Error, Play Games is not available, or you are not logged in., Ok)"));
	}

	[Fact]
	public void CreditsOpenALinkAndGoBack () {
		string printed = new GameRun().Play("wait 12", "click TitleScreenOptionsButton", "click OptionsScreenCreditsButton",
			"show CreditsThanksForPlaying", "click CreditsScreenArtDuoButton", "click CreditsScreenBackButton", AskScreen("OptionsScreen"),
			"click OptionsScreenCreditsButton", "key Escape", "wait 0.1", AskScreen("OptionsScreen"));
		// Both the Back button and Escape return from Credits to the options screen.
		InOrder(printed, "text=Thanks for playing!", Native + "openURLInBrowser(http://elvonoanimation.co.uk)",
			Screen("OptionsScreen"), Screen("OptionsScreen"));
	}

	[Fact]
	public void AreYouSureAnswersYesAndNoAndEscapeAnswersNo () {
		string printed = new GameRun().Play("wait 12", "click TitleScreenQuitButton", "show AreYouSureScreenYesLabel",
			"show AreYouSureScreenNoLabel", "key Escape", "wait 0.1", AskScreen("TitleScreen"),
			"click TitleScreenOptionsButton", "click OptionsScreenResetSaveGameButton", "show AreYouSureLabel", "key Escape", "wait 0.1",
			AskScreen("OptionsScreen"), "click OptionsScreenResetSaveGameButton", "click AreYouSureScreenYesButton", AskScreen("TitleScreen"));
		// Escape answers No: from Quit it returns to the title, and from the reset question it
		// returns to options. Yes on the reset question lands on the title screen.
		InOrder(printed, "text=%TICK Yes", "text=%CROSS No", Screen("TitleScreen"), "Are you sure you want to reset your save game?",
			Screen("OptionsScreen"), Screen("TitleScreen"));
	}

	/// <summary>
	/// The premium edition's one purchase within reach: Time Attack on a layer whose cogs all have 3 stars.
	/// </summary>
	static GameRun WithTimeAttackOffered () {
		GameRun run = Returning();
		// Sets Stars0_0 to Stars0_7 to 3, filling all eight cogs of the first layer.
		for (int cog = 0; cog < 8; cog++) run.Saved("Stars0_" + cog, 3);
		return run;
	}

	[Fact]
	public void PurchaseShowsTheLoadingScreenUntilCancelled () {
		string printed = WithTimeAttackOffered().Play(Steps("wait 12", ToFirstLevel, "click CogGameplayTimeAttackButton",
			"show LoadingScreenInfoLabel", "show LoadingScreenCancelButtonLabel", "click LoadingScreenCancelButton", AskScreen("CogGameplay"),
			"click CogGameplayTimeAttackButton", "key Escape", "wait 0.1", AskScreen("CogGameplay")));
		// The doubled backslash matches a literal backslash-n in the printed label, not a line
		// break. Cancel and Escape both return to gameplay.
		InOrder(printed, "text=Purchasing Time Attack Mode\\nPlease wait...", "text=%CROSS Cancel", Screen("CogGameplay"), Screen("CogGameplay"));
	}

	[Fact]
	public void SavesSurviveARestartAndResetClearsProgress () {
		// The same run is played twice below, so its saves carry over from the first session into
		// the second.
		GameRun run = new GameRun().Saved("Stars0_0", 3);
		// The first session mutes the music before starting, so the mute is saved before the
		// restart.
		string first = run.Play("wait 12", "click TitleScreenOptionsButton", "click OptionsScreenMusicButton",
			"click OptionsScreenBackButton", "click TitleScreenStartButton", "wait 10");
		string second = run.Play("wait 12", "click TitleScreenStartButton", "wait 3.2", "show LockSelectStarCountLabel",
			"click LockSelectBackButton", "click TitleScreenOptionsButton", "show OptionsScreenMusicButtonLabel", "prefs",
			"click OptionsScreenResetSaveGameButton", "click AreYouSureScreenYesButton", "prefs");
		// Keeps only the text from the last FirstRunDateTime= on, which is the prefs dump printed
		// after the reset.
		string reset = second.Substring(second.LastIndexOf("FirstRunDateTime="));
		// The session counter in the analytics start call is 1 in the first session and 2 after
		// the restart.
		Assert.Contains(", 1)", first.Split('\n').First(l => l.Contains("logSessionStart")));
		Assert.Contains(", 2)", second.Split('\n').First(l => l.Contains("logSessionStart")));
		// The mute saved in the first session keeps the menu music from ever playing in the
		// second.
		Assert.DoesNotContain("play MainMenu", second);
		// The saved 3 stars show as 3 of 384 after the restart.
		InOrder(second, "text=*3/384", "text=%CROSS Music", "LockSelectIntroShown=1", "MusicMuted=1", "Stars0_0=3");
		// Reset keeps the music setting but removes the stars and the seen-intro flag.
		Assert.Contains("MusicMuted=1", reset);
		Assert.DoesNotContain("Stars0_0", reset);
		Assert.DoesNotContain("LockSelectIntroShown", reset);
	}

	[Fact]
	public void MusicChangesTrackWithAFadeAndMuteStopsAndResumesIt () {
		string printed = Returning().Play(Steps("wait 12", "click TitleScreenOptionsButton", "click OptionsScreenMusicButton",
			"get MusicController AudioSource.isPlaying", "click OptionsScreenMusicButton", "get MusicController AudioSource.isPlaying",
			"click OptionsScreenBackButton", ToFirstLevel, "click CogGameplayStartButton", "wait 0.1", "get MusicController AudioSource.volume",
			"wait 0.5", "get MusicController AudioSource.volume"));
		// Muting stops the menu track and unmuting plays it again. 0.1 s after Start the old track
		// has faded to 0.0, then it is stopped and InGame starts, and 0.5 s later InGame has risen
		// to 0.2.
		InOrder(printed, "[audio] play MainMenu on MusicController", "[audio] play ButtonPressed on Main Camera", "isPlaying=false",
			"[audio] play MainMenu on MusicController", "isPlaying=true", "AudioSource.volume=0.0", "[audio] stop MainMenu on MusicController",
			"[audio] play InGame on MusicController", "AudioSource.volume=0.2");
	}

	[Theory]
	[InlineData("en_GB.UTF-8", "BuzzsawAOE", "Futura", "true", "safeCrackerTitle ")]
	[InlineData("zh_CN.UTF-8", "LantingheiSC", "LantingheiSC", "false", "safeCrackerTitleZh ")]
	public void LabelsAreLocalisedInTheLanguagesFonts (string language, string heavyFont, string lightFont, string youtubeShown, string logo) {
		var run = new GameRun();
		// LANG and LC_ALL are both set to the row's locale for the launched game.
		run.environment["LANG"] = run.environment["LC_ALL"] = language;
		string printed = run.Play("wait 12", "show TitleScreenStartButtonLabel", "show OptionsScreenHeaderLabel",
			"show LoadingScreenCancelButtonLabel", "get TitleScreenStartButtonLabel UILabel.font.name", "get CreditsJobTitle1 UILabel.font.name",
			"show TitleScreenYoutubeButton", "show TitleScreenLogo");
		// The trailing space in each logo value stops safeCrackerTitle from also matching the
		// start of safeCrackerTitleZh.
		InOrder(printed, "text=Start >", "text=Options", "text=%CROSS Cancel", "font.name=" + heavyFont, "font.name=" + lightFont,
			"TitleScreenYoutubeButton active=" + youtubeShown, "spriteName=" + logo);
	}

	[Fact]
	public void MutedMusicStaysOffThroughScreenChangesAndALoopNeverRestarts () {
		string printed = new GameRun().Play("wait 12", "click TitleScreenOptionsButton", "click OptionsScreenBackButton", "wait 4.5",
			"click TitleScreenOptionsButton", "click OptionsScreenMusicButton", "click OptionsScreenBackButton", "wait 4.5",
			"click TitleScreenStartButton", "wait 1", "get MusicController AudioSource.isPlaying", "click LockSelectBackButton",
			"click TitleScreenOptionsButton", "click OptionsScreenMusicButton");
		// The menu track plays at start, stays off after muting across a move to lock select, and
		// plays again on unmute.
		InOrder(printed, "[audio] play MainMenu on MusicController", "isPlaying=false", "[audio] play MainMenu on MusicController");
		// Exactly two plays mean that returning to the title and waiting 4.5 s never restarts the
		// running loop.
		Assert.Equal(2, Count(printed, "[audio] play MainMenu"));
	}

	[Fact]
	public void MutedSoundEffectsStopAndStaySilentButSpareTheMusic () {
		string printed = new GameRun().Play("wait 12", "click TitleScreenOptionsButton", "click OptionsScreenSFXButton", "prefs",
			"click OptionsScreenBackButton", "wait 1", "click TitleScreenOptionsButton", "click OptionsScreenSFXButton");
		// Everything logged from the saved SFX mute onward.
		string muted = printed.Substring(printed.IndexOf("SFXMuted=1"));
		// Muting stops the click sound that the SFX button itself just started.
		InOrder(printed, "[audio] play ButtonPressed on Main Camera", "[audio] stop ButtonPressed on Main Camera", "SFXMuted=1");
		Assert.DoesNotContain("stop MainMenu", printed);
		// After the mute, the Back and Options clicks play nothing. The one play is the click on
		// the SFX button that unmutes sound.
		Assert.Equal(1, Count(muted, "[audio] play"));
		Assert.Contains("[audio] play ButtonPressed on Main Camera", muted);
	}

	[Fact]
	public void AnEffectOnlyStopsOrCountsAsPlayingWhileItsClipHoldsTheSource () {
		string printed = Returning().Play(Steps("wait 12", ToFirstLevel, "click CogGameplayStartButton", "wait 10.5", "click PauseButton",
			"click PauseMenuResumeButton", "wait 0.3"));
		// Two button presses fall between the two StarRunningOut plays, yet no stop of
		// ButtonPressed is logged.
		InOrder(printed, "[audio] play StarRunningOut on Main Camera", "[audio] play ButtonPressed on Main Camera",
			"[audio] play ButtonPressed on Main Camera", "[audio] play StarRunningOut on Main Camera");
		Assert.DoesNotContain("[audio] stop ButtonPressed", printed);
	}

	[Fact]
	public void AnUnpaidTimeAttackGrantsNothingAndTheLevelStillStarts () {
		string printed = WithTimeAttackOffered().Play(Steps("wait 12", ToFirstLevel, "click CogGameplayTimeAttackButton", "wait 3", AskScreen("LoadingScreen"),
			"click LoadingScreenCancelButton", "show CogGameplayTimeAttackButtonLabel", "click CogGameplayStartButton", "wait 4",
			"get LevelCog_0:0 CogInnerScript.levelState", "prefs"));
		// After the cancel the button still shows the cart icon, and Start still runs the level.
		InOrder(printed, Screen("LoadingScreen"), "text=%cart Time Attack", "[audio] play InGame on MusicController", "levelState=Active");
		// No store event, popup or TimeAttackMode save means the cancelled purchase granted
		// nothing.
		Assert.DoesNotContain("[store]", printed);
		Assert.DoesNotContain("showOkPopup", printed);
		Assert.DoesNotContain("TimeAttackMode", printed);
	}

	[Fact]
	public void QuitYesEndsTheGameAndItsAnalytics () {
		string printed = new GameRun().Play("wait 12", "click TitleScreenQuitButton", "click AreYouSureScreenYesButton", "show TitleScreenPanel");
		// The quit is logged before analytics end, and analytics end only once.
		InOrder(printed, "[quit]", Native + "endAnalytics()");
		Assert.Equal(1, Count(printed, "endAnalytics"));
		// After quitting, the show step prints no line for the title panel.
		Assert.DoesNotContain("TitleScreenPanel active", printed);
	}

	/// <summary>
	/// After No, the title's Quit button takes a click again.
	/// </summary>
	[Fact]
	public void QuitAsksAgainAfterNo () {
		string printed = new GameRun().Play("wait 12", "click TitleScreenQuitButton", "click AreYouSureScreenNoButton",
			"click TitleScreenQuitButton", AskScreen("AreYouSure"));
		Assert.Contains(Screen("AreYouSure"), printed);
	}
}
