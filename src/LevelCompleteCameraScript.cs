/*
 * Runs the level-complete screen. Enabling it shows the panel and then either diverts once to a
 * time-attack purchase prompt or calls animateIn. animateIn fills labels from the current cog's
 * state, counts collected stars, rewinds tweens, checks for a newly unlocked level, may show an
 * advert, and starts a coroutine that later slides in the info label and footer. Update then
 * reveals stars one by one, or in time-attack levels rolls the time label up to
 * timeAttackTimeAchieved, while spinning the flares and cogs. Disabling tweens everything out and
 * may show one tip from a rotating sequence. The public static flags and totalStarsBefore are read
 * here but never set, so they must hold this level's result before enabling.
 */
using UnityEngine;
using System;
using System.Collections;

public class LevelCompleteCameraScript : MonoBehaviour
{
	/// <summary>
	/// Each Awake overwrites this, so the most recently awoken instance wins.
	/// </summary>
	public static LevelCompleteCameraScript instance = null;
	private const float timeAttackCountupTime = 2f;
	
	/// <summary>
	/// Advert cadence by screen view count: every 6th view shows an interstitial, otherwise every
	/// 5th shows a popup. View 30 gets the interstitial because it is checked first.
	/// </summary>
	private const int cFrequencyOfInterstitialAdvertViews = 6;
	private const int cFrequencyOfPopupAdvertViews = 5;
	
	private static GameObject uiPanel;
	private static GameObject[] starFlares;
	private static float starFlaresTargetScale;
	private static UILabel timeLabel;
	
	private int numOfStarsCollected;
	
	private int starAnimIndex;
	private float sceneStartTime;
	
	/// <summary>
	/// Per instance, unlike the static view counter. Starting at -1 means the first qualifying call
	/// raises it to 0 and shows nothing.
	/// </summary>
	private int userInformationPopupCounter = -1;
	
	/// <summary>
	/// Static and never reset here, so it counts views for as long as the class stays loaded.
	/// </summary>
	private static int screenViewCountThisSession = 0;
	
	public static float timeAttackTimeAchieved = 0;
	
	public static bool didJustUnlockTimeAttack = false;
	public static bool didJustBeatTargetTime = false;
	public static bool didJustBeatTargetTimeForFirstTime = false;
	public static bool didntBeatTargetTime = false;
	public static int totalStarsBefore = 0;
	
	private static bool didJustUnlockANewLevel = false;
	private bool ballGuyHasBeenPosed = false;
	
	private bool timeAttackSellScreenShown = false;
	private static int numOfTimesRetryButtonHasBeenPressedThisSession = 0;
	
	// Functions
	void Awake()
	{
		instance = this;

		uiPanel = GameObject.Find("LevelCompletePanel");
		
		SetupDefaultLocalisation();
		
		starFlares = new GameObject[2];
		starFlares[0] = GameObject.Find("LevelCompleteStarFlareA");
		starFlares[1] = GameObject.Find("LevelCompleteStarFlareB");
		
		timeLabel = GameObject.Find("LevelCompleteTimeLabel").GetComponent<UILabel>();	
		
		// Although static, this is reset on every Awake, so retries are counted only since the
		// component last awoke.
		numOfTimesRetryButtonHasBeenPressedThisSession = 0;
		
		// Cleared only here, so the time-attack purchase prompt can appear at most once per Awake.
		timeAttackSellScreenShown = false;
		
		// Hidden until OnEnable reactivates it, so the panel shows only while the component is
		// enabled.
		uiPanel.SetActive(false);	
	}
		
	// assume english
	private void SetupDefaultLocalisation()
	{
		UILabel label;	
		
		label = GameObject.Find("LevelCompleteIAPLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		label.text = "%cart " + LocalisedString.loc("Remove Adverts");
		
		label = GameObject.Find("LevelCompleteNextCogLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		label.text = LocalisedString.loc("Next Level") + " >";
		
		label = GameObject.Find("MenuButtonLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		label.text = "%quit" + LocalisedString.loc("Menu");

		label = GameObject.Find("RetryButtonLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		label.text = "%restart" + LocalisedString.loc("Retry");

		
		label = GameObject.Find("LevelCompleteInfoLabel").GetComponent<UILabel>();
		label.font = LocalisedString.lightFont;
		
		label = GameObject.Find("LevelCompleteLevelNumLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		
		label = GameObject.Find("LevelCompleteTimeTargetLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
	}
		
	void OnEnable()
	{
		uiPanel.SetActive(true);
		
		ToggleButtons(true);
		
		sceneStartTime = Time.time;
		
		UICamera.selectedObject = null;
		
		bool iapAvailable = PlatformCommunicator.IsIAPAvailable() && !GameSaveManager.haveAdvertsBeenDisabled();
		GameObject iapButton = GameObject.Find("LevelCompleteIAPButton");
		UIButton iapUIButtonComp = iapButton.GetComponent<UIButton>();
		
		iapUIButtonComp.enabled = iapAvailable;		
		Vector3 iapPos = iapButton.transform.localPosition;
		// The button is moved out to x 1500 instead of being deactivated. This keeps it active, so
		// GameObject.Find in ToggleButtons can still reach it.
		iapPos.x = (iapAvailable) ? 0.56f : 1500;
		iapButton.transform.localPosition = iapPos;
		
		UISprite iapSprite = GameObject.Find("LevelCompleteIAPButtonFlashBg").GetComponent<UISprite> ();
		UILabel iapLabel = GameObject.Find("LevelCompleteIAPButtonFlashLabel").GetComponent<UILabel> ();
		iapSprite.enabled = false;
		iapLabel.enabled = false;
		
		if (iapAvailable)
		{
			string price = PlatformCommunicator.GetProductPrice("org.calnelia.safecracker.removeads");
			// The price badge and its background appear only when a non-empty price string came
			// back.
			if (!price.Equals(string.Empty))
			{
				iapLabel.text = price;
				iapLabel.enabled = true;
				iapSprite.enabled = true;
			}
		}
		
		// Diverting skips animateIn, so stars and the ball guy are not set up on this enable.
		// Setting the flag stops the prompt from repeating when the screen is enabled again
		// afterwards.
		if (didJustUnlockTimeAttack && !timeAttackSellScreenShown && PlatformCommunicator.IsIAPAvailable() && !GameSaveManager.isTimeAttackModeUnlocked())
		{		
			timeAttackSellScreenShown = true;
			
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.AreYouSureScreen);
			AreYouSureCameraScript.setMode(AreYouSureCameraScript.AreYouSureMode.TimeAttackPurchase);
		}	
		
		else
		{		
			// show the balls again
			CogGameplayCameraScript.ballGuyCamera.SetActive(true);		
			CogGameplayCameraScript.ballGuy.GetComponent<TweenPosition>().Play(true);
			
			didJustUnlockANewLevel = false;
			ballGuyHasBeenPosed = false;
			
			animateIn();	
		}
	}

	void OnDisable()
	{
		ToggleButtons(false);
		
		animateOut();
		
		presentUserWithInformationPopup();
	}
	
	void animateIn()
	{
		// move camera		
		CameraAnimationHelper camHelper = Camera.main.GetComponent<CameraAnimationHelper>();		
		camHelper.cameraTargetPosition = new Vector3(0,0,27.7f);
		camHelper.faderTargetAlpha = 0.5f;
		camHelper.vignetteTargetAlpha = 1f;
		
		// move panel
		GameObject panel = GameObject.Find("LevelCompletePanel");
		panel.transform.localPosition = Vector3.zero;
		
		// label for the next cog button		
		bool isAnotherCogInThisGroup = CogGameplayCameraScript.currentCog < LockSelectCameraScript.cNumOfCogsPerLock[CogGameplayCameraScript.currentLock]-1;
		UILabel label = GameObject.Find("LevelCompleteNextCogLabel").GetComponent<UILabel>();
		if (isAnotherCogInThisGroup)
		{
			bool nextCogIsUnlocked = GameSaveManager.isCogUnlocked(CogGameplayCameraScript.currentLock, CogGameplayCameraScript.currentCog+1);
			if (nextCogIsUnlocked)
			{
				label.text = LocalisedString.loc("Next Cog") + " >";
			}
			else
			{
				label.text = LocalisedString.loc("Next") + " >";
			}
		}
		else
		{
			label.text = LocalisedString.loc("Finish Section") + " >";
		}
		
		CogInnerScript cis = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>(); 
		
		// Starts at zero; Update rolls it up to the achieved time.
		timeLabel.text = CogGameplayCameraScript.getFormattedTime(0);
		timeLabel.enabled = cis.isTimeAttackEnabled;
		
		UILabel ttLabel = GameObject.Find("LevelCompleteTimeTargetLabel").GetComponent<UILabel>();
		if (cis.isTimeAttackEnabled)
		{
			float targetTime = LevelInfoScript.levelInfo[CogGameplayCameraScript.currentLock,CogGameplayCameraScript.currentCog,(int)LevelInfoScript.LevelInfoOrder.TimeTargetTime];			
			ttLabel.text = LocalisedString.loc("Target") + ":" + CogGameplayCameraScript.getFormattedTime(targetTime);
		}
		ttLabel.enabled = cis.isTimeAttackEnabled;
		
		UISprite ttIcon = GameObject.Find("LevelCompleteTimeIcon").GetComponent<UISprite>();
		ttIcon.enabled = cis.isTimeAttackEnabled;
		ttIcon.spriteName = "bigTimeTrophyHollow";
		
		// stars
		starAnimIndex = 0;
		numOfStarsCollected = 0;		
		// Stars show as outlines only outside time attack, and Update swaps collected ones to
		// filled sprites. Counting here sets how many stars Update reveals.
		for (int i = 0; i < CogInnerScript.cNumOfStars; ++i)
		{
			UISprite star = GameObject.Find("LevelCompleteStar" + i).GetComponent<UISprite>();
			star.spriteName = "bigStarOutline";
			star.enabled = !cis.isTimeAttackEnabled;
			
			if (cis.starStates[i] == CogInnerScript.StarState.Collected)
			{
				numOfStarsCollected++;
			}
		}
		
		// Flares start at zero size, and Update eases them toward starFlaresTargetScale.
		starFlaresTargetScale = 0;
		for (int i = 0; i < 2; ++i)
		{
			starFlares[i].transform.localScale = new Vector3(0,0,1);
		}
		
		// speech bubble
		GameObject speechBubble = GameObject.Find("LevelCompleteSpeechBubbleContainer");
		TweenPosition speechBubblePos = speechBubble.GetComponent<TweenPosition>();
		TweenScale speechBubbleScale = speechBubble.GetComponent<TweenScale>();
		
		// Snapping to the tweens' from values lets them replay from the start each time the screen
		// opens.
		speechBubble.transform.localPosition = speechBubblePos.from;
		speechBubble.transform.localScale = speechBubbleScale.from;
		speechBubblePos.delay = 0.5f;
		speechBubbleScale.delay = 0.5f;		
		
		speechBubblePos.Play(true);
		speechBubbleScale.Play(true);
		
		// ball guy
		SkeletonAnimation animation = CogGameplayCameraScript.ballGuy.GetComponent<SkeletonAnimation>();

		animation.state.ClearTrack(0);		
		// Produces names like 0 Stars, 1 Star or 2 Star, looping for two or more stars. A
		// TimeScale of 0 holds the pose until Update sets it to 1.
		string animationName = numOfStarsCollected + " Star";
		if (numOfStarsCollected == 0)
		{
			animationName += "s";	
		}
		
		animation.state.SetAnimation(0, animationName, numOfStarsCollected >= 2);
		animation.skeleton.SetToSetupPose();
		animation.state.TimeScale = 0f;
		
		// label
		string completeString = LocalisedString.loc("Level %i complete!");
		// Lock 0 and cog 2 give 1-3, because both are shown one-based.
		completeString = completeString.Replace("%i", string.Empty + (CogGameplayCameraScript.currentLock+1) + "-" + (CogGameplayCameraScript.currentCog+1));
		GameObject.Find("LevelCompleteLevelNumLabel").GetComponent<UILabel>().text = completeString;
		
		// info label		
		GameObject infoLabel = GameObject.Find("LevelCompleteInfoLabelContainer");
		infoLabel.transform.localPosition = infoLabel.GetComponent<TweenPosition>().from;

		UILabel infoTextLabel = GameObject.Find("LevelCompleteInfoLabel").GetComponent<UILabel>();
		// The messages take priority in this order: time attack unlocked, then target first
		// beaten, then target missed. Only when none applies is the new-level check made.
		infoTextLabel.enabled = (didJustUnlockTimeAttack ||  didJustBeatTargetTimeForFirstTime || didntBeatTargetTime);
		if (didJustUnlockTimeAttack)
		{
			infoTextLabel.text = "%time " + LocalisedString.loc("Time attack unlocked for Layer %i").Replace("%i", string.Empty + (CogGameplayCameraScript.currentLock+1));
		}
		else if (didJustBeatTargetTimeForFirstTime)
		{			
			infoTextLabel.text = "%hollowtime " + LocalisedString.loc("You beat the target time!");
		}
		else if (didntBeatTargetTime)
		{			
			infoTextLabel.text = "%CROSS " + LocalisedString.loc("You didn't beat the target time");
		}
		else
		{
			// has this level unlocked some new levels
			int totalStars = GameSaveManager.getTotalStarsObtained();
			int oldStars = totalStarsBefore;
			
			for (int i = 0; i < LockSelectCameraScript.cNumOfWorlds; ++i)
			{
				for (int j = 0; j < LockSelectCameraScript.cNumOfCogsPerLock[i]; ++j)
				{
					int cogUnlockStarRequired = (int)(LevelInfoScript.levelInfo[i,j,(int)LevelInfoScript.LevelInfoOrder.StarsRequiredToUnlock]);
					if (cogUnlockStarRequired > oldStars && cogUnlockStarRequired <= totalStars)
					{
						infoTextLabel.enabled = true;
						infoTextLabel.text = "%cog " + LocalisedString.loc("You unlocked a new level!");
						didJustUnlockANewLevel = true;
						break;	
					}
				}
				if (didJustUnlockANewLevel)
				{
					break;	
				}
			}
		}
		
		GameObject.Find("LevelCompleteInfoLabelParticles").GetComponent<ParticleSystem>().Stop();
		GameObject.Find("LevelCompleteTimeIconParticles").GetComponent<ParticleSystem>().Stop();
		
		// footer
		GameObject footer = GameObject.Find("LevelCompleteFooterContainer");
		footer.transform.localPosition = footer.GetComponent<TweenPosition>().from;
		
		StartCoroutine(animateInFooter(numOfStarsCollected));
		
		// The count is raised before the advert check, so the first view is 1 and shows no advert.
		screenViewCountThisSession++;
		
		if (!GameSaveManager.haveAdvertsBeenDisabled())
		{
			if (screenViewCountThisSession % cFrequencyOfInterstitialAdvertViews == 0)
			{
				PlatformCommunicator.ShowInterstitialAdvert();
			}
			else if (screenViewCountThisSession % cFrequencyOfPopupAdvertViews == 0)
			{
				PlatformCommunicator.ShowPopupAdvert();
			}
		}
	}
	
	IEnumerator animateInFooter(int starCount)
	{
		// The delay of 1.2 s plus 0.3 s per star waits until after the last star reveal in Update,
		// which happens at 0.9 + 0.3i s. Time attack uses a fixed 2.25 s to clear the 2 second
		// roll.
		float delay = 1.2f + starCount*0.3f;
		CogInnerScript cis = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();
		if (cis.isTimeAttackEnabled)
		{
			delay = 1.2f + 1.05f;
		}
		
		yield return new WaitForSeconds(delay);
	
		// The info label slides in only when it has a message. After 0.7 s, a first target beat
		// swaps the hollow trophy marker for the filled one.
		if (didJustBeatTargetTimeForFirstTime || didntBeatTargetTime || didJustUnlockTimeAttack || didJustUnlockANewLevel)
		{
			GameObject infoLabel = GameObject.Find("LevelCompleteInfoLabelContainer");
			// GameObject.Find returns null for inactive objects; the Unity bool conversion guards
			// against that here.
			if (infoLabel)
			{
				infoLabel.GetComponent<TweenPosition>().Play(true);				
			}

			yield return new WaitForSeconds(0.7f);			

			if (didJustBeatTargetTimeForFirstTime)
			{
				UILabel infoTextLabel = GameObject.Find("LevelCompleteInfoLabel").GetComponent<UILabel>();
				infoTextLabel.text = infoTextLabel.text.Replace("%hollowtime", "%time");
				GameObject.Find("LevelCompleteInfoLabelParticles").GetComponent<ParticleSystem>().Play();
			}
			
			yield return new WaitForSeconds(0.35f);
		}
		
		GameObject.Find("LevelCompleteFooterContainer").GetComponent<TweenPosition>().Play(true);
	}
	
	public void animateOut()
	{
		GameObject.Find("LevelCompleteFooterContainer").GetComponent<TweenPosition>().Play(false);
		GameObject.Find("LevelCompleteInfoLabelContainer").GetComponent<TweenPosition>().Play(false);
		
		GameObject speechBubble = GameObject.Find("LevelCompleteSpeechBubbleContainer");
		TweenPosition speechBubblePos = speechBubble.GetComponent<TweenPosition>();
		// Zeroing the delays starts the exit at once. animateIn puts the 0.5 s delays back.
		speechBubblePos.delay = 0;
		speechBubblePos.Play(false);
		
		TweenScale speechBubbleScale = speechBubble.GetComponent<TweenScale>();
		speechBubbleScale.delay = 0;
		speechBubbleScale.Play(false);
	}
	
	private void presentUserWithInformationPopup()
	{
		// Acts only when the view count is a multiple of 3. That count was raised in animateIn
		// before this runs from OnDisable.
		if (screenViewCountThisSession % 3 != 0)
		{
			return;
		}
		
		// Counter 1 shows a tip and 2 asks for a rating. From 3 on, the checks are separate ifs,
		// so a step whose condition fails adds one and the next check runs in the same call. For
		// example, at 3 with adverts disabled, the call moves on to 4.
		userInformationPopupCounter++;
		
		if (userInformationPopupCounter == 1)
		{
			PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Did you know?"),
				LocalisedString.loc("You can swap between touch and tilt controls in the pause menu."), 
				LocalisedString.loc("Ok"));	
		}
		
		
		else if (userInformationPopupCounter == 2)
		{
			if (!GameSaveManager.hasRatingBeenAskedFor())
			{
				GameSaveManager.setHasRatingBeenAskedFor();
				
				PlatformCommunicator.AskUserForRating();
			}
			else
			{
				// With the rating already asked, this moves to 3, which is tested straight after
				// instead of leaving this call empty.
				userInformationPopupCounter++;
			}
		}
		
		if (userInformationPopupCounter == 3)
		{
			if (!GameSaveManager.haveAdvertsBeenDisabled())
			{
				PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Did you know?"),
					LocalisedString.loc("You can disable advertising in the Shop screen."), 
					LocalisedString.loc("Ok"));	
			}
			else
			{
				userInformationPopupCounter++;	
			}
		}
		
		if (userInformationPopupCounter == 4)
		{
			if (!PlatformCommunicator.getIsPremiumVersion() && !GameSaveManager.hasStarTimerSlowdown())
			{				
				PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Did you know?"),
					LocalisedString.loc("Star Timer Slowdown makes getting 3-stars easier. Activate it from the Shop screen."), 
					LocalisedString.loc("Ok"));	
			}
			else
			{
				userInformationPopupCounter++;	
			}
		}
		
		if (userInformationPopupCounter == 5)
		{
			if (PlatformCommunicator.IsIAPAvailable() && PlatformCommunicator.IsRestoreIAPAvailable())
			{
				PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Did you know?"),
					LocalisedString.loc("If you've previously purchased unlocks on a different device, you can restore them from the Shop screen."), 
					LocalisedString.loc("Ok"));	
			}
			else
			{
				userInformationPopupCounter++;	
			}
		}
		
		if (userInformationPopupCounter == 6)
		{
			if (PlatformCommunicator.IsIAPAvailable() && !GameSaveManager.areAllLocksInstantUnlocked())
			{
				PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Did you know?"),
					LocalisedString.loc("Don't want to collect stars? You can instantly unlock all levels on the blueprint screen."), 
					LocalisedString.loc("Ok"));	
			}
			else
			{
				userInformationPopupCounter++;	
			}
		}
		
		if (userInformationPopupCounter == 7)
		{
			if (!GameSaveManager.isVaultUnlocked())
			{
				PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Did you know?"),
					LocalisedString.loc("Get every star in the game to unlock the vault and the mystery prize hidden within!"), 
					LocalisedString.loc("Ok"));
			}
			else
			{
				userInformationPopupCounter++;	
			}
		}
		
		if (userInformationPopupCounter == 8)
		{
			if (PlatformCommunicator.IsIAPAvailable() && !GameSaveManager.isVaultUnlocked())
			{
				PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Did you know?"),
					LocalisedString.loc("Can't wait to see what prize awaits in the vault? Unlock it now from the blueprint screen!"), 
					LocalisedString.loc("Ok"));
			}
			else
			{
				userInformationPopupCounter++;	
			}
		}
		
		if (userInformationPopupCounter == 9)
		{
			if (PlatformCommunicator.AreLeaderboardsAvailable())
			{
				PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Did you know?"),
					LocalisedString.loc("Your star count and best times are saved to leaderboards. See your scores from the options menu."), 
					LocalisedString.loc("Ok"));
			}
			else
			{
				userInformationPopupCounter++;	
			}
		}
		
		if (userInformationPopupCounter == 10)
		{
			PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Did you know?"),
				LocalisedString.loc("Using Fullscreen Touch or Tilt control methods allows you to rotate the level before pressing Start..."), 
				LocalisedString.loc("Ok"));	
		}
		
		if (userInformationPopupCounter == 11)
		{
			if (PlatformCommunicator.AreAchievementsAvailable())
			{
				PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Did you know?"),
					LocalisedString.loc("Can you collect all the achievements? See the full list from the options menu."), 
					LocalisedString.loc("Ok"));
				
				// Both branches return to 0, so the next qualifying call moves to 1 and the cycle
				// starts again.
				userInformationPopupCounter = 0;
			}
			else
			{
				userInformationPopupCounter = 0;	
			}					
		}
	}
	
	public void userClickedRetry()
	{
		numOfTimesRetryButtonHasBeenPressedThisSession++;

		// check if we should present the star timer slowdown screen
		bool isIapAvailable = PlatformCommunicator.IsIAPAvailable();
		bool hasStarTimerSlowdown = GameSaveManager.hasStarTimerSlowdown();
		
		// Every third retry with IAP available and no slowdown owned opens the slowdown purchase
		// prompt instead of restarting the level.
		if (false == hasStarTimerSlowdown && isIapAvailable &&
			numOfTimesRetryButtonHasBeenPressedThisSession % 3 == 0)
		{
			CogGameplayCameraScript.ballGuy.GetComponent<TweenPosition>().Play(false);
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.AreYouSureScreen);
			AreYouSureCameraScript.setMode(AreYouSureCameraScript.AreYouSureMode.StarTimerSlowdownPurchase);
			return;
		}	

		// ok, retry as normal then
		CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>().resetCogForNewGame();		
		SceneLoader.changeCameraScript(SceneLoader.CameraScript.CogGameplay);
	}
	
	private void ToggleButtons(bool isEnabled)
	{
		// All four buttons must be active objects, because GameObject.Find skips inactive ones.
		string[] buttonNames = {		
			"LevelCompleteNextCogButton",			
			"MenuButton",
			"RetryButton",
			"LevelCompleteIAPButton"
		};
		
		foreach (string buttonName in buttonNames)
		{
			GameObject btn = GameObject.Find(buttonName);
			btn.GetComponent<UIButton>().isEnabled = isEnabled;
		}
	}
	
	void Update()
	{
		float timeSinceStart = Time.time-sceneStartTime;
		
		if (UICamera.selectedObject == null)
		{
			// Any directional input while nothing is selected focuses the next-level button for
			// keyboard or pad navigation.
			if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0 || Input.GetAxis("InGameHorizontal") != 0)
			{					
				UICamera.selectedObject = GameObject.Find("LevelCompleteNextCogButton");
			}
		}
		
		if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton7))
		{
			GUIButtonActionScript.ForceClick("LevelCompleteMenu");
		}
		
		CogInnerScript cis = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();
		
		if (!cis.isTimeAttackEnabled)
		{		
		
			for (int i = 0; i < CogInnerScript.cNumOfStars; ++i)
			{
				// Star i is due at 0.9 + 0.3i seconds: 0.9, 1.2 and 1.5. starAnimIndex moves on
				// only after a reveal, so the stars appear in order.
				bool counterIsAtCurrentStar = (starAnimIndex == i && timeSinceStart > 0.9f+i*0.3f);
				
				if (!ballGuyHasBeenPosed && counterIsAtCurrentStar)
				{
					// The ball guy's animation and voice start with the last collected star, or at
					// star 0's time when none were collected.
					if (numOfStarsCollected == 0 || i == numOfStarsCollected-1)
					{						
						SkeletonAnimation animation = CogGameplayCameraScript.ballGuy.GetComponent<SkeletonAnimation>();
						animation.state.TimeScale = 1f;						
						
						// Relies on the star sound values sitting in order from Nano0Stars, one
						// for each star count from 0 to 3.
						int soundId = (int)AudioSFX.Nano0Stars + numOfStarsCollected;
						SFXControllerScript.instance.playSFX((AudioSFX)soundId, CogGameplayCameraScript.ballGuy.audio, 1f);
						
						MusicControllerScript.instance.playMusic(AudioMusic.InGame, false);
						
						ballGuyHasBeenPosed = true;
					}
				}
				
				if (numOfStarsCollected >= i+1)
				{
					if (counterIsAtCurrentStar)
					{
						GameObject star = GameObject.Find("LevelCompleteStar" + i);			
						star.GetComponent<UISprite>().spriteName = "bigStar";
						
						TweenScale scaleTween = star.GetComponent<TweenScale>();								
						scaleTween.Reset();
						scaleTween.Play(true);
						
						// The flare target grows with each star: 1.25, 2.25, 3.25.
						starFlaresTargetScale = i*1f + 1.25f;					

						// Pitch rises per star: 0.95, 1.0, 1.05.
						SFXControllerScript.instance.playSFX(AudioSFX.StarGained, star.audio, 0.95f+(0.05f*i));
						
						GameObject.Find("LevelCompleteStarParticles" + i).GetComponent<ParticleSystem>().Play();
						
						starAnimIndex++;
					}
				}
				else
				{
					// Stops at the first uncollected star; the stars are assumed to be collected
					// in index order.
					break;
				}
			}
		}
		else
		{
			// 2 secs roll for the time attack thingummy		
			float timeRolledUp = 0;
			
			// The first frame past 2 seconds still rolls, with Lerp clamped, so the label ends on the
			// achieved time.
			if (timeSinceStart - Time.deltaTime <= timeAttackCountupTime)
			{
				// For an achieved time of 30 s, the label shows 15 s at 1 s. It turns red once the
				// rolled value passes the target.
				timeRolledUp = Mathf.Lerp(0, timeAttackTimeAchieved, timeSinceStart/timeAttackCountupTime);
				timeLabel.text = CogGameplayCameraScript.getFormattedTime(timeRolledUp);				
				float targetTime = LevelInfoScript.levelInfo[CogGameplayCameraScript.currentLock,CogGameplayCameraScript.currentCog,(int)LevelInfoScript.LevelInfoOrder.TimeTargetTime];
				timeLabel.color = timeRolledUp <= targetTime ? Color.white : Color.red;
			}			
			else if (starAnimIndex == 0)
			{
				starAnimIndex = 1;
				GameObject ttIcon = GameObject.Find("LevelCompleteTimeIcon");
				
				if (didJustBeatTargetTime)
				{
					ttIcon.GetComponent<UISprite>().spriteName = "bigTimeTrophy";
					ttIcon.GetComponent<TweenScale>().Play(true);					
					
					GameObject.Find("LevelCompleteTimeIconParticles").GetComponent<ParticleSystem>().Play();
					starFlaresTargetScale = 3.25f;
					
					SFXControllerScript.instance.playSFX(AudioSFX.StarGained, ttIcon.audio, 1f);
				}
				else
				{
					// no trophies		
					SFXControllerScript.instance.playSFX(AudioSFX.StarMissed, ttIcon.audio, 1f);
				}
			}
		}
		
		// The flares spin a fixed angle each frame, in opposite directions, with the second eased
		// to 0.8 of the target size.
		Vector3 starFlaresTargetScaleVec = new Vector3(starFlaresTargetScale, starFlaresTargetScale, 1);		
		starFlares[0].transform.Rotate(Vector3.forward, 0.25f, Space.World);
		starFlares[0].transform.localScale = Vector3.Lerp(starFlares[0].transform.localScale, starFlaresTargetScaleVec, Time.deltaTime*5f);		
		
		starFlares[1].transform.Rotate(Vector3.forward, -0.3f, Space.World);
		starFlares[1].transform.localScale = Vector3.Lerp(starFlares[1].transform.localScale, starFlaresTargetScaleVec*0.8f, Time.deltaTime*5f);
		
		int cogInFocus = CogGameplayCameraScript.currentCog;
		CogSelectCameraScript.levelCogs[cogInFocus].transform.Rotate(Vector3.forward, 0.2f, Space.World);
		
		// rotate the rest of the levels around
		for (int i = 0; i < LockSelectCameraScript.cNumOfCogsPerLock[CogGameplayCameraScript.currentLock]; ++i)
		{
			if (i != cogInFocus)
			{
				// Direction alternates with the parity of the index sum, so neighbouring cogs turn
				// opposite ways.
				bool isEven = (i+cogInFocus)%2==0;
				float rotateAmt = isEven ? 0.2f : -0.2f;
				CogSelectCameraScript.levelCogs[i].transform.Rotate(Vector3.forward, rotateAmt, Space.World);
			}
		}
		
		// also randomly rotate the background cogs	
		CogSelectCameraScript.rotateBackgroundCogs(0.15f);
	}
}
