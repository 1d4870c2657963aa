/*
 * Plays routes through the lock select, comic strip, cog select, tutorial, gameplay and vault
 * screens, with saves seeded to a chosen star total, and checks labels, sprites, screens and saved
 * values in the printed log. Stars fills per-cog star saves in level order, so a test can state
 * only a total; ToLockSelect and ToCogSelect are the shared routes in. Theories compare each
 * threshold one below and at its value, and also with everything bought. One test calls
 * MaterialsTextureLoader directly with an atlas of materials and checks the page it fills and the
 * warning it prints.
 */
using Xunit;
using static Tests.GameRun;

namespace Tests;

/// <summary>
/// Progress through the menus (lock select, comic strip, cog select, tutorial, time attack, the
/// vault), the ball guy's animation, the atlas loader, and the save rules beneath them: unlocking by
/// stars, time trophies and totals.
/// </summary>
public class ProgressTests {
	/// <summary>
	/// The long wait after Start covers the first visit's intro on the lock select screen.
	/// </summary>
	static readonly string[] ToLockSelect = { "wait 12", "click TitleScreenStartButton", "wait 14" };
	/// <summary>
	/// Extends ToLockSelect through the first lock and its comic strip into cog select; Steps mixes
	/// step arrays and single steps into one sequence.
	/// </summary>
	static readonly string[] ToCogSelect = Steps(ToLockSelect, "click LockButton0", "wait 6", "click ComicStripNextButton", "wait 4");

	/// <summary>Saves 3 stars a cog, in order from level 1-1, until the total is reached.</summary>
	static GameRun Stars (int total, GameRun run = null) {
		// Eight cogs make a layer, so cog i is saved as Stars{i/8}_{i%8}. Each cog gets 3 stars
		// and the last gets the remainder. For a total of 14, cogs 0_0 to 0_3 get 3 and 0_4 gets
		// 2. A total of 0 saves nothing, and 384 fills all 128 cogs of 16 layers.
		run ??= new GameRun();
		for (int i = 0; total > 0; i++, total -= 3) {
			run.Saved("Stars" + i / 8 + "_" + i % 8, Math.Min(3, total));
		}
		return run;
	}

	[Fact]
	public void LockSelectCountsStarsAndOpensLocksByStars () {
		// The early click at 5 s falls inside the intro, while the locks are still held.
		string printed = Stars(14).Play(ToLockSelect[0], ToLockSelect[1], "wait 5", "click LockButton1", "wait 9", "prefs",
			"get LockSelectStarCountLabel UILabel.text", "get LockInfoLabel1 UILabel.text", "get LockInfoLabel2 UILabel.text",
			"click LockButton2", "get ButtonLockIcon2 TweenScale.enabled", "click LockButtonOpenSafe", "get ButtonLockIconOpenSafe TweenScale.enabled",
			AskScreen("LockSelect"), "click LockButton1", "wait 4", "get CogSelectLockNumLabel UILabel.text",
			"click CogSelectBackButton", "wait 4", "click LockSelectBackButton", "wait 1", AskScreen("TitleScreen"));
		// The first visit's intro pans the blueprint with the locks held, then is saved as shown.
		Assert.Contains("[player] LockButton1 is disabled", printed);
		Assert.Contains("LockSelectIntroShown=1", printed);
		// With 14 stars, lock index 1 is open and shows its own layer's 0 of 24. Lock index 2
		// needs 25 more, which is 39 in total.
		Assert.Contains("LockSelectStarCountLabel UILabel.text=*14/384", printed);
		Assert.Contains("LockInfoLabel1 UILabel.text=*0/24", printed);
		Assert.Contains("LockInfoLabel2 UILabel.text=25 more * to unlock", printed);
		// A locked lock and the locked vault shake their padlocks with the locked sound.
		Assert.Equal(2, printed.Split("[audio] play ButtonLocked").Length - 1);
		Assert.Contains("ButtonLockIcon2 TweenScale.enabled=true", printed);
		Assert.Contains("ButtonLockIconOpenSafe TweenScale.enabled=true", printed);
		// Clicks on the locked lock and the locked vault leave the player on lock select.
		Assert.Contains(Screen("LockSelect", true), printed);
		Assert.Contains("[audio] play Swell", printed);
		// Lock index 1 opens cog select for layer 2.
		Assert.Contains("CogSelectLockNumLabel UILabel.text=Layer 2", printed);
		Assert.Contains(Screen("TitleScreen", true), printed);
	}

	[Fact]
	public void ComicStripPlaysItsPanelsOnceAndNextZoomsIntoCogSelect () {
		string printed = new GameRun().Play(Steps(ToLockSelect, "click LockButton0", "wait 7", "get ComicStrip2Move UISprite.alpha",
			"click ComicStripNextButton", "wait 4", AskScreen("CogSelect"), "click CogSelectBackButton", "wait 4",
			"click LockButton0", "wait 4", AskScreen("ComicStrip"), AskScreen("CogSelect")));
		// The three comic voice lines play back to back on the first visit.
		Assert.Contains("[audio] play ThiefHmm on Main Camera\n[audio] play NanoHello on Main Camera\n[audio] play NanoIntoVault on Main Camera", printed);
		Assert.Contains("ComicStrip2Move UISprite.alpha=1", printed);
		Assert.Contains("[audio] play Swell", printed);
		// The second visit goes straight to cog select.
		Assert.Contains(Screen("ComicStrip", false) + "\n" + Screen("CogSelect", true), printed);
		// ThiefHmm plays once, so the panels play only on the first visit.
		Assert.Single(printed.Split('\n'), line => line == "[audio] play ThiefHmm on Main Camera");
	}

	[Fact]
	public void CogSelectShowsStarsAndStartsOpenCogs () {
		string printed = Stars(4).Play(Steps(ToCogSelect, "get CogSelectStarCountLabel UILabel.text",
			"get LevelCog_0:1/NoRotation/CogStarIcon0 UISprite.spriteName", "get LevelCog_0:1/NoRotation/CogStarIcon1 UISprite.spriteName",
			"get LevelCog_0:3/NoRotation/CogLockInfoLabel UILabel.text", "click LevelCog_0:3", AskScreen("CogSelect"),
			"click LevelCog_0:1", "wait 4", AskScreen("CogGameplay"), "get CogGameplayLevelNumLabel UILabel.text",
			"click CogGameplayBackButton", "wait 4", "click LevelCog_0:0", "wait 1", AskScreen("Tutorial")));
		// With 4 stars, cog 0_0 has 3 and cog 0_1 has 1, so cog 0_1 shows one full and one empty
		// star.
		Assert.Contains("CogSelectStarCountLabel UILabel.text=*4/24", printed);
		// The newline keeps mediumStar from also matching mediumStarEmpty.
		Assert.Contains("CogStarIcon0 UISprite.spriteName=mediumStar\n", printed);
		Assert.Contains("CogStarIcon1 UISprite.spriteName=mediumStarEmpty", printed);
		// Level 1-4 needs 7 stars in total, 3 more than the 4 saved.
		Assert.Contains("LevelCog_0:3/NoRotation/CogLockInfoLabel UILabel.text=3 more * to unlock", printed);
		// A locked cog plays the locked sound and stays on cog select.
		Assert.Contains("[audio] play ButtonLocked on Main Camera\n" + Screen("CogSelect", true), printed);
		Assert.Contains(Screen("CogGameplay", true), printed);
		Assert.Contains("CogGameplayLevelNumLabel UILabel.text=Level 1-2", printed);
		// The first level goes through the tutorial screen.
		Assert.Contains(Screen("Tutorial", true), printed);
	}

	[Fact]
	public void TutorialScreenAnimatesThenNextStartsPlay () {
		string printed = new GameRun().Play(Steps(ToCogSelect, "click LevelCog_0:0", "wait 1.5", "get TutorialFingerLeft UISprite.spriteName",
			"get TutorialNextButton Transform.localPosition", "wait 3.5", "get TutorialFingerRight UISprite.spriteName", "wait 2",
			"get TutorialNextButton Transform.localPosition", "click TutorialNextButton", "wait 1", AskScreen("CogGameplay")));
		Assert.Contains("TutorialFingerLeft UISprite.spriteName=TutorialFingersDown", printed);
		Assert.Contains("TutorialFingerRight UISprite.spriteName=TutorialFingersDown", printed);
		// Ok stays hidden until the demonstration has run once.
		Assert.Contains("TutorialNextButton Transform.localPosition=(0, -300, 0)", printed);
		Assert.Contains("TutorialNextButton Transform.localPosition=(0, 0, 0)", printed);
		Assert.Contains(Screen("CogGameplay", true), printed);
	}

	[Fact]
	public void TimeAttackWithoutTheModeOpensThePurchaseFlow () {
		string printed = Stars(24).Saved("TutorialShown", 1).Play(Steps(ToCogSelect, "click LevelCog_0:0", "wait 4",
			"get CogGameplayTimeAttackButtonLabel UILabel.text", "click CogGameplayTimeAttackButton", "wait 3",
			AskScreen("LoadingScreen"), "get LoadingScreenInfoLabel UILabel.text", "prefs"));
		// Without TimeAttackMode saved, the button shows the cart and opens the purchase loading
		// screen without writing the mode.
		Assert.Contains("CogGameplayTimeAttackButtonLabel UILabel.text=%cart Time Attack", printed);
		Assert.Contains(Screen("LoadingScreen", true), printed);
		Assert.Contains("LoadingScreenInfoLabel UILabel.text=Purchasing Time Attack Mode", printed);
		Assert.DoesNotContain("TimeAttackMode=", printed);
	}

	[Theory]
	[InlineData(20f, "1.25")]
	[InlineData(1f, "1")]
	public void TimeAttackTimesTheRunAgainstTheTargetAndKeepsTheBestTime (float savedBest, string best) {
		string printed = Stars(24).Saved("TutorialShown", 1).Saved("TimeAttackMode", 1).Saved("BestTime0_0", savedBest)
			.Play(Steps(ToCogSelect, "click LevelCog_0:0", "wait 4", "get CogGameplayTimeAttackButtonLabel UILabel.text",
			"click CogGameplayTimeAttackButton", "wait 3", "get CogGameplayTargetTimeLabel UILabel.text", FinishLevel1_1, "wait 2",
			"get CogGameplayTimerLabel UILabel.text", "prefs"));
		Assert.Contains("CogGameplayTimeAttackButtonLabel UILabel.text=Time Attack >", printed);
		// Level 1-1's target is 8 s; the timer then shows the scripted run's 1.25 s.
		Assert.Contains("CogGameplayTargetTimeLabel UILabel.text=%time00:08.00", printed);
		Assert.Contains("CogGameplayTimerLabel UILabel.text=%icontime00:01.25", printed);
		// The newline makes the match exact, so "1" cannot match the start of "1.25".
		Assert.Contains("BestTime0_0=" + best + "\n", printed);
	}

	[Fact]
	public void TheVaultShowsTotalsAndTogglesMultiball () {
		// AllLocksUnlocked opens the vault without stars, and level 1-1 has 3 stars and a 5 s best
		// time.
		string printed = new GameRun().Saved("AllLocksUnlocked", 1).Saved("Stars0_0", 3).Saved("BestTime0_0", 5f).Play(Steps(ToLockSelect,
			"click LockButtonOpenSafe", "wait 3", "get InsideSafeStarCountLabel UILabel.text", "get InsideSafeTimeTrophyLabel UILabel.text",
			"get InsideSafeTotalCompletionPercentageLabel UILabel.text", "click InsideSafeMultiballButton", "get InsideSafeMultiballButtonLabel UILabel.text",
			"click InsideSafeBackButton", "wait 3", AskScreen("LockSelect"), "prefs"));
		Assert.Contains("InsideSafeStarCountLabel UILabel.text=*3/384", printed);
		// The 5 s best is within level 1-1's 8 s target, giving 1 of 128 trophies.
		Assert.Contains("InsideSafeTimeTrophyLabel UILabel.text=%time1/128", printed);
		Assert.Contains("InsideSafeTotalCompletionPercentageLabel UILabel.text=0.78%", printed);
		Assert.Contains("InsideSafeMultiballButtonLabel UILabel.text=%TICK Multiball", printed);
		// Turning Multiball on is saved as 1.
		Assert.Contains("Multiball=1", printed);
		Assert.Contains(Screen("LockSelect", true), printed);
	}

	[Theory]
	[InlineData(383, false, false)]
	[InlineData(384, false, true)]
	[InlineData(0, true, true)]
	public void TheVaultOpensOnlyAtTheStarThresholdOrWhenBought (int stars, bool bought, bool opens) {
		var run = Stars(stars);
		if (bought) {
			run.Saved("AllLocksUnlocked", 1);
		}
		string printed = run.Play(Steps(ToLockSelect, "get LockInfoLabelSafe UILabel.enabled", "click LockButtonOpenSafe", "wait 3", AskScreen("InsideSafe")));
		Assert.Contains(Screen("InsideSafe", opens), printed);
		// The vault's info label is shown only while it stays locked.
		Assert.Contains("LockInfoLabelSafe UILabel.enabled=" + (opens ? "false" : "true"), printed);
	}

	[Fact]
	public void SpineAnimationMovesTheBallGuyWhenALevelStarts () {
		string printed = new GameRun().Saved("TutorialShown", 1).Play(Steps(ToCogSelect, "click LevelCog_0:0", "wait 4",
			"get BallGuy SkeletonAnimation.animationName", "click CogGameplayStartButton", "wait 0.5", "get BallGuy SkeletonAnimation.animationName"));
		// The newline makes Idle an exact match; 0.5 s after Start the ball guy is playing Fold in
		// arms.
		Assert.Contains("BallGuy SkeletonAnimation.animationName=Idle\n", printed);
		Assert.Contains("BallGuy SkeletonAnimation.animationName=Fold in arms", printed);
	}

	[Fact]
	public void MaterialsTextureLoaderGivesAPageTheMaterialWithItsTexture () {
		// The shown materials carry a texture name and size after their own name: "body" at 512 by
		// 256.
		var body = new UnityEngine.Material("Body:body:512:256");
		var atlas = new AtlasAsset { name = "BallGuyAtlas", materials = new[] { new UnityEngine.Material("Face:face:64:64"), body, new UnityEngine.Material("Copy:body:8:8") } };
		var page = new Spine.AtlasPage();
		// The texture name comes from the page path without folder or extension. The first
		// material with that name wins, so the 8 by 8 copy is never chosen.
		new MaterialsTextureLoader(atlas).Load(page, "atlases/body.png");
		Assert.Same(body, page.rendererObject);
		Assert.Equal((512, 256), (page.width, page.height));

		// A path whose texture name matches no material leaves the page empty and prints a
		// warning.
		var unmatched = new Spine.AtlasPage();
		var output = new StringWriter();
		TextWriter console = Console.Out;
		// Console output is captured and restored in finally, so the warning can be read and later
		// tests print normally even if Load throws.
		Console.SetOut(output);
		try {
			new MaterialsTextureLoader(atlas).Load(unmatched, "atlases/hair.png");
		} finally {
			Console.SetOut(console);
		}
		Assert.Null(unmatched.rendererObject);
		Assert.Equal((0, 0), (unmatched.width, unmatched.height));
		Assert.Contains("[warning] Material with texture name \"hair\" not found for atlas asset: BallGuyAtlas", output.ToString());
	}

	/// <summary>
	/// Lock 2 and level 1-7 both need 14 stars in total; a purchase of every lock opens them without stars.
	/// </summary>
	[Theory]
	[InlineData(13, false, false)]
	[InlineData(14, false, true)]
	[InlineData(0, true, true)]
	public void LocksAndCogsOpenByTotalStarsOrWhenBought (int stars, bool bought, bool opens) {
		var run = Stars(stars);
		if (bought) {
			run.Saved("AllLocksUnlocked", 1);
		}
		string printed = run.Play(Steps(ToLockSelect, "get LockInfoLabel1 UILabel.text", "get ButtonLockIcon1 UISprite.enabled",
			"click LockButton0", "wait 6", "click ComicStripNextButton", "wait 4", "get LevelCog_0:6/NoRotation/LockIcon UISprite.enabled",
			"get LevelCog_0:6/NoRotation/CogLockInfoLabel UILabel.text", "click LevelCog_0:6", "wait 1", AskScreen("CogGameplay")));
		// An open lock shows its layer's stars (0 of 24); a closed one shows how many more it
		// needs.
		Assert.Contains("LockInfoLabel1 UILabel.text=" + (opens ? "*0/24" : "1 more * to unlock"), printed);
		Assert.Contains("ButtonLockIcon1 UISprite.enabled=" + (opens ? "false" : "true"), printed);
		Assert.Contains("LevelCog_0:6/NoRotation/LockIcon UISprite.enabled=" + (opens ? "false" : "true"), printed);
		if (!opens) {
			Assert.Contains("CogLockInfoLabel UILabel.text=1 more * to unlock", printed);
		}
		Assert.Contains(Screen("CogGameplay", opens), printed);
	}

	/// <summary>
	/// A time trophy is a best time within the level's target (1-1 and 1-3: 8 s, 1-2: 13 s); trophies
	/// are counted once the whole layer has 3 stars.
	/// </summary>
	[Theory]
	[InlineData(24)]
	[InlineData(23)]
	public void TimeTrophiesCountBestTimesWithinTargetOnceTheLayerIsAllThreeStars (int stars) {
		// 24 stars fills all eight cogs of layer 1; 23 leaves cog 0_7 with 2, so trophies are not
		// counted.
		bool isCounted = stars == 24;
		// Targets are 8 s, 13 s and 8 s, so 8 counts (a time equal to the target is within it),
		// 13.5 misses and 7.9 counts. That gives 2 trophies out of 8 on the layer and 128 in all.
		string printed = Stars(stars).Saved("BestTime0_0", 8f).Saved("BestTime0_1", 13.5f).Saved("BestTime0_2", 7.9f).Play(Steps(ToLockSelect,
			"get LockSelectStarCountLabel UILabel.text", "get LockSelectTimeTrophyLabel UILabel.enabled", "get LockSelectTimeTrophyLabel UILabel.text",
			"get LockInfoLabel0 UILabel.text", "click LockButton0", "wait 6", "click ComicStripNextButton", "wait 4",
			"get CogSelectTimeTrophyLabel UILabel.enabled", "get CogSelectTimeTrophyLabel UILabel.text",
			"get LevelCog_0:0/NoRotation/CogTimeTrophyIcon UISprite.enabled", "get LevelCog_0:0/NoRotation/CogTimeTrophyIcon UISprite.spriteName",
			"get LevelCog_0:1/NoRotation/CogTimeTrophyIcon UISprite.spriteName"));
		Assert.Contains("LockSelectStarCountLabel UILabel.text=*" + stars + "/384", printed);
		Assert.Contains("LockSelectTimeTrophyLabel UILabel.enabled=" + (isCounted ? "true" : "false"), printed);
		Assert.Contains("CogSelectTimeTrophyLabel UILabel.enabled=" + (isCounted ? "true" : "false"), printed);
		Assert.Contains("LevelCog_0:0/NoRotation/CogTimeTrophyIcon UISprite.enabled=" + (isCounted ? "true" : "false"), printed);
		if (isCounted) {
			Assert.Contains("LockSelectTimeTrophyLabel UILabel.text=%time2/128", printed);
			Assert.Contains("LockInfoLabel0 UILabel.text=*24/24\\n%time2/8", printed);
			Assert.Contains("CogSelectTimeTrophyLabel UILabel.text=%time2/8", printed);
			Assert.Contains("LevelCog_0:0/NoRotation/CogTimeTrophyIcon UISprite.spriteName=bigTimeTrophy\n", printed);
			// Level 1-2's 13.5 s missed its 13 s target, so it shows the hollow trophy.
			Assert.Contains("LevelCog_0:1/NoRotation/CogTimeTrophyIcon UISprite.spriteName=bigTimeTrophyHollow", printed);
		} else {
			// The newline shows that no trophy count follows the star count when trophies are not
			// counted.
			Assert.Contains("LockInfoLabel0 UILabel.text=*23/24\n", printed);
		}
	}

	/// <summary>
	/// Finishing level 1-1 with its three stars (with 11 from earlier levels) raises the counts and
	/// opens lock 2 and level 1-7, which need 14.
	/// </summary>
	[Fact]
	public void FinishingLevel1_1WithStarsRaisesTheCountsAndOpensWhatTheyAllow () {
		// 3 + 3 + 3 + 2 gives 11 stars on levels 1-2 to 1-5; 1-1 is left unplayed.
		var run = new GameRun().Saved("TutorialShown", 1).Saved("Stars0_1", 3).Saved("Stars0_2", 3).Saved("Stars0_3", 3).Saved("Stars0_4", 2);
		// The same counts are read before and after level 1-1 is finished.
		string[] counts = { "get LevelCog_0:6/NoRotation/LockIcon UISprite.enabled", "get CogSelectStarCountLabel UILabel.text", "click CogSelectBackButton", "wait 4",
			"get LockSelectStarCountLabel UILabel.text", "get LockInfoLabel1 UILabel.text" };
		string printed = run.Play(Steps(ToCogSelect, counts, "click LockButton0", "wait 4", "click LevelCog_0:0", "wait 4",
			"click CogGameplayStartButton", "wait 3", FinishLevel1_1, "wait 2", "click MenuButton", "wait 4",
			"get LevelCog_0:0/NoRotation/CogStarIcon2 UISprite.spriteName", counts));
		// With 11 stars, level 1-7 is locked and lock 2 needs 3 more.
		Assert.Contains("LevelCog_0:6/NoRotation/LockIcon UISprite.enabled=true", printed);
		Assert.Contains("CogSelectStarCountLabel UILabel.text=*11/24", printed);
		Assert.Contains("LockSelectStarCountLabel UILabel.text=*11/384", printed);
		Assert.Contains("LockInfoLabel1 UILabel.text=3 more * to unlock", printed);
		// The third star icon of level 1-1 is full after the finish.
		Assert.Contains("LevelCog_0:0/NoRotation/CogStarIcon2 UISprite.spriteName=mediumStar\n", printed);
		// The 3 new stars raise the total to 14, which opens level 1-7 and lock 2.
		Assert.Contains("LevelCog_0:6/NoRotation/LockIcon UISprite.enabled=false", printed);
		Assert.Contains("CogSelectStarCountLabel UILabel.text=*14/24", printed);
		Assert.Contains("LockSelectStarCountLabel UILabel.text=*14/384", printed);
		Assert.Contains("LockInfoLabel1 UILabel.text=*0/24", printed);
	}
}
