/*
 * Drives the heads-up overlay for a single cog level: the header and footer panels, the star timer
 * bar or the time-attack clock, the tutorial hints, the rotation gradients and the animated ball
 * guy. Awake caches scene objects into static fields, and the rest of the class and static callers
 * use them through `currentLock` and `currentCog`, which pick the active level cog from
 * `CogSelectCameraScript.levelCogs`. OnEnable either resumes or loads a fresh level, then calls
 * animateIn; the `startLevel` coroutine then plays the ball guy's insert sequence. Every frame,
 * Update reads the level state and elapsed time from the cog's `CogInnerScript` and eases the
 * camera, the cog container and the HUD toward their targets. OnDisable reverses the HUD changes.
 */
using System;
using UnityEngine;

/// <summary>
/// Controls cog progress scene overlay elements.
/// </summary>
public class CogGameplayCameraScript :	MonoBehaviour
{
	private const float cGradientOffAlpha = 0.0f;
	private const float cGradientOnAlpha = 0.5f;
	
	public float starRotation = 0;
	
	/// <summary>
	/// The root overlay panel. Awake hides it and OnEnable shows it, so the overlay is visible only
	/// while this component is enabled.
	/// </summary>
	private static GameObject uiPanel;
	
	/// <summary>
	/// Set by outside code before this component is enabled. OnEnable reads it to skip reloading
	/// the cog, and Awake and OnEnable clear it.
	/// </summary>
	public static bool isResumingSavedState = false;
	public static bool isBuyingTimeAttack = false;
	
	/// <summary>
	/// Index of the next idle voice-over clip. Update plays clip `NanoSpeech1 + counter` and stops
	/// after the clip for value 5.
	/// </summary>
	private static int ballGuyMiscSFXCounter;
	/// <summary>
	/// Time at which a fresh level opened. Update measures the voice-over delays from it.
	/// </summary>
	private static float sceneStartTime;
	/// <summary>
	/// Sleep timeout captured in Awake. OnDisable restores it after OnEnable sets the screen to
	/// never sleep.
	/// </summary>
	private static int defaultScreenSleepTime;
	
	public static int currentLock = 0;
	public static int currentCog = 0;
	private static GameObject levelCogContainer;
	
	/// <summary>
	/// Target time in seconds for the current level, read from LevelInfoScript in animateIn. It
	/// stays 0 when time attack is off.
	/// </summary>
	private static float timeAttackTimeToBeat;
	/// <summary>
	/// Keeps the red expired styling of the target label from being applied more than once per
	/// level. animateIn resets it.
	/// </summary>
	private static bool timeTargetHasExpired = false;
	
	private static UILabel cogGameplayTimerLabel;
	private static UILabel cogGameplayTargetTimeLabel;
	
	private static GameObject[] starIcons;
	private static GameObject[] starIconParticles;
	private static UISprite starProgressBarFg;
	private static UISprite starProgressBarBg;
	private static Transform timerAlertContainer;
	
	/// <summary>
	/// Current eased alpha of the left and right rotation gradients. Update moves these toward
	/// `cGradientOnAlpha` or `cGradientOffAlpha`.
	/// </summary>
	private float leftGradientAlpha;
	private float rightGradientAlpha;
	private static UISprite gradientLeft;
	private static UISprite gradientRight;
	
	public static GameObject ballGuy;
	public static GameObject ballGuyCamera;
	
	private static GameObject[] cogRotateButtons;
	private static GameObject[] cogRotateButtonBackgrounds;
	
	private static GameObject timeAttackButton;
	
	public bool hasLevelStarted;
	
	/// <summary>
	/// Frame count and elapsed seconds for the current framerate sampling window in
	/// doFramerateCheck.
	/// </summary>
	private int m_frameCounter;
	private float m_timeCounter;
	
	/// <summary>
	/// Last instance that ran Awake, reachable from other scripts.
	/// </summary>
	public static CogGameplayCameraScript instance = null;
	
	// hack to animate tinting on children
	public static void tintTo(Transform g, Color col, bool tintChildren)
	{
		// For each material...
		if (g.renderer && g.renderer.enabled)
		{
			// Blends each material colour a fraction of the way (`Time.deltaTime`) toward `col`. A
			// full tint therefore needs this to be called repeatedly over many frames.
			foreach (Material m in g.renderer.materials)
			{
				// Materials whose shader name contains "2DVLS" keep their colour.
				if (m.shader.name.Contains ("2DVLS"))
				{
					continue;
				}

				m.color = Color.Lerp(m.color, col, Time.deltaTime);
			}
		}

		if (!tintChildren)
		{
			return;
		}

		// Recurses depth first. A child named "Selection" is skipped together with its whole
		// subtree.
		foreach (Transform t in g)
		{
			if (t.name.Equals("Selection"))
			{
				continue;
			}
			
			tintTo(t.transform, col, tintChildren);
		}
	}
	
	/// <summary>
	/// `GameObject.Find` only returns active objects, so every object found here must be active
	/// when Awake runs. That is why `uiPanel` is switched off only at the end.
	/// </summary>
	private void Awake()
	{
		instance = this;
		uiPanel = GameObject.Find("CogGameplayPanel");
		
		levelCogContainer = GameObject.Find("levelCogContainer");
		
		cogGameplayTimerLabel = GameObject.Find("CogGameplayTimerLabel").GetComponent<UILabel>();
		cogGameplayTargetTimeLabel = GameObject.Find("CogGameplayTargetTimeLabel").GetComponent<UILabel>();
		
		timeAttackButton = GameObject.Find("CogGameplayTimeAttackButton");
		
		// Fills the static labels with localised text and fonts before the panel is hidden.
		// OnEnable later sets the time-attack label text again to match the unlock state.
		SetupDefaultLocalisation();
		
		// find gradient sprites
		gradientLeft = GameObject.Find("GradientLeft").GetComponent<UISprite>();
		gradientRight = GameObject.Find("GradientRight").GetComponent<UISprite>();
		
		// find icon objects
		starIcons = new GameObject[CogInnerScript.cNumOfStars];
		// Icons and their particle systems are paired by index and looked up as "StarIcon" plus
		// the index. showStarObtained and Update rely on that pairing.
		starIconParticles = new GameObject[CogInnerScript.cNumOfStars];
		
		for (int index = 0; index < CogInnerScript.cNumOfStars; index++)
		{
			starIcons[index] = GameObject.Find("StarIcon" + index);
			starIconParticles[index] = GameObject.Find("StarIcon" + index + "Particles");
		}
		
		starProgressBarFg = GameObject.Find("StarProgressBarFg").GetComponent<UISprite>();
		starProgressBarBg = GameObject.Find("StarProgressBarBg").GetComponent<UISprite>();
		timerAlertContainer = GameObject.Find("TimerAlertContainer").transform;
		
		ballGuy = GameObject.Find("BallGuy");
		ballGuyCamera = GameObject.Find("BallGuyCamera");
		// The object is deactivated but its camera component is left enabled, so resetBallGuy only
		// has to activate the object to show the ball guy view.
		ballGuyCamera.SetActive(false);
		ballGuyCamera.camera.enabled = true;
		
		// Filled while the static array is null or holds objects destroyed with an earlier load;
		// otherwise later instances reuse the stored objects.
		if (cogRotateButtons == null || cogRotateButtons[0] == null)
		{
			cogRotateButtons = new GameObject[2];
			cogRotateButtons[0] = GameObject.Find("CogRotateAnticlockwise");
			cogRotateButtons[1] = GameObject.Find("CogRotateClockwise");
		}
		
		if (cogRotateButtonBackgrounds == null || cogRotateButtonBackgrounds[0] == null)
		{
			cogRotateButtonBackgrounds = new GameObject[2];
			cogRotateButtonBackgrounds[0] = GameObject.Find("CogRotateAnticlockwiseBackground");
			cogRotateButtonBackgrounds[1] = GameObject.Find("CogRotateClockwiseBackground");
		}
		
		// The scene's "BallHelper" is made kinematic so it stays still. startLevel clones it to
		// create the playable ball.
		GameObject.Find("BallHelper").rigidbody.isKinematic = true;
		
		// get aspect ratio
		float scrRatio = (float)Screen.width / (float)Screen.height;
		// Offsets scale linearly with aspect ratio: 0 at 4:3 and `maxOffset` at 71:40. For 16:9
		// (1.7778) the header offset is 0.4444 / 0.4417 × 0.585 ≈ 0.589. The result is not
		// clamped, so narrower screens give a negative offset that pulls elements inward.
		float minLimit = 4f / 3f;
		float maxLimit = 71f / 40f;
		
		float maxOffset = 0.585f;
		float offset = (scrRatio - minLimit) * (maxOffset / (maxLimit - minLimit));
		
		GameObject g;
		Vector3 pos;
		
		// left buttons
		g = GameObject.Find("CogGameplayHeaderContainerTopLeft");
		pos = g.transform.localPosition;
		pos.x = -offset;
		g.transform.localPosition = pos;
		
		// right buttons
		g = GameObject.Find("CogGameplayHeaderContainerTopRight");
		pos = g.transform.localPosition;
		pos.x = offset;
		g.transform.localPosition = pos;
		
		// target time banner
		maxOffset = 0.585f;
		offset = (scrRatio - minLimit) * (maxOffset / (maxLimit - minLimit));
		
		g = GameObject.Find("CogGameplayTargetTimeLabel");
		// The target-time label slides in through its tween, so the tween's end point is shifted
		// rather than the label's current position.
		pos = g.GetComponent<TweenPosition>().to;
		pos.x = -0.1157948f + offset;
		g.GetComponent<TweenPosition>().to = pos;
		
		// cog rotation buttons
		maxOffset = 0.45f;
		offset = (scrRatio - minLimit) * (maxOffset / (maxLimit - minLimit));
		
		g = GameObject.Find("CogRotateAnticlockwise");
		pos = g.transform.localPosition;
		// The two rotation buttons move outward symmetrically from ±1.3, up to 0.45 further at the
		// widest ratio.
		pos.x = -1.3f - offset;
		g.transform.localPosition = pos;
		
		g = GameObject.Find("CogRotateClockwise");
		pos = g.transform.localPosition;
		pos.x = 1.3f + offset;
		g.transform.localPosition = pos;
		
		// tutorial labels
		maxOffset = 158f;
		
		string[] names = new string[]
		{
			"CogGameplayTutorialArrowLeft",
			"CogGameplayTutorialArrowRight",
			"CogGameplayTutorialLeftLabel",
			"CogGameplayTutorialLeftLabelBold",
			"CogGameplayTutorialRightLabel",
			"CogGameplayTutorialRightLabelBold",
		};
		
		// offsets signal left or right for direction modifier
		float[] offsets = new float[]
		{
			-255,
			255,
			-278,
			-278,
			238,
			238,
		};
		
		offset = (scrRatio - minLimit) * (maxOffset / (maxLimit - minLimit));
		
		for (int index = 0; index < names.Length; index++)
		{
			g = GameObject.Find(names[index]);
			pos = g.transform.localPosition;
			
			if (offsets[index] < 0) 
			{
				pos.x = offsets[index] - offset;
			}
			else
			{
				pos.x = offsets[index] + offset;
			}
			
			g.transform.localPosition = pos;
		}
		
		// Capture the sleep timeout before OnEnable overrides it.
		defaultScreenSleepTime = Screen.sleepTimeout;
		
		isResumingSavedState = false;
		
		uiPanel.SetActive(false);
	}
	
	/// <summary>
	/// Sets localised text and fonts on the fixed labels. Only the font is set on the level number
	/// label, because animateIn writes its text each time the level opens.
	/// </summary>
	private void SetupDefaultLocalisation()
	{
		UILabel l;
		
		l = GameObject.Find("CogGameplayTargetTimeInfoLabel").GetComponent<UILabel>();
		l.font = LocalisedString.heavyFont;
		l.text = LocalisedString.loc("Target Time");
		
		l = GameObject.Find("CogGameplayTimeAttackButtonLabel").GetComponent<UILabel>();
		l.font = LocalisedString.heavyFont;
		l.text = LocalisedString.loc("Time Attack") + " >";
		
		l = GameObject.Find("CogGameplayStartButtonLabel").GetComponent<UILabel>();
		l.font = LocalisedString.heavyFont;
		l.text = LocalisedString.loc("Start") + " >";

        l = GameObject.Find("CogGameplayBackButtonLabel").GetComponent<UILabel>();
		l.font = LocalisedString.heavyFont;
		l.text = "< " + LocalisedString.loc("Back");
		
		l = GameObject.Find("CogGameplayTutorialLeftLabel").GetComponent<UILabel>();
		l.font = LocalisedString.lightFont;
		l.text = LocalisedString.loc("Touch & hold to rotate");
		
		l = GameObject.Find("CogGameplayTutorialRightLabel").GetComponent<UILabel>();
		l.font = LocalisedString.lightFont;
		l.text = LocalisedString.loc("Touch & hold to rotate");
		
		l = GameObject.Find("CogGameplayTutorialLeftLabelBold").GetComponent<UILabel>();
		l.font = LocalisedString.lightFont;
		l.text = LocalisedString.loc("ANTI-CLOCKWISE");
		
		l = GameObject.Find("CogGameplayTutorialRightLabelBold").GetComponent<UILabel>();
		l.font = LocalisedString.lightFont;
		l.text = LocalisedString.loc("CLOCKWISE");
		
		l = GameObject.Find("CogGameplayLevelNumLabel").GetComponent<UILabel>();
		l.font = LocalisedString.lightFont;				
	}
	
	private void OnEnable()
	{
		// Show the overlay panel, which Awake hid.
		uiPanel.SetActive(true);
		
		// set time attack availability
		bool isTimeAttackEnabled = GameSaveManager.isTimeAttackEnabledForLevel (currentLock, currentCog);
		// Shows the time-attack button only for levels that allow it. Because an inactive button
		// is not returned by `GameObject.Find`, the label lookup just below and ToggleButtons skip
		// it when it is hidden.
		timeAttackButton.SetActive (isTimeAttackEnabled);
		
		if (isTimeAttackEnabled)
		{
			GameObject timeAttackLabelGo = GameObject.Find ("CogGameplayTimeAttackButtonLabel");
			
			if (timeAttackLabelGo)
			{
				UILabel timeAttackLabel = timeAttackLabelGo.GetComponent<UILabel>();
				if (GameSaveManager.isTimeAttackModeUnlocked())
				{
					timeAttackLabel.text = LocalisedString.loc ("Time Attack") + " >";
				}
				else
				{
					// While time-attack mode is still locked, the label uses the "%cart" prefix in
					// place of the trailing " >".
					timeAttackLabel.text = "%cart " + LocalisedString.loc ("Time Attack");
				}
			}
		}
		
		// A resumed level keeps its cog state, timers and ball, and only replays the HUD
		// animation. Clearing the flag afterwards makes the next enable a fresh start.
		if (isResumingSavedState)
		{
			animateIn();
			
			isResumingSavedState = false;
		}
		else
		{
			hasLevelStarted = false;
			
			// A fresh level reloads the cog through its coroutine and resets the ball guy. After a
			// time-attack purchase the cog is not reloaded; only the footer tween is replayed.
			if (!isBuyingTimeAttack)
			{
				CogInnerScript cis = CogSelectCameraScript.levelCogs[currentCog].GetComponent<CogInnerScript>();
				cis.enabled= true;
			
				StartCoroutine(cis.loadNewCog(currentLock, currentCog));
			
				resetBallGuy();
			}
			else
			{
				GameObject.Find("CogGameplayFooterContainer").GetComponent<TweenPosition>().Play(true);
			}
			
			GameObject.Find("BgCogsContainer").transform.position = Vector3.zero;
			
			UICamera.selectedObject = null;
			// -1 is Unity's never-sleep timeout. OnDisable puts back the value saved in Awake.
			Screen.sleepTimeout = -1;
			
			gradientLeft.enabled = true;
			gradientLeft.alpha = cGradientOffAlpha;
			
			gradientRight.enabled = true;
			gradientRight.alpha = cGradientOffAlpha;
			
			// Alert sprites start fully transparent. Update fades them in during the last third of
			// the star timer.
			foreach (Transform t in timerAlertContainer)
			{
				UISprite us = t.GetComponent<UISprite>();
				us.enabled = true;
				us.color = Color.clear;
			}
			
			isBuyingTimeAttack = false;
			
			// Start the voice-over clock for a fresh level.
			sceneStartTime = Time.time;
			
			animateIn();
		}
	}
	
	private void OnDisable()
	{
		// Buttons are disabled first, so no input reaches them while the panels animate out.
		ToggleButtons(false);
		
		Screen.sleepTimeout = defaultScreenSleepTime;

		gradientLeft.enabled = false;
		gradientRight.enabled = false;
		
		foreach (Transform t in timerAlertContainer)
		{
			t.GetComponent<UISprite>().enabled = false;
		}
		
		animateOut ();
	}
	
	/// <summary>
	/// Puts the ball guy back into a looping idle pose and shows his camera. `Random.Range` with
	/// int bounds excludes the upper bound, so the voice-over counter starts at 0.
	/// </summary>
	public void resetBallGuy()
	{
		ballGuyMiscSFXCounter = UnityEngine.Random.Range(0, 1);
		
		ballGuyCamera.SetActive(true);

		SkeletonAnimation sa = ballGuy.GetComponent<SkeletonAnimation>();
		sa.skeleton.SetToSetupPose();
		sa.state.ClearTrack(0);
		sa.state.SetAnimation(0, "Idle", true);
	}
	
	/// <summary>
	/// Coroutine run by outside code once the player starts the level. It plays the fold-in
	/// animation, switches the HUD between the star bar and the time-attack clock, and waits for
	/// the fold-in to finish. It then tweens the ball guy away and, at 20% of that tween, either
	/// spawns a ball or, when multiball is active, sets the level state to Active directly. It
	/// finishes by bringing in the headers.
	/// </summary>
	public System.Collections.IEnumerator startLevel(bool suppressBallGuyInsert=false)
	{
		SkeletonAnimation sa = ballGuy.GetComponent<SkeletonAnimation>();
		sa.state.SetAnimation(0, "Fold in arms", false);
		SFXControllerScript.instance.playSFX (AudioSFX.NanoArmsFoldIn, null, 1f);
		
		CogInnerScript cis = CogSelectCameraScript.levelCogs[currentCog].GetComponent<CogInnerScript>();
		
		// The timer label and the star progress bar exclude each other: time-attack levels show
		// the clock, and the others show the bar and star icons.
		GameObject.Find("CogGameplayTimerLabel").GetComponent<UILabel>().enabled = cis.isTimeAttackEnabled;
		GameObject.Find("StarProgressBarBg").GetComponent<UISprite>().enabled = !cis.isTimeAttackEnabled;
		GameObject.Find("StarProgressBarFg").GetComponent<UISprite>().enabled = !cis.isTimeAttackEnabled;
		
		for (int index = 0; index < CogInnerScript.cNumOfStars; index++)
		{
			GameObject.Find("StarIcon" + index).GetComponent<UISprite>().enabled = !cis.isTimeAttackEnabled;
		}
				
		GameObject.Find("CogGameplayFooterContainer").GetComponent<TweenPosition>().Play(false);
		GameObject.Find ("CogGameplayTargetTimeInfoLabel").GetComponent<TweenAlpha>().Play(true);
		
		// Every star switch in the scene is reset, not only those on the current cog.
		GameObject[] starSwitches = GameObject.FindGameObjectsWithTag("Switch_Star");
		
		foreach (GameObject gameObj in starSwitches)
		{
			SwitchScript curSS = gameObj.GetComponent<SwitchScript>();
			curSS.deactivateSwitch();
		}
		
		TweenPosition tp;
		
		if (cis.isTimeAttackEnabled)
		{
			tp = cogGameplayTargetTimeLabel.GetComponent<TweenPosition>();
			tp.Reset();
			tp.Play(true);
			
			TweenRotation tr = cogGameplayTargetTimeLabel.GetComponent<TweenRotation>();
			tr.Reset();
			tr.Play(true);
			
			TweenAlpha ta = cogGameplayTargetTimeLabel.GetComponent<TweenAlpha>();
			if (ta.alpha == 0)
			{     // this hack required to ensure tween is played when resuming
				ta.Play(true);
			}
			
			ta = GameObject.Find("CogGameplayTimerLabel").GetComponent<TweenAlpha>();
			if (ta.alpha == 0)
			{     // this hack required to ensure tween is played when resuming
				ta.Play(true);
			}
		}
		else
		{
			GameObject.Find("CogGameplayTimeTargetContainer").GetComponent<TweenPosition>().Play(false);
		}
					
		// The wait length comes from the skeleton data's fold-in clip, so the next step starts
		// just as that animation ends.
		yield return new WaitForSeconds(sa.skeletonDataAsset.GetSkeletonData(true).FindAnimation("Fold in arms").duration);

		tp = ballGuy.GetComponent<TweenPosition>();
		tp.Play(false);

		// The ball appears 20% into the ball guy's exit tween. The later wait covers the remaining
		// 80%, so the two waits add up to the full tween duration.
		yield return new WaitForSeconds(tp.duration * 0.2f);
		
		// When the insert is suppressed, no ball is spawned and the level state is not changed
		// here.
		if (!suppressBallGuyInsert)
		{
			SFXControllerScript.instance.playSFX (AudioSFX.NanoJumpIn, null, 1f);
		
			if (!GameSaveManager.isMultiballActive())
			{
				// Cloned from the kinematic helper found in Awake. BallSetup receives the current
				// cog's transform and a name made from "Ball" plus the cog index.
				GameObject newBall = Instantiate(GameObject.Find("BallHelper")) as GameObject;
				BallScript script = newBall.GetComponent<BallScript>();
				
	            script.BallSetup(CogSelectCameraScript.levelCogs[currentCog].transform, "Ball" + currentCog);
	            script.SetBallState(BallState.JumpingIn);
	            
				script.enabled = true;
			}
			else
			{
				cis.changeState(CogInnerScript.LevelState.Active);
			}
		}
		
		yield return new WaitForSeconds(tp.duration * 0.8f);
		
		ballGuyCamera.SetActive(false);
		
		yield return new WaitForSeconds (0.25f);
		
		GameObject.Find("CogGameplayHeaderContainerBottom").GetComponent<TweenPosition>().Play(true);
		
		// Normally the top header slides in. When the insert is suppressed, the anticlockwise
		// (left) tutorial hint fades in after another quarter second instead.
		if (!suppressBallGuyInsert)
		{
			GameObject.Find("CogGameplayHeaderContainerTop").GetComponent<TweenPosition>().Play(true);
		}
		else
		{
			yield return new WaitForSeconds (0.25f);
			
			animateTutorial (true, true);
		}		
	}	
	
	/// <summary>
	/// Shared by the fresh and resumed paths of OnEnable. It enables buttons, sets camera fade
	/// targets, hides lock labels on the level cogs and fills the level label. It also configures
	/// the timer or star bar, then either snaps the panels to their tween start points (fresh) or
	/// plays them in (resume).
	/// </summary>
	private void animateIn()
	{
		ToggleButtons(true);
		
		CameraAnimationHelper cah = Camera.main.GetComponent<CameraAnimationHelper>();
		cah.vignetteTargetAlpha = 0.9f;
		cah.faderTargetAlpha = 0.0f;
		
		foreach (GameObject go in CogSelectCameraScript.levelCogs)
		{
			// Only children named "NoRotation" are processed. Their "CogLockInfoLabel" and
			// "NumberLabel" children are UILabels, and every other child is assumed to carry a
			// UISprite.
			foreach (Transform t in go.transform)
			{
				if (!t.name.Equals ("NoRotation"))
				{
					continue;
				}
				
				foreach (Transform v in t)
				{
					if (v.name.Equals ("CogLockInfoLabel") || v.name.Equals ("NumberLabel"))
					{
						v.GetComponent<UILabel>().enabled = false;
					}
					else
					{
						v.GetComponent<UISprite>().enabled = false;
					}
				}
			}
		}
		
		GameObject cogNumGO = GameObject.Find("CogGameplayLevelNumLabel");
		// Indices are zero-based, so lock 1 and cog 2 show as "Level 2-3".
		cogNumGO.GetComponent<UILabel>().text = LocalisedString.loc("Level") + " " + (currentLock + 1) + "-" + (currentCog + 1);
		
		Vector3 pos = cogNumGO.transform.localPosition;
		bool isTAEnabled = GameSaveManager.isTimeAttackEnabledForLevel(currentLock, currentCog);
		// The level number sits higher when the time-attack target banner is also shown.
		pos.y = isTAEnabled ? 0.2f : -0.25f;
		cogNumGO.transform.localPosition = pos;
		
		// Update rotation buttons.
		for (int index = 0; index < 2; index++)
		{
			// The on-screen rotate buttons are active only when the input type is Buttons.
			cogRotateButtons[index].SetActive(CogInnerScript.inputType == CogInnerScript.InputType.Buttons);
		}
		
		// set current level timer setting
		cogGameplayTimerLabel.enabled = isTAEnabled;
		
		if (isTAEnabled)
		{			
			timeAttackTimeToBeat = LevelInfoScript.levelInfo[currentLock, currentCog, (int)LevelInfoScript.LevelInfoOrder.TimeTargetTime];
			cogGameplayTargetTimeLabel.text = "%time" + getFormattedTime(timeAttackTimeToBeat);
			timeTargetHasExpired = false;
			
			// Refreshes the clock immediately, using the expired flag that was just cleared. The
			// target label is then set back to white in case the previous level ended red.
			updateTimeAttackLabels();
            cogGameplayTargetTimeLabel.color = Color.white;
		}
		else
		{
			timeAttackTimeToBeat = 0;
		}
		
		// A different foreground sprite is used while the star-timer slowdown is active.
		starProgressBarFg.spriteName = GameSaveManager.isStarTimerSlowdownActive() ? "progressBarFgSlowed" : "progressBarFg";
		
		GameObject.Find("CogGameplayPanel").transform.localPosition = Vector3.zero;
		
		GameObject.Find("CogGameplayTimeTargetContainer").GetComponent<TweenPosition>().Play(true);
		
		// A fresh start snaps the headers, footer and target-time label to their tween start
		// points, so the later Play calls animate from off-screen. A resume just plays the headers
		// in from wherever they are.
		if (!isResumingSavedState)
		{
			GameObject topCont = GameObject.Find("CogGameplayHeaderContainerTop");
			topCont.transform.localPosition = topCont.GetComponent<TweenPosition>().from;
			
			GameObject botCont = GameObject.Find("CogGameplayHeaderContainerBottom");
			botCont.transform.localPosition = botCont.GetComponent<TweenPosition>().from;
			
			GameObject footer = GameObject.Find("CogGameplayFooterContainer");
			footer.transform.localPosition = footer.GetComponent<TweenPosition>().from;
			
			GameObject g = GameObject.Find ("CogGameplayTargetTimeInfoLabel");
			bool isTimeAttackEnabled = GameSaveManager.isTimeAttackEnabledForLevel(currentLock, currentCog);
			g.GetComponent<UILabel>().enabled = isTimeAttackEnabled;
			g.GetComponent<TweenAlpha>().alpha = 1;
			
			cogGameplayTargetTimeLabel.enabled = isTimeAttackEnabled;
			cogGameplayTargetTimeLabel.transform.localPosition = cogGameplayTargetTimeLabel.GetComponent<TweenPosition>().from;
			cogGameplayTargetTimeLabel.transform.localEulerAngles = cogGameplayTargetTimeLabel.GetComponent<TweenRotation>().from;
		}
		else
		{
			GameObject.Find("CogGameplayHeaderContainerTop").GetComponent<TweenPosition>().Play(true);
			GameObject.Find("CogGameplayHeaderContainerBottom").GetComponent<TweenPosition>().Play(true);	
		}
                
		ballGuy.GetComponent<TweenPosition>().Play(true);
		
		// The tutorial container is parked far off-screen rather than disabled. animateTutorial
		// moves it back to the origin.
		GameObject.Find("CogGameplayTutorialContainer").transform.localPosition = new Vector3(4000, 4000, 4000);
	}
	
	public void animateOut()
	{
		GameObject.Find("CogGameplayHeaderContainerTop").GetComponent<TweenPosition>().Play(false);
		GameObject.Find("CogGameplayHeaderContainerBottom").GetComponent<TweenPosition>().Play(false);
		GameObject.Find("CogGameplayFooterContainer").GetComponent<TweenPosition>().Play(false);
		GameObject.Find("CogGameplayTimeTargetContainer").GetComponent<TweenPosition>().Play(false);
		
		// The tutorial is parked off-screen immediately, without fading.
		GameObject.Find("CogGameplayTutorialContainer").transform.localPosition = new Vector3(4000, 4000, 4000);
	}
	
	/// <summary>
	/// Only children whose name contains "Left" or "Right", matching the requested side, are
	/// tweened. Fading in starts from alpha 0 with a 0.6 s delay over 1 s. Fading out starts from 1
	/// and plays the tween in reverse over 0.5 s with no delay.
	/// </summary>
	public void animateTutorial(bool isAnimatingIn, bool animatingLeftSide)
	{
		GameObject tutCont = GameObject.Find("CogGameplayTutorialContainer");
		
		if (isAnimatingIn)
		{
			// Moving the container back from its parked position happens only on the way in. A
			// fade-out leaves it in place.
			tutCont.transform.localPosition = Vector3.zero;
		}
		
		foreach (Transform t in tutCont.transform)
		{
			if (animatingLeftSide && !t.name.Contains ("Left"))
			{
				continue;
			}
			else if (!animatingLeftSide && !t.name.Contains ("Right"))
			{
				continue;
			}
			
			TweenAlpha ta = t.GetComponent<TweenAlpha>();
			
			ta.alpha = isAnimatingIn ? 0 : 1;
			ta.delay = isAnimatingIn ? 0.6f : 0;
			ta.duration = isAnimatingIn ? 1f : 0.5f;
			ta.Play(isAnimatingIn);
		}
	}
	
	public void ToggleButtons(bool isEnabled)
	{
		// Buttons are found by name each call. Any that are missing or inactive are skipped.
		string[] buttonNames = new string[]
		{
			"CogGameplayStartButton",
			"CogGameplayTimeAttackButton",
			"CogGameplayBackButton",
			"PauseButton",
			"CogRotateAnticlockwise",
			"CogRotateClockwise"
		};
		
		foreach (string buttonName in buttonNames)
		{
			GameObject buttonGo = GameObject.Find(buttonName);
			
			if (buttonGo)
			{
				buttonGo.GetComponent<UIButton>().isEnabled = isEnabled;
			}
		}	
	}
	
	/// <summary>
	/// Shows the elapsed time with the "%icontime" prefix. The first time the elapsed time passes
	/// the target, the target label turns red and switches to the "%hollowtime" prefix. The flag
	/// stops this from repeating until animateIn clears it.
	/// </summary>
	public void updateTimeAttackLabels()
	{		
		CogInnerScript cis = CogSelectCameraScript.levelCogs[currentCog].GetComponent<CogInnerScript>();
		
		float currentLevelTimeElapsed = cis.getGameTimeElapsed();
		
		cogGameplayTimerLabel.text = "%icontime" + getFormattedTime(currentLevelTimeElapsed);
		
		if (currentLevelTimeElapsed > timeAttackTimeToBeat && !timeTargetHasExpired)
		{
			// update hasExpired flag
			cogGameplayTargetTimeLabel.color = Color.red;
			cogGameplayTargetTimeLabel.text =  "%hollowtime" + getFormattedTime(timeAttackTimeToBeat);
			timeTargetHasExpired = true;
		}
	}
	
	/// <summary>
	/// Works in whole hundredths, truncated. For example, 125.678 s becomes 12567, giving 2
	/// minutes, (12567 % 6000) / 100 = 5 seconds and 67 hundredths, shown as "02:05.67". Minutes
	/// above 99 simply print more digits.
	/// </summary>
	public static string getFormattedTime(float timeInSeconds)
	{
		int hundredths = (int)(timeInSeconds * 100);
		
		int minutes = hundredths / (60 * 100);
		int seconds = (hundredths % (60 * 100)) / 100;
		int remainingHundredths = hundredths % 100;
		
		return string.Format("{0:00}:{1:00}.{2:00}", minutes, seconds, remainingHundredths);
	}
	
	/// <summary>
	/// Called from outside when a star is collected. It counts collected stars from the cog state,
	/// resets every icon after the count to the empty sprite, then lights and animates the icon for
	/// the latest star. With two collected, for example, the icons from index 2 upward are reset
	/// and index 1 lights up with its scale tween and particles.
	/// </summary>
	public static void showStarObtained(Vector3 startPosition)
	{
		CogInnerScript cis = CogSelectCameraScript.levelCogs[currentCog].GetComponent<CogInnerScript>();
		
		int numStarsCollected = 0;
		
		for (int id = 0; id < CogInnerScript.cNumOfStars; id++)
		{
			if (cis.starStates[id] == CogInnerScript.StarState.Collected)
			{
				numStarsCollected++;
			}
		}
		
		for(int index = 0; index < CogInnerScript.cNumOfStars; index++)
		{
			if (index + 1 <= numStarsCollected)
			{
				continue;
			}
			
			starIcons[index].GetComponent<UISprite>().spriteName = "mediumStarEmpty";
			starIcons[index].transform.localEulerAngles = Vector3.zero;
		}
		
		// With no collected stars there is no icon to highlight, and index -1 would be out of
		// range.
		if (numStarsCollected == 0)                          // guard against bad behaviour on unlocked door
		{
			return;
		}
		
		int currentIndex = numStarsCollected - 1;
		
		GameObject curIconGo = starIcons[currentIndex];
		
		if (numStarsCollected > 1)
		{
			// Update spins every collected icon by the same amount each frame, so copying the
			// first icon's rotation keeps the new star in step with the others.
			curIconGo.transform.eulerAngles = starIcons[0].transform.eulerAngles;
		}
		
		curIconGo.GetComponent<UISprite>().spriteName = "mediumStar";
		             
		TweenScale ts = curIconGo.GetComponent<TweenScale>();
		ts.Reset();
		ts.Play(true);
		
		starIconParticles[currentIndex].GetComponent<ParticleSystem>().Play();
	}
	
	/// <summary>
	/// Averages the framerate over windows of at least two seconds. Below 15 fps it drops the
	/// quality level by one, stopping at level 0. For example, 25 frames in 2.02 s is about 12.4
	/// fps, so the level drops. The frame that closes a window is not counted, and both counters
	/// restart for the next window.
	/// </summary>
	private void doFramerateCheck()
	{
		if (m_timeCounter < 2.0f)
		{
			m_timeCounter += Time.deltaTime;
			m_frameCounter++;
		}
		else
		{
			float fps = m_frameCounter / m_timeCounter;
			if (fps < 15.0f)
			{
				int newLevel = QualitySettings.GetQualityLevel() - 1;
				if (newLevel >= 0)
				{
					Debug.Log ("Framerate too low (" + fps + "). Dropping graphics quality level to " + newLevel + "!");
					QualitySettings.SetQualityLevel(newLevel);
				}
			}
			
			m_frameCounter = 0;
			m_timeCounter = 0;
		}	
	}
	
	/// <summary>
	/// Per-frame driver. It runs the steps in order: scrolling and camera, idle voice-overs,
	/// keyboard and pad shortcuts, then the star timer HUD or the time-attack clock, the rotation
	/// gradients, the background cogs and the framerate check.
	/// </summary>
	private void Update()
	{
		CogInnerScript cis = CogSelectCameraScript.levelCogs[currentCog].GetComponent<CogInnerScript>();
		
		float timeElapsedCur = cis.getGameTimeElapsed();
		
		float curCogOffsetTarget = currentCog * -ExteriorCogScript.cCogMeshWidth;
		
		// Eases the shared scroll offset toward the current cog's slot, one mesh width per cog,
		// and zeroes the scroll velocity so the selection screen's momentum cannot move it.
		CogSelectCameraScript.scrollHorzOffset[currentLock] = Mathf.Lerp (CogSelectCameraScript.scrollHorzOffset[currentLock], curCogOffsetTarget, Time.deltaTime * 3f);
		CogSelectCameraScript.scrollHorzVelocity = 0f;
		
		Vector3 pos = levelCogContainer.transform.position;
		
		pos.x = -CogSelectCameraScript.scrollHorzOffset[currentLock];
		// Even-indexed cogs settle at a height of 0.975 and odd-indexed ones at 4.755.
		pos.y = Mathf.Lerp(pos.y, currentCog % 2 == 0 ? 0.975f : 4.755f, Time.deltaTime * 3f);
		
		levelCogContainer.transform.position = pos;
		
		// ball guy misc voiceovers
		if (cis.getState() == CogInnerScript.LevelState.WaitingForSpawn && ballGuyMiscSFXCounter <= 5)
		{
			// Clip n plays once the scene has been open for more than 7n seconds. Clip 0 plays
			// almost at once, clip 1 after 7 s, and so on up to clip 5, and only while the level
			// waits for the ball to spawn.
			if (Time.time - sceneStartTime > (ballGuyMiscSFXCounter * 7f))
			{
				int nanoSFX = (int)AudioSFX.NanoSpeech1 + ballGuyMiscSFXCounter;
				
				SFXControllerScript.instance.playSFX((AudioSFX)nanoSFX, ballGuy.audio, 1f);
				
				ballGuyMiscSFXCounter++;
			}
		}
		
		// camera zoom
		float newZ = cis.getState() == CogInnerScript.LevelState.DoorOpening || cis.getState() == CogInnerScript.LevelState.BallJumpingOut ? 48 : 34;
		
		Camera.main.GetComponent<CameraAnimationHelper>().cameraTargetPosition = new Vector3(0, 0, newZ);
		
		if (UICamera.selectedObject == null && cis.getState () == CogInnerScript.LevelState.WaitingForSpawn)
		{
			// Any directional input selects the start button so that controller navigation has a
			// focus. Return with nothing selected clicks start directly, but only if it is
			// enabled.
			if (Input.GetAxis ("Horizontal") != 0 || Input.GetAxis ("Vertical") != 0 || Input.GetAxis ("InGameHorizontal") != 0)
			{
				UICamera.selectedObject = GameObject.Find("CogGameplayStartButton");
			}
			
			if (Input.GetKeyUp(KeyCode.Return) && UICamera.selectedObject == null)
			{
				if (GameObject.Find("CogGameplayStartButton").GetComponent<UIButton>().isEnabled)
				{
					GUIButtonActionScript.ForceClick("CogGameplayStart");
				}
			}
		}		
		
		if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton7))
		{            
            string buttonName = null;
            bool isEnabled = false;
			// Escape or pad button 7 means Back before the ball spawns and Pause afterward, and
			// only while that button is enabled. Both fire once, on release.
			if (cis.getState() == CogInnerScript.LevelState.WaitingForSpawn)
			{
                buttonName = "CogGameplayBack";
                isEnabled = GameObject.Find("CogGameplayBackButton").GetComponent<UIButton>().isEnabled;
			}
			else
			{
                buttonName = "CogGameplayPause";
                isEnabled = GameObject.Find("PauseButton").GetComponent<UIButton>().isEnabled;
			}

            if(isEnabled)
            {
                GUIButtonActionScript.ForceClick(buttonName);
            }
		}
		
		if (!cis.isTimeAttackEnabled)
		{
			int numCollected = 0;
			
			for (int id = 0; id < CogInnerScript.cNumOfStars; id++)
			{
				if (cis.starStates [id] == CogInnerScript.StarState.Collected)
				{
					numCollected++;
				}
			}
			
			// `pct` is the remaining fraction of the star timer. For example, 24 s elapsed of a 30
			// s expiry gives 0.2. That is below 0.33, so the bar pulses red, with a red channel
			// between 0.4 and 1.0.
			float pct = 1.0f - Mathf.Clamp01 (timeElapsedCur / cis.starExpiryTime);
			Color targetSpriteColor;
			
			if ((cis.getState () == CogInnerScript.LevelState.Active) ||
				(cis.getState () == CogInnerScript.LevelState.DoorOpening) ||
				(cis.getState () == CogInnerScript.LevelState.Completed))
			{
				starProgressBarFg.fillAmount = Mathf.Lerp (starProgressBarFg.fillAmount, pct, Time.deltaTime * 6f);
				
				// Once every star is collected the bar fades to clear. The background only fades
				// in that case, and otherwise stays white.
				if (numCollected == CogInnerScript.cNumOfStars)
				{
					targetSpriteColor = Color.clear;
				}
				else
				{
					targetSpriteColor = pct >= 0.33f ? Color.white : new Color(Mathf.Sin (timeElapsedCur * 15) * 0.3f + 0.7f, 0, 0, 1);
				}
				
				starProgressBarFg.color = Color.Lerp (starProgressBarFg.color, targetSpriteColor, Time.deltaTime * 5f);
				starProgressBarBg.color = numCollected == CogInnerScript.cNumOfStars ? Color.Lerp (starProgressBarBg.color, targetSpriteColor, Time.deltaTime * 5f) : Color.white;
				
				for (int i = 0; i < CogInnerScript.cNumOfStars; i++)
				{
					GameObject curFlashObj = CogInnerScript.starSwitchFlashPool[i];
					
					// bail out if star has been collected, or door has been opened and poof'd
					if (curFlashObj == null)
					{
						continue;
					}
					else if (curFlashObj.transform.parent == null)
					{
						continue;
					}
					
					GameObject parentGo = curFlashObj.transform.parent.gameObject;
					
					// A switch's flash shows only during the last third before expiry, and only
					// while its parent switch is not flipped.
					curFlashObj.renderer.enabled = pct < 0.33f && pct > 0 && parentGo != null && !parentGo.GetComponent<SwitchScript>().isFlipped;
					
					curFlashObj.renderer.material.color = new Color(targetSpriteColor.r, targetSpriteColor.g, targetSpriteColor.b, 0.45f);
				}
			}
			
			foreach (Transform t in timerAlertContainer)
			{
				float vibeClrMod = Mathf.Sin(timeElapsedCur * 15) * 0.3f + 0.7f;
				
				// change shield emblem color if in last 1/3 and star is not collected
				targetSpriteColor = pct < 0.33f && pct > 0 && numCollected < CogInnerScript.cNumOfStars ?
					new Color(vibeClrMod, vibeClrMod, vibeClrMod, 1) : Color.clear;
				
				UISprite us = t.GetComponent<UISprite>();
				us.color = Color.Lerp(us.color, targetSpriteColor, Time.deltaTime * 2f);
				
				t.Rotate(Vector3.forward, 6.0f);
			}
		
			// Only collected icons spin, with their particles turning the opposite way.
			// showStarObtained copies this rotation onto each newly lit star.
			for (int index = 0; index < numCollected; index++)
			{
				starIcons[index].transform.Rotate(Vector3.forward, 3.5f, Space.World);
				starIconParticles[index].transform.Rotate(Vector3.forward, -3.5f, Space.World);
			}
					
			// During the rotation tutorials the matching button background pulses between 0.6 and
			// 1.0 brightness. resetCogRotationButtons restores it to white.
			if (cis.getState () == CogInnerScript.LevelState.TutorialRotateAnticlockwise)
			{
				float clrMod = 0.8f + (Mathf.Sin (Time.realtimeSinceStartup * 10f)  * 0.2f);
				
				cogRotateButtonBackgrounds[0].GetComponent<UISprite>().color = new Color(clrMod, clrMod, clrMod, 1f);
			}
			else if (cis.getState () == CogInnerScript.LevelState.TutorialRotateClockwise)
			{
				float clrMod = 0.8f + (Mathf.Sin (Time.realtimeSinceStartup * 10f)  * 0.2f);
				
				cogRotateButtonBackgrounds[1].GetComponent<UISprite>().color = new Color(clrMod, clrMod, clrMod, 1f);	
			}
		}
		else if (cis.getState() == CogInnerScript.LevelState.Active || cis.getState() == CogInnerScript.LevelState.DoorOpening)
		{
			updateTimeAttackLabels();
		}
		
		// `rotationState` of -1 lights the left gradient and 1 lights the right. Any other value
		// fades both toward alpha 0.
		float targetLeftAlpha = CogInnerScript.rotationState == -1 ? cGradientOnAlpha : cGradientOffAlpha;
		float targetRightAlpha = CogInnerScript.rotationState == 1 ? cGradientOnAlpha : cGradientOffAlpha;

		// calculate fade ins
		leftGradientAlpha = Mathf.Lerp(leftGradientAlpha, targetLeftAlpha, Time.deltaTime * 8f);
		gradientLeft.color = new Color(1f, 0.85f, 0f, leftGradientAlpha);

		rightGradientAlpha = Mathf.Lerp(rightGradientAlpha, targetRightAlpha, Time.deltaTime * 8f);
		gradientRight.color = new Color(1f, 0.85f, 0f, rightGradientAlpha);
		
		// The background cogs keep turning during gameplay.
		CogSelectCameraScript.rotateBackgroundCogs(0.15f);
		
		doFramerateCheck();
	}
	
	/// <summary>
	/// Restores the white tint on any rotation button background that still exists, undoing the
	/// tutorial pulse from Update.
	/// </summary>
	public void resetCogRotationButtons()
	{
		for (int index = 0; index < 2; index++)
		{
			if (cogRotateButtonBackgrounds[index])
			{
				cogRotateButtonBackgrounds[index].GetComponent<UISprite>().color = Color.white;
			}
		}
	}
}
