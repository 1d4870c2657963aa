using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the title screen. On first enable it plays a timed intro: a stalk phase lasting
/// stalkAnimDuration seconds, then phase 2 after it and phase 3 1.25 s later. After that it only
/// tweens the logo and buttons in and out. The static fields keep their values across enables.
/// </summary>
public class TitleScreenCameraScript : MonoBehaviour 
{
	private const float stalkAnimDuration = 6f;
	
	/// <summary>
	/// Static, so it stays true for the rest of the process once set. The intro coroutine checks it
	/// so phases 2 and 3 don't run a second time after Update has run them.
	/// </summary>
	private static bool hasUserSkippedIntro = false;

	private static GameObject uiPanel;
	private static UIButtonKeys titleScreenStartButtonUIButtonKeys;
	
	public GameObject safeGirl;
	private GameObject safeGirlStalk;
	
	
	private float sceneStartTime;

	public static TitleScreenCameraScript instance = null;

	public static bool isGoingToOptionsScreen;
	
	private bool isFirstRun = true;
	/// <summary>
	/// Offset from AudioSFX.ThiefHmm. It counts from 0 to 3, so at most three thief sounds play per
	/// visit.
	/// </summary>
	private static int thiefMiscSFXCounter = 0;

	private void Awake()
	{
		instance = this;
		
		uiPanel = GameObject.Find("TitleScreenPanel");
		isFirstRun = true;

		titleScreenStartButtonUIButtonKeys = GameObject.Find("TitleScreenStartButton").GetComponent<UIButtonKeys>();
		safeGirl = GameObject.Find("TitleScreenSafeGirl");
		safeGirlStalk = GameObject.Find("TitleScreenSafeGirlStalkContainer");

		SetupDefaultLocalisation();
			
		// Set up the starting conditions for this scene
		Camera.main.GetComponent<CameraAnimationHelper>().faderTargetAlpha = 1f;
		Camera.main.transform.localPosition = new Vector3(400, -5, 25);
		Camera.main.transform.localEulerAngles = new Vector3(0, 180f, 0);
		
		isGoingToOptionsScreen = false;

		// Outgame BG
		GameObject background = GameObject.Find("GameSceneBg");
		// Background width follows the aspect ratio with a 20% margin. For example, at 16:9 and a
		// z scale of 10, x = 10 * 1.778 * 1.2 ≈ 21.3.
		float ratio = (float)Screen.width / (float)Screen.height;
		background.transform.localScale = new Vector3(background.transform.localScale.z * ratio * 1.2f, 1, background.transform.localScale.z);	

		bool isLanguageChinese = Localization.instance.currentLanguage.Equals("Chinese");
		GameObject calneliaButton = GameObject.Find("TitleScreenCalneliaButton");
		Vector3 position = calneliaButton.transform.localPosition;
		// The Chinese layout hides the Facebook and YouTube buttons, so this button takes a
		// different x.
		position.x = isLanguageChinese ? 154.6f : -66.43584f;
		calneliaButton.transform.localPosition = position;
		
		GameObject.Find("TitleScreenFacebookButton").SetActive(!isLanguageChinese);
		GameObject.Find("TitleScreenYoutubeButton").SetActive(!isLanguageChinese);
		GameObject.Find("TitleScreenLogo").GetComponent<UISprite>().spriteName = isLanguageChinese ? "safeCrackerTitleZh" : "safeCrackerTitle";

		// The panel stays hidden until OnEnable shows it.
		uiPanel.SetActive(false);
	}
	
	private void SetupDefaultLocalisation()
	{
		UILabel label = GameObject.Find("TitleScreenShopButtonLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		label.text = "%cart" + LocalisedString.loc("Shop");

		label = GameObject.Find("TitleScreenOptionsButtonLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		label.text = "%spanner" + LocalisedString.loc("Options");
		
		label = GameObject.Find("TitleScreenStartButtonLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		label.text = LocalisedString.loc("Start") + " >";
	}

	private void OnEnable()
	{
		uiPanel.SetActive(true);
		ToggleButtons(true);
		
		GameObject.Find("BgCogsContainer").transform.position = new Vector3(500f, 500f, 500f);
		
		bool isIAPAvailable = PlatformCommunicator.IsIAPAvailable();

		GameObject shopButton = GameObject.Find("TitleScreenShopButton");
		shopButton.GetComponent<UIButton>().enabled = isIAPAvailable;
		Vector3 position = shopButton.transform.localPosition;
		// Without IAP the shop button is disabled and moved out to x = 2000, and Options takes the
		// shop's freed slot.
		position.x = isIAPAvailable ? -48.77585f : 2000f;
		shopButton.transform.localPosition = position;

		GameObject optionsButton = GameObject.Find("TitleScreenOptionsButton");
		position = optionsButton.transform.localPosition;
		position.x = isIAPAvailable ? 351.4459f : 163.1064f;
		optionsButton.transform.localPosition = position;
		
		if (isIAPAvailable)
		{
			// Counts the deals not yet bought, from 0 to 3. The badge is hidden at 0.
			int numDealsLeft = 0;
			if (!GameSaveManager.hasStarTimerSlowdown()) { numDealsLeft++; }
			if (!GameSaveManager.haveAdvertsBeenDisabled()) { numDealsLeft++; }
			if (!GameSaveManager.isTimeAttackModeUnlocked()) { numDealsLeft++; }

			UILabel flashLabel = GameObject.Find("TitleScreenShopButtonFlashLabel").GetComponent<UILabel>();
			flashLabel.text = " " + numDealsLeft + " ";
			flashLabel.enabled = numDealsLeft > 0;
			
			GameObject.Find("TitleScreenShopButtonFlashBg").GetComponent<UISprite>().enabled = numDealsLeft > 0;
		}

		UICamera.selectedObject = null;
		
		// Runs on every enable, so the music restarts 4 s after each return to this screen.
		StartCoroutine(startMusicWithDelay());
		
		// Only the first enable plays the full intro. Later enables only tween the elements back
		// in, and the girl is left in place when returning from options.
		if (isFirstRun)
		{
			sceneStartTime = Time.time;
			
			// Animate in the scene
			StartCoroutine(startAnimateIn());
		}
		else
		{
			animateIn(!isGoingToOptionsScreen);
		}

		thiefMiscSFXCounter = 0;
	}
	
	private IEnumerator startMusicWithDelay()
	{
		yield return new WaitForSeconds(4f);
		
		MusicControllerScript.instance.playMusic(AudioMusic.MainMenu, false);
	}

	private void OnDisable()
	{		
		ToggleButtons(false);

		titleScreenStartButtonUIButtonKeys.startsSelected = false;

		animateOut(!isGoingToOptionsScreen);
		
		// Makes every later enable take the short animateIn path.
		isFirstRun = false;
	}
	
	/// <summary>
	/// Each later phase checks hasUserSkippedIntro because a skip in Update has already run phases
	/// 2 and 3.
	/// </summary>
	private IEnumerator startAnimateIn()
	{
		// Reset the scene
		GameObject.Find("TitleScreenPanel").transform.localPosition = Vector3.zero;
		
		// Ensure the scene element are in their off-screen start positions
		GameObject curTarget = GameObject.Find("TitleScreenButtonsContainer");
		// Snaps the tweened elements to their start positions so the forward tween in phase 3
		// slides them in from there.
		curTarget.transform.localPosition = curTarget.GetComponent<TweenPosition>().from;
		curTarget = GameObject.Find("TitleScreenLogo");
		curTarget.transform.localPosition = curTarget.GetComponent<TweenPosition>().from;

		safeGirl.audio.volume = 0.15f; // Lower the volume so the music can drown it out a bit
		SFXControllerScript.instance.playSFX(AudioSFX.IntroTipToes, safeGirl.audio, 1f);
		
		yield return new WaitForSeconds(stalkAnimDuration);
		if (!hasUserSkippedIntro)
		{
			startAnimateInPhase2();
		}
		
		yield return new WaitForSeconds(1.25f); // this is how long "swell.aif" lasts
		if (!hasUserSkippedIntro)
		{
			startAnimateInPhase3();
		}
	}
	
	private void startAnimateInPhase2()
	{
		safeGirl.audio.volume = 1f;
		
		GameObject targetIdlePosition = GameObject.Find("TitleScreenSafeGirlIdleContainer");
		TweenPosition tweenPosition = targetIdlePosition.GetComponent<TweenPosition>();
		// A near-instant snap here, unlike the 0.9 s tween in animateIn.
		tweenPosition.duration = 0.005f;
		tweenPosition.Play(true);
		
		// The object is deactivated while it is reparented and its skeleton reset, then
		// reactivated below.
		safeGirl.SetActive(false);
		
		safeGirl.transform.parent = targetIdlePosition.transform;
		safeGirl.transform.localPosition = Vector3.zero;
		safeGirl.transform.localEulerAngles = Vector3.zero;
		safeGirl.transform.localScale = Vector3.one;
		safeGirl.layer = 0; // Default
		
		SkeletonAnimation anim = safeGirl.GetComponent<SkeletonAnimation>();
		// Clears the track and restores the setup pose first, so no pose from the intro animation
		// carries into Idle.
		anim.state.ClearTrack(0);
		anim.skeleton.SetToSetupPose();
		anim.state.SetAnimation(0, "Idle", true);
		
		// Remove the laser energy from her head
		safeGirl.renderer.material.color = Color.white;
		
		safeGirl.SetActive(true);
	}
	
	private void startAnimateInPhase3()
	{
		GameObject.Find("CameraIntro").SetActive(false);
		
		Camera.main.GetComponent<CameraAnimationHelper>().PlayCameraAnimation(CameraAnimationHelper.CameraAnimation.IntroToTitleScreen, false);
		
		CameraAnimationHelper helper = Camera.main.GetComponent<CameraAnimationHelper>();
		helper.faderTargetAlpha = 0f;
		helper.vignetteTargetAlpha = 0.6f;
	}
	
	public void animateIn(bool shouldAnimateSafeGirl = true)
	{
		CameraAnimationHelper helper = Camera.main.GetComponent<CameraAnimationHelper>();
		helper.cameraTargetPosition = new Vector3(400.39f, -4.82f, 25.91f);
		helper.faderTargetAlpha = 0f;
		helper.vignetteTargetAlpha = 0.6f;
		
		safeGirl.SetActive(true);
		
		// Reset the scene
		GameObject.Find("TitleScreenPanel").transform.localPosition = Vector3.zero;
		
		// Animate in the scene elements
		GameObject.Find("TitleScreenLogo").GetComponent<TweenPosition>().Play(true);
		GameObject.Find("TitleScreenButtonsContainer").GetComponent<TweenPosition>().Play(true);
		
		if (shouldAnimateSafeGirl && !isGoingToOptionsScreen)
		{
			GameObject targetIdlePosition = GameObject.Find("TitleScreenSafeGirlIdleContainer");
			TweenPosition tweenPosition = targetIdlePosition.GetComponent<TweenPosition>();
			tweenPosition.duration = 0.9f;
			tweenPosition.Play(true);
		}
	}
	
	private void animateOut(bool shouldAnimateSafeGirl = true)
	{
		GameObject.Find("TitleScreenButtonsContainer").GetComponent<TweenPosition>().Play(false);
		GameObject.Find("TitleScreenLogo").GetComponent<TweenPosition>().Play(false);
		
		if (shouldAnimateSafeGirl && !isGoingToOptionsScreen)
		{
			// Make her amazed/frazzled
			GameObject targetIdlePosition = GameObject.Find("TitleScreenSafeGirlIdleContainer");
			TweenPosition tweenPosition = targetIdlePosition.GetComponent<TweenPosition>();
			tweenPosition.duration = 0.9f;
			tweenPosition.Play(false);
		}
	}

	private void ToggleButtons(bool isEnabled)
	{
		// GameObject.Find skips inactive objects, so buttons hidden for the Chinese layout come
		// back null and are skipped.
		string[] buttons = new string[] { "TitleScreenOptionsButton", "TitleScreenShopButton", "TitleScreenStartButton", "TitleScreenCalneliaButton", "TitleScreenFacebookButton", "TitleScreenYoutubeButton", "TitleScreenQuitButton" };
		foreach(string b in buttons)
		{
			GameObject button = GameObject.Find(b);
			if (button != null)
			{
				button.GetComponent<UIButton>().isEnabled = isEnabled;
			}
		}
	}

	void Update()
	{
		// sceneStartTime is set only on the first run. On later visits this value is already past
		// stalkAnimDuration, so the intro branch is skipped.
		float animTimeSoFar = Time.time - sceneStartTime;
		
		// Animate the laser effect
		if (animTimeSoFar < stalkAnimDuration)
		{
			// Move safe girl's "eyes" which is the position of the emitter thingies
			Vector3 position = safeGirlStalk.transform.localPosition;
			// progress runs from 0 to 1 and x moves from -5 to 5. Intensity peaks at 1 when
			// progress ≈ 0.446, about 2.7 s in, because (0.446 - 0.25) * 8 ≈ π/2.
			float progress = animTimeSoFar / stalkAnimDuration;
			position.x = Mathf.Lerp(-5f, 5f, progress);
			
			float intensity = 0f;
			if (progress > 0.25f && progress < 0.8f)
			{
				intensity = Mathf.Sin((progress - 0.25f) * 8f);
			}
			// Once the intro is skipped, phase 2 has set her back to white.
			if (!hasUserSkippedIntro)
			{
				safeGirl.renderer.material.color = new Color(intensity, intensity, intensity);
			}
			
			safeGirlStalk.transform.localPosition = position;
			
			if (!hasUserSkippedIntro)
			{
				if (Input.touchCount > 0 || Input.GetMouseButton(0))
				{
					// Allow the player to skip only if they've played it once before. 
					// This takes into account playing the game for the first time, then exiting without completing the GetSetMission
					// and then opening the game again when this scene started. This ensures they will see it at least once.
					if (GameSaveManager.getNumOfSessionsPlayed() > 1)
					{
						hasUserSkippedIntro = true;
				
						startAnimateInPhase2();
						startAnimateInPhase3();
					}
				}
			}
		}
		else
		{
			// BEGIN Silly SFX for thief
			if (thiefMiscSFXCounter <= 2)
			{
				// The else branch starts at 6 s, so the sounds fire at 6 s, after 15 s and after
				// 30 s. This relies on ThiefHmm, ThiefAha and ThiefHmmHmm being consecutive.
				if (animTimeSoFar > thiefMiscSFXCounter * 15)
				{
					int sfx = (int)AudioSFX.ThiefHmm + thiefMiscSFXCounter;
					SFXControllerScript.instance.playSFX((AudioSFX)sfx, safeGirl.audio, 1f);
					thiefMiscSFXCounter++;
				}
			}
			// END Silly SFX for thief
		}
		
		// Handle automatically selecting a button when a control is used without one selected
		if (UICamera.selectedObject == null)
		{
			if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0 || Input.GetAxis("InGameHorizontal") != 0)
			{
				UICamera.selectedObject = GameObject.Find("TitleScreenStartButton");
			}
		}
		
		// Fade out the introSpotlight over time the moment the camera starts its motion (which is what the animTimeSoFar variable checks for)
		// Add a slight delay because it takes the spotlight a bit longer to come off
		CameraAnimationHelper helper = Camera.main.GetComponent<CameraAnimationHelper>();
		// Moves a fraction of the remaining distance each frame, about 3 per second, so the
		// spotlight eases toward clear.
		if (animTimeSoFar > stalkAnimDuration)
		{
			helper.introSpotlight.renderer.material.color =
				Color.Lerp(helper.introSpotlight.renderer.material.color, Color.clear, Time.deltaTime * 3f);
		}
		
		// The sway applies only once the camera animation has stopped. x swings 400.4 ± 0.25 with
		// a period of 2π seconds.
		if (!Camera.main.animation.isPlaying)
		{
			// Shake the camera around a bit
			float swayPositionX = 400.4f  + Mathf.Sin(animTimeSoFar) * 0.25f;
			Camera.main.GetComponent<CameraAnimationHelper>().cameraTargetPosition
				= new Vector3(swayPositionX, -4.8f, 25.9f);
		}
		
		updateLaserBeams();
	}

	public void updateLaserBeams()
	{
		// Pulse the laser beams
		Color beamColor = new Color(0.85f + Mathf.Sin(Time.time * 13f) * 0.15f, 0f, 0f);

		// Reddish beams
		GameObject[] beams = GameObject.FindGameObjectsWithTag("FrontendLaserBeam");
		foreach(GameObject go in beams)
		{
			go.renderer.material.color = beamColor;
		}
	}
	
	public void askToPurchaseLevelPack(int levelPackNumber)
	{
		// Any pack above 1 returns without asking.
		if (levelPackNumber > 1)
		{
			return;
		}
		// This is called when the Level Pack GUI Button gets clicked
		SceneLoader.changeCameraScript(SceneLoader.CameraScript.AreYouSureScreen);
		// Relies on the LevelPack*Purchase modes being consecutive: pack 1 maps to
		// LevelPack1Purchase.
		AreYouSureCameraScript.AreYouSureMode newMode = AreYouSureCameraScript.AreYouSureMode.LevelPack1Purchase + levelPackNumber - 1;
		AreYouSureCameraScript.setMode(newMode);
		
		// Save the fact that the user is aware that we're creating transactions for them
		GameSaveManager.setUserHasBeenAskedToPurchaseLevelPack(levelPackNumber);
	}
}
