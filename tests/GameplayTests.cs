/*
 * Plays levels 1-1 and 1-2 end to end by sending command lists to the built player and checking
 * what it prints. Run gives each test a fresh GameRun whose prefs file already holds the seen
 * intro and comic, plus any extra pairs. At prepends the clicks from the title screen to the
 * chosen cog, and can also press Start. Helpers build trigger and get commands, then parse the
 * printed text: InOrder checks whole lines in sequence, Vecs and Num pull out vectors and numbers,
 * and Turns turns Switch1A positions into degrees. Each GameRun writes its own prefs file, so no
 * test shares saved state with another.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.GameRun;

namespace Tests;

/// <summary>
/// Playing levels 1-1 and 1-2 through the player. There is no physics engine: the
/// ball's contacts are given by `trigger` (the message goes to the switch, door or element, with the
/// ball, or its BallLaserCollider child, as the other collider) and `collide`.
/// </summary>
public class GameplayTests {
	// The intro and the comic were seen in an earlier session (lock 1 still shows the comic once a session).
	static GameRun Run (params object[] saved) {
		// GameRun.Saved picks the stored kind from the value's runtime type, so these 1s are
		// stored as ints.
		var run = new GameRun().Saved("ComicShown", 1).Saved("LockSelectIntroShown", 1);
		// The extra arguments are read as key, value pairs: Run("TutorialShown", 1,
		// "ControlMethod", 2) saves two entries, and an odd count throws on the missing value.
		for (int i = 0; i < saved.Length; i += 2) run.Saved((string)saved[i], saved[i + 1]);
		return run;
	}

	// Title screen, lock 1, cog select, then level 1-(cog + 1); with start, Start is clicked and the ball has landed.
	static string[] At (int cog, bool start, params object[] then) {
		// Cog 0 selects LevelCog_0:0, which holds level 1-1, and cog 1 selects LevelCog_0:1, which
		// holds level 1-2. Steps flattens then, so it may mix single commands with arrays such as
		// Where; any other element type fails the string cast.
		return Steps(new[] { "wait 3", "click TitleScreenStartButton", "wait 4", "click LockButton0", "wait 1", "click ComicStripNextButton", "wait 4",
			"click LevelCog_0:" + cog, "wait 2" }, start ? new[] { "click CogGameplayStartButton", "wait 3" } : new string[0], Steps(then));
	}

	/// <summary>
	/// Sends one trigger enter per switch in the order given; naming a switch twice sends a
	/// repeated hit.
	/// </summary>
	static string[] Flip (string ball, params string[] switches) => switches.Select(s => "trigger enter " + s + " " + ball).ToArray();
	static string Tex (string name) => "get " + name + " TPMeshTexture.appliedTexture";
	/// <summary>
	/// Gives the line the player prints for the matching Tex query, so the two pair up in InOrder.
	/// </summary>
	static string Shown (string name, string texture) => name + " TPMeshTexture.appliedTexture=" + texture;

	// Asserts that these whole lines were printed in this order.
	static void InOrder (string printed, params string[] lines) {
		int at = 0;
		foreach (string l in lines) {
			// The leading newline lets the first printed line match. Requiring a newline after l
			// keeps a prefix such as Level 1-1 from matching Level 1-1 complete!.
			int i = ("\n" + printed).IndexOf("\n" + l + "\n", at, StringComparison.Ordinal);
			Assert.True(i >= 0, "not printed (in order): " + l + "\n" + printed);
			// at lands on the newline that ends the match, which the next search can use as its
			// own leading newline: for printed a\nb\n, a is found at 0, at becomes 2, and b is
			// found at 2.
			at = i + l.Length + 1;
		}
	}

	/// <summary>
	/// Each key=(...) match, in print order, gives one array, split on comma-space and parsed with
	/// the invariant culture, so the n-th entry is the n-th read of that key.
	/// </summary>
	static List<double[]> Vecs (string printed, string key) => Regex.Matches(printed, Regex.Escape(key) + @"=\(([^)]*)\)")
		.Select(m => m.Groups[1].Value.Split(", ").Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray()).ToList();
	/// <summary>
	/// Takes the last read of the key; if there is none, Last throws and the test fails.
	/// </summary>
	static double Num (string printed, string key) => double.Parse(Regex.Matches(printed, Regex.Escape(key) + "=([-0-9.]+)").Last().Groups[1].Value, CultureInfo.InvariantCulture);
	/// <summary>
	/// Projects a onto the direction from b to c, which is positive when a points from b towards c.
	/// So Dot(change, ball, magnet) &gt; 0 means the ball was pulled towards the magnet.
	/// </summary>
	static double Dot (double[] a, double[] b, double[] c) => Enumerable.Range(0, 3).Sum(i => a[i] * (c[i] - b[i]));
	static double[] Minus (double[] a, double[] b) => a.Select((x, i) => x - b[i]).ToArray();

	// Level 1-1's turn: Switch1A around the level's centre. The camera looks down -z (x mirrored), so a
	// clockwise turn on screen raises the world angle; Turns gives the degrees turned between reads.
	static readonly string[] Where = { "get Level1-1 Transform.position", "get Switch1A Transform.position" };
	static double[] Turns (string printed) {
		// Zip pairs the n-th centre read with the n-th switch read, and Atan2 of their x and y
		// differences gives the switch's angle around the centre, in degrees.
		var a = Vecs(printed, "Level1-1 Transform.position").Zip(Vecs(printed, "Switch1A Transform.position"), (c, s) => Math.Atan2(s[1] - c[1], s[0] - c[0]) * 180 / Math.PI).ToArray();
		// Consecutive angles are differenced and wrapped into [-180, 180): going from 170 to -170
		// gives (-340 + 540) % 360 - 180 = 20, a small positive turn rather than -340. n reads
		// give n - 1 turns.
		return a.Skip(1).Select((x, i) => (x - a[i] + 540) % 360 - 180).ToArray();
	}

	[Fact]
	public void TheFirstLevelWaitsForStartThenTeachesHoldToRotateAndDropsTheBallIn () {
		// Without TutorialShown the tutorial runs, and Start is clicked only after the tutorial's
		// Next button. The ball is still absent 5 s after Start and lands, Active, only after a
		// turn each way; prefs then lists TutorialShown=1.
		string printed = Run().Play(At(0, false, "click TutorialNextButton", "wait 2", "get CogGameplayLevelNumLabel UILabel.text", Tex("Switch1A"),
			"click CogGameplayStartButton", "wait 5", "get CogGameplayTutorialLeftLabel UILabel.alpha", "show Ball0",
			"press CogRotateAnticlockwise", "wait 0.5", "release CogRotateAnticlockwise", "wait 2", "get CogGameplayTutorialRightLabel UILabel.alpha",
			"press CogRotateClockwise", "wait 0.5", "release CogRotateClockwise", "wait 4", "get Ball0 BallScript.ballState", "wait 1",
			"get StarProgressBarFg UISprite.fillAmount", "prefs"));
		InOrder(printed, "[audio] play NanoSpeech1 on BallGuy", "CogGameplayLevelNumLabel UILabel.text=Level 1-1", Shown("Switch1A", "switch_off_1.png"),
			"[audio] play NanoArmsFoldIn on Main Camera", "CogGameplayTutorialLeftLabel UILabel.alpha=1", "[player] no object Ball0",
			"CogGameplayTutorialRightLabel UILabel.alpha=1", "[audio] play NanoJumpIn on Main Camera", "Ball0 BallScript.ballState=Active", "TutorialShown=1");
		// The star bar empties over the level's 10 s of star time.
		Assert.InRange(Num(printed, "StarProgressBarFg UISprite.fillAmount"), 0.4, 0.8);
	}

	[Fact]
	public void TheRotateButtonsTurnTheCogAndTheOtherCogsWithAGrind () {
		// Start is never clicked, so the buttons turn the cog before play. Where is read before,
		// between and after the two presses, giving two turns.
		string printed = Run("TutorialShown", 1).Play(At(0, false, Where, "get LevelCog_0:1 Transform.localEulerAngles",
			"press CogRotateClockwise", "wait 0.5", "get GradientRight UISprite.alpha", "release CogRotateClockwise", "wait 0.5", Where,
			"get LevelCog_0:1 Transform.localEulerAngles", "press CogRotateAnticlockwise", "wait 0.5", "release CogRotateAnticlockwise", "wait 0.5", Where));
		double[] turns = Turns(printed);
		// Half a second of clockwise hold must turn 30 to 120 degrees; the anticlockwise hold must
		// turn the same range the other way.
		Assert.InRange(turns[0], 30, 120);
		Assert.InRange(turns[1], -120, -30);
		// This reads the value from while the clockwise button was still held.
		Assert.True(Num(printed, "GradientRight UISprite.alpha") > 0.3);
		var others = Vecs(printed, "LevelCog_0:1 Transform.localEulerAngles");
		// The neighbouring cog LevelCog_0:1 is read only before and after the clockwise turn, and
		// it must have moved.
		Assert.NotEqual(others[0], others[1]);
		// Each press starts the grind loop and each release stops it, so two presses give two play
		// and stop pairs.
		InOrder(printed, "[audio] play MoveContainerLoop on LevelCog_0:0", "[audio] stop MoveContainerLoop on LevelCog_0:0",
			"[audio] play MoveContainerLoop on LevelCog_0:0", "[audio] stop MoveContainerLoop on LevelCog_0:0");
	}

	// CogInnerScript.handlePlayerInput: the buttons count only with button controls (hidden otherwise), the
	// screen halves only with full-screen touch, tilt only with tilt; the keyboard and scroll axes always.
	[Theory]
	[InlineData(0, "+000-+")]
	[InlineData(1, "0-+0-+")]
	[InlineData(2, "000+-+")]
	public void EachControlMethodTurnsTheCogByItsOwnInputAndTheAxes (int method, string expected) {
		// The six inputs give the six characters of expected, in this order: rotate button,
		// left-half touch, right-half touch, tilt, Horizontal axis, scroll axis. The touches at x
		// 100 and x 1180 fall in the two halves of the 1280-wide screen that Screen.width reports.
		string[][] inputs = {
			new[] { "press CogRotateClockwise", "release CogRotateClockwise" }, new[] { "touch 100 360", "untouch" }, new[] { "touch 1180 360", "untouch" },
			new[] { "tilt 0.3", "tilt 0" }, new[] { "axis Horizontal -1", "axis Horizontal 0" }, new[] { "axis \"Mouse ScrollWheel\" 0.5", "axis \"Mouse ScrollWheel\" 0" } };
		var c = new List<string>(Where);
		// Each input is held for 0.25 s, then released and given 0.5 s before Where is read, so
		// the seven reads give six turns.
		foreach (string[] i in inputs) c.AddRange(new[] { i[0], "wait 0.25", i[1], "wait 0.5" }.Concat(Where));
		string printed = Run("TutorialShown", 1, "ControlMethod", method).Play(At(0, false, c.ToArray()));
		// A turn of more than 3 degrees either way counts as + or -, and anything smaller as 0.
		// For method 0, only the button, the Horizontal axis at -1 and the scroll at 0.5 move the
		// cog.
		Assert.Equal(expected, string.Concat(Turns(printed).Select(t => t > 3 ? '+' : t < -3 ? '-' : '0')));
	}

	[Fact]
	public void SwitchesOpenLevelByLevelAndTheDoorOpensWhenAllAreFlipped () {
		// The saved star on level 1-1 opens level 1-2 (cog 1). Switch1A alone leaves Switch2A
		// disabled; Switch2A opens, showing switch_off_2, only once StarSwitch0 is also on, and
		// Switch3A opens only after Switch2A.
		string printed = Run("Stars0_0", 1).Play(At(1, true, Tex("Switch2A"), Tex("Switch3A"),
			Flip("Ball1", "Switch1A"), Tex("Switch1A"), Tex("Switch2A"),
			Flip("Ball1", "StarSwitch0"), Tex("StarSwitch0"), "get StarIcon0 UISprite.spriteName", Tex("Switch2A"), Tex("Switch3A"),
			Flip("Ball1", "Switch2A"), Tex("Switch3A"), "wait 0.5", Flip("Ball1", "Switch3A"), "wait 1.2", "get LevelCog_0:1/CogDoor1 Transform.localPosition"));
		// The door's local position of (-2, 0, 0), read 1.2 s after Switch3A, marks it open; the
		// closed door reads (0, 0, 0) in the lock-door test.
		InOrder(printed, Shown("Switch2A", "switch_disabled_2.png"), Shown("Switch3A", "switch_disabled_3.png"),
			"[audio] play SwitchHit on Main Camera", Shown("Switch1A", "switch_on_1.png"), Shown("Switch2A", "switch_disabled_2.png"),
			"[audio] play StarGained on StarIcon0", Shown("StarSwitch0", "switch_on_star.png"), "StarIcon0 UISprite.spriteName=mediumStar",
			Shown("Switch2A", "switch_off_2.png"), Shown("Switch3A", "switch_disabled_3.png"), Shown("Switch3A", "switch_off_3.png"),
			"[audio] play InGamePressured on MusicController", "[audio] play DoorOpening on CogDoor1", "LevelCog_0:1/CogDoor1 Transform.localPosition=(-2, 0, 0)");
	}

	// SwitchScript and CogInnerScript's star time: closed, repeated or non-ball hits do nothing; a star
	// switch flipped in time keeps its star; at expiry the others blank out (an unopened one keeps its
	// disabled look until its level opens) and give no star when flipped later.
	[Fact]
	public void StarSwitchesGiveStarsOnlyUntilTheStarTimeRunsOut () {
		// In order, the ball hits the closed Switch2A, its BallLaserCollider hits Switch1A, and
		// then it hits Switch1A twice, Switch1B and StarSwitch0. The wait of 10.2 s runs past the
		// level's 10 s of star time.
		string printed = Run("TutorialShown", 1).Play(At(0, true, Flip("Ball0", "Switch2A"), "trigger enter Switch1A Ball0/BallLaserCollider", Tex("Switch2A"), Tex("Switch1A"),
			Flip("Ball0", "Switch1A", "Switch1A", "Switch1B", "StarSwitch0"), Tex("Switch2A"), "wait 10.2",
			Tex("StarSwitch0"), Tex("StarSwitch1"), Tex("StarSwitch2"), Flip("Ball0", "StarSwitch1"), Tex("StarSwitch1"), Tex("Switch2A"), Tex("StarSwitch2"),
			"get StarIcon0 UISprite.spriteName", "get StarIcon1 UISprite.spriteName"));
		// StarSwitch1 completes the first group: flipping it after expiry opens Switch2A and
		// changes the unopened StarSwitch2 from its disabled look to the expired one, while
		// StarIcon1 stays empty.
		InOrder(printed, Shown("Switch2A", "switch_disabled_2.png"), Shown("Switch1A", "switch_off_1.png"), "[audio] play StarGained on StarIcon0",
			Shown("Switch2A", "switch_disabled_2.png"), "[audio] play StarRunningOut on Main Camera", "[audio] play StarMissed on Main Camera",
			Shown("StarSwitch0", "switch_on_star.png"), Shown("StarSwitch1", "switch_off_star_expired.png"), Shown("StarSwitch2", "switch_disabled_2.png"),
			Shown("StarSwitch1", "switch_on_star_expired.png"), Shown("Switch2A", "switch_off_2.png"), Shown("StarSwitch2", "switch_off_star_expired.png"),
			"StarIcon0 UISprite.spriteName=mediumStar", "StarIcon1 UISprite.spriteName=mediumStarEmpty");
		// The counts cover the whole run, so any sound from the closed, non-ball or repeated hits
		// would break them.
		Assert.Equal(3, Regex.Matches(printed, "play SwitchHit").Count);
		Assert.Single(Regex.Matches(printed, "play StarGained"));
	}

	// The beam, on 2 s and off 2 s (LaserBlockA_1_2/LaserBlockB_1_2), frazzles the ball only while it shows.
	[Fact]
	public void ALaserOrElectroPanelFrazzlesTheBallAndTheLevelResets () {
		// Eight samples 0.5 s apart span 4 s, a full on and off cycle of the beam. Each sample
		// reads the beam, touches it and then reads the ball.
		var laser = Enumerable.Range(0, 8).SelectMany(i => new[] { "get laserBeam1 Renderer.enabled", "trigger stay laserBeam1 Ball1/BallLaserCollider", "get Ball1 BallScript.ballState", "wait 0.5" }).ToArray();
		// Twenty-five stays about 17 ms apart keep the ball on the panel for roughly 0.4 s.
		var shock = Enumerable.Range(0, 25).SelectMany(i => new[] { "trigger stay ElectroPanel Ball1/BallLaserCollider", "wait 0.017" }).ToArray();
		string bolt = "get ElectricityBolt Transform.localPosition";
		// The first bolt position is read first, for the comparison with a second launch at the
		// end. After the laser reset, Start is clicked again before the shock.
		string printed = Run("Stars0_0", 1).Play(At(1, true, bolt, "wait 1.5", laser, "get LevelCog_0:1 CogInnerScript.levelState", "show Ball1Helper",
			"click CogGameplayStartButton", "wait 3", shock, "get Ball1 BallScript.ballState", "wait 1.5", "get LevelCog_0:1 CogInnerScript.levelState", "show Ball1"));
		// Pairs each beam read with the ball state read after it, skipping the bracketed lines,
		// such as audio, printed between them.
		var hits = Regex.Matches(printed, @"laserBeam1 Renderer.enabled=(\w+)\n(?:\[.*\n)*Ball1 BallScript.ballState=(\w+)").Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToList();
		int hit = hits.IndexOf("true Frazzling");
		// The first Frazzling must come after at least one sample, and every earlier sample must
		// show the beam off and the ball Active.
		Assert.True(hit > 0 && hits.Take(hit).All(h => h == "false Active"), string.Join(", ", hits));
		InOrder(printed, "[audio] play LaserHit on Main Camera", "LevelCog_0:1 CogInnerScript.levelState=WaitingForSpawn",
			"[player] no object Ball1Helper", "[audio] play NanoStartShock on Main Camera", "[audio] play LaserHit on Main Camera", "Ball1 BallScript.ballState=Frazzling",
			"LevelCog_0:1 CogInnerScript.levelState=WaitingForSpawn", "[player] no object Ball1");
		// Either of the two shock sounds may play.
		Assert.Matches("play NanoShocked[01] on Ball1", printed);
		// Each launch seeds its own random sequence, so the same play puts the first bolt elsewhere.
		Assert.NotEqual(Vecs(printed, "ElectricityBolt Transform.localPosition")[0], Vecs(Run("Stars0_0", 1).Play(At(1, true, bolt)), "ElectricityBolt Transform.localPosition")[0]);
	}

	[Fact]
	public void MagnetBouncerGooAndContainersActOnTheBall () {
		// Eight stays 0.5 s apart keep the ball in the magnet's reach for 4 s.
		var magnet = Enumerable.Range(0, 8).SelectMany(i => new[] { "trigger stay Magnet Ball1/BallLaserCollider", "wait 0.5" }).ToArray();
		string v = "get Ball1 Rigidbody.velocity";
		// Velocity is read five times: once landed, after the magnet, after the bounce, 0.05 s
		// into the goo, and 0.05 s after leaving the goo and bouncing again. The containers are
		// read before Start and again at the end.
		string printed = Run("Stars0_0", 1).Play(At(1, false, "get MoveContainer Transform.localPosition", "get SpinContainer Transform.localEulerAngles",
			"click CogGameplayStartButton", "wait 3", v, "get Ball1 Transform.position", "get Magnet Transform.position", magnet, v,
			"get Bouncer Transform.position", "collide Bouncer Ball1 5", v, "get Bouncer Transform.localScale", Tex("Bouncer"),
			"trigger enter GooBlob Ball1", "wait 0.05", v, "trigger exit GooBlob Ball1", "collide Bouncer Ball1 5", "wait 0.05", v,
			"get MoveContainer Transform.localPosition", "get SpinContainer Transform.localEulerAngles", "wait 0.2", Tex("Bouncer")));
		var vel = Vecs(printed, "Ball1 Rigidbody.velocity");
		double[] ball = Vecs(printed, "Ball1 Transform.position")[0];
		Assert.True(Dot(Minus(vel[1], vel[0]), ball, Vecs(printed, "Magnet Transform.position")[0]) > 0, "the magnet pulls");
		// This is positive when the bounce changed the velocity in the direction from the bouncer
		// towards the ball, that is, away from the bouncer.
		Assert.True(Dot(Minus(vel[2], vel[1]), Vecs(printed, "Bouncer Transform.position")[0], ball) > 0, "the bouncer pushes");
		// Inside the goo the speed must fall between 0.1 and 0.81.
		Assert.InRange(Math.Sqrt(vel[3].Sum(x => x * x)), 0.1, 0.81);
		Assert.True(Math.Sqrt(vel[4].Sum(x => x * x)) > 5, "out of the goo the ball is fast again");
		// Right after the hit the bouncer is squashed and lit; the last read, 0.2 s later, finds
		// its plain texture back.
		InOrder(printed, "[audio] play BouncerHit on Bouncer", "Bouncer Transform.localScale=(0.16, 1, 0.16)", Shown("Bouncer", "ColliderActivated.png"),
			"[audio] play GooBlobEnter on Main Camera", Shown("Bouncer", "Collider.png"));
		Assert.Contains("[audio] play MoveContainerLoop on MoveContainer", printed);
		Assert.Contains("[audio] play MoveContainerLoop on SpinContainer", printed);
		// The containers move on their own, so their reads before Start and at the end differ.
		Assert.NotEqual(Vecs(printed, "MoveContainer Transform.localPosition")[0], Vecs(printed, "MoveContainer Transform.localPosition")[1]);
		Assert.NotEqual(Vecs(printed, "SpinContainer Transform.localEulerAngles")[0], Vecs(printed, "SpinContainer Transform.localEulerAngles")[1]);
	}

	[Fact]
	public void TheBallInTheLockDoorFinishesTheLevelAndSavesAndReportsIt () {
		// The first six steps flip every switch, and the door is open 1.2 s later. After the lock
		// door, 0.5 + 3.1 = 3.6 s runs past the 3.5 s before the level-complete screen.
		string printed = Run("TutorialShown", 1).Play(At(0, true, FinishLevel1_1.Take(6).ToArray(), "wait 1.2", "get LevelCog_0:0/CogDoor1 Transform.localPosition",
			"trigger enter LockDoorTrig Ball0", "wait 0.5", "get Ball0 BallScript.ballState", "wait 3.1", "get ScriptContainer LevelCompleteCameraScript.enabled",
			"get LevelCog_0:0/CogDoor1 Transform.localPosition", "prefs"));
		// The door, open at (-2, 0, 0), is shut again at (0, 0, 0) once the level-complete screen
		// shows.
		InOrder(printed, "LevelCog_0:0/CogDoor1 Transform.localPosition=(-2, 0, 0)", "[audio] play BallEnterLock on CogDoor2", "Ball0 BallScript.ballState=JumpingOut",
			"[native] org.calnelia.platformcommunicator.PlatformCommunicator.logAchievementUnlock(grp.org.calnelia.safecracker.triplestar)",
			"[native] org.calnelia.platformcommunicator.PlatformCommunicator.logLeaderboardScore(grp.org.calnelia.safecracker.totalstarsearned, 3)",
			"[native] org.calnelia.platformcommunicator.PlatformCommunicator.logEndOfLevel(0, 0, 3, false, 0, true)",
			"ScriptContainer LevelCompleteCameraScript.enabled=true", "LevelCog_0:0/CogDoor1 Transform.localPosition=(0, 0, 0)", "Stars0_0=3");
		// A normal play saves no best time.
		Assert.DoesNotContain("BestTime0_0", printed);
	}

	// With the time attack mode bought and layer 1 all 3-star, the timer runs and the best time is kept.
	[Fact]
	public void ATimeAttackFinishShowsTheTimeAndSavesTheBestTime () {
		var run = Run("TutorialShown", 1, "TimeAttackMode", 1);
		// Saves Stars0_0 to Stars0_7 at 3 each, which is the all-3-star condition for layer 1.
		for (int i = 0; i < 8; i++) run.Saved("Stars0_" + i, 3);
		// The time attack button takes the place of Start. The timer shows 1.xx s when read, and
		// the lock door comes 1 s later. The 2.xx s later shown, reported and saved means the
		// clock stopped around the lock door and did not count the later 4 s and 2 s waits.
		string printed = run.Play(At(0, false, "click CogGameplayTimeAttackButton", "wait 4", "get CogGameplayTimerLabel UILabel.text", FinishLevel1_1, "wait 2",
			"get LevelCompleteTimeLabel UILabel.text", "get LevelCompleteTimeIcon UISprite.spriteName", "prefs"));
		Assert.Matches(@"CogGameplayTimerLabel UILabel.text=%icontime00:01\.\d\d", printed);
		Assert.Matches(@"logEndOfLevel\(0, 0, 0, true, 2\.\d+, true\)", printed);
		Assert.Matches(@"LevelCompleteTimeLabel UILabel.text=00:02\.\d\d", printed);
		Assert.Matches(@"BestTime0_0=2\.\d+", printed);
		// The time trophy is unlocked before the complete screen shows its big trophy icon.
		InOrder(printed, "[native] org.calnelia.platformcommunicator.PlatformCommunicator.logAchievementUnlock(grp.org.calnelia.safecracker.timetrophy)",
			"LevelCompleteTimeIcon UISprite.spriteName=bigTimeTrophy");
		Assert.Contains("logLeaderboardScore(grp.org.calnelia.safecracker.besttime1_1, ", printed);
	}

	[Fact]
	public void LevelCompleteShowsTheStarsThenRetriesOrGoesToTheNextCog () {
		string info = "get LevelCompleteInfoLabel UILabel.enabled";
		// Retry sends the level back to waiting for the ball, so Start is clicked again before the
		// second finish. Next Cog then opens level 1-2 on LevelCog_0:1.
		string printed = Run("TutorialShown", 1).Play(At(0, true, FinishLevel1_1, "wait 2", "get LevelCompleteLevelNumLabel UILabel.text",
			"get LevelCompleteStar0 UISprite.spriteName", "get LevelCompleteStar2 UISprite.spriteName", "get LevelCompleteNextCogLabel UILabel.text", info,
			"click RetryButton", "wait 2", "get ScriptContainer CogGameplayCameraScript.enabled", "get LevelCog_0:0 CogInnerScript.levelState", "show Ball0",
			"get Level1-1 Transform.parent", "click CogGameplayStartButton", "wait 3", FinishLevel1_1, info, "click LevelCompleteNextCogButton", "wait 4",
			"get CogGameplayLevelNumLabel UILabel.text", "get Level1-2 Transform.parent", Tex("Switch3A")));
		// The first three stars open level 1-2 (it needs 1); the same three again open nothing.
		InOrder(printed, "LevelCompleteLevelNumLabel UILabel.text=Level 1-1 complete!", "LevelCompleteStar0 UISprite.spriteName=bigStar",
			"LevelCompleteStar2 UISprite.spriteName=bigStar", "LevelCompleteNextCogLabel UILabel.text=Next Cog >", "LevelCompleteInfoLabel UILabel.enabled=true",
			"ScriptContainer CogGameplayCameraScript.enabled=true",
			"LevelCog_0:0 CogInnerScript.levelState=WaitingForSpawn", "[player] no object Ball0", "Level1-1 Transform.parent=LevelCog_0:0",
			"[audio] play DoorOpening on CogDoor1", "[audio] play BallEnterLock on CogDoor2", "LevelCompleteInfoLabel UILabel.enabled=false", "CogGameplayLevelNumLabel UILabel.text=Level 1-2",
			"Level1-2 Transform.parent=LevelCog_0:1", Shown("Switch3A", "switch_disabled_3.png"));
	}

	[Fact]
	public void PauseStopsTheClockSavesTheControlChoiceAndResumesOrRestarts () {
		string fill = "get StarProgressBarFg UISprite.fillAmount";
		// The bar is read right after landing and again after the 3 s pause and 0.5 s of play. A
		// switch hit comes just before the second read, and the restart later resets that switch.
		string printed = Run("TutorialShown", 1).Play(At(0, true, fill, "click PauseButton", "wait 3", "get PauseMenuTouchButtonButtonsLabel UILabel.text",
			"click PauseMenuTouchFullscreenButton", "get PauseMenuTouchButtonFullscreenLabel UILabel.text", "get PauseMenuTouchButtonButtonsLabel UILabel.text", "prefs",
			"click PauseMenuResumeButton", "wait 0.5", "get Ball0 BallScript.ballState", "get CogRotateClockwise GameObject.activeSelf", Flip("Ball0", "Switch1A"), fill,
			"click PauseButton", "wait 0.5", "click PauseMenuRestartButton", "wait 1", "get LevelCog_0:0 CogInnerScript.levelState", "show Ball0", Tex("Switch1A")));
		// fills[0] and fills[1] are the two reads, in print order.
		var fills = Regex.Matches(printed, @"fillAmount=([0-9.]+)").Select(m => m.Groups[1].Value).ToArray();
		// The star time stood still for the 3 s of pause: the bar moved on only for the half second played.
		Assert.InRange(double.Parse(fills[1], CultureInfo.InvariantCulture), 0.85, double.Parse(fills[0], CultureInfo.InvariantCulture) - 0.01);
		// The doubled backslash matches a printed backslash followed by n. Choosing fullscreen
		// touch saves ControlMethod=1 and hides the rotate buttons, and Restart turns Switch1A off
		// again.
		InOrder(printed, "PauseMenuTouchButtonButtonsLabel UILabel.text=%TICK Touch\\n(Buttons)", "PauseMenuTouchButtonFullscreenLabel UILabel.text=%TICK Touch\\n(Fullscreen)",
			"PauseMenuTouchButtonButtonsLabel UILabel.text=%CROSS Touch\\n(Buttons)", "ControlMethod=1", "Ball0 BallScript.ballState=Active",
			"CogRotateClockwise GameObject.activeSelf=false", "[audio] play SwitchHit on Main Camera", "LevelCog_0:0 CogInnerScript.levelState=WaitingForSpawn",
			"[player] no object Ball0", Shown("Switch1A", "switch_off_1.png"));
	}

	/// <summary>
	/// The Back button works without Start; pausing and finishing happen during play, so those
	/// cases click Start.
	/// </summary>
	[Theory]
	[InlineData(false, "click CogGameplayBackButton")]
	[InlineData(true, "click PauseButton", "wait 0.5", "click PauseMenuMenuButton")]
	[InlineData(true, "FinishLevel1_1", "wait 1", "click MenuButton")]
	public void LeavingALevelClosesTheFoldingTopAndRemovesTheBall (bool start, params string[] leave) {
		// Attribute arguments must be constants, so InlineData passes the name FinishLevel1_1, and
		// it is replaced here with the array's commands. The folding top is read while open, 0.1 s
		// after leaving (Closing) and 2 s later (Closed).
		string printed = Run("TutorialShown", 1).Play(At(0, start, "get LevelCog_0:0 CogFoldingTopScript.currentState",
			leave.SelectMany(l => l == "FinishLevel1_1" ? FinishLevel1_1 : new[] { l }).ToArray(), "wait 0.1", "get LevelCog_0:0 CogFoldingTopScript.currentState",
			"wait 2", "get LevelCog_0:0 CogFoldingTopScript.currentState", "get ScriptContainer CogSelectCameraScript.enabled", "show Ball0", "show Ball0Helper"));
		InOrder(printed, "LevelCog_0:0 CogFoldingTopScript.currentState=Open", "[audio] play FoldingDoorClose on CogDoor2", "LevelCog_0:0 CogFoldingTopScript.currentState=Closing",
			"LevelCog_0:0 CogFoldingTopScript.currentState=Closed", "ScriptContainer CogSelectCameraScript.enabled=true", "[player] no object Ball0", "[player] no object Ball0Helper");
	}
}
