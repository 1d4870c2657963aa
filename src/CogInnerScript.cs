using UnityEngine;
using System.Collections;

/// <summary>
/// Runs one level inside a cog. It moves through the states below, applies rotation input, tracks
/// star time, and on completion saves progress and reports achievements and scores.
/// </summary>
public class CogInnerScript : MonoBehaviour
{

	/* 
	 * Constants
	 */
	public const int cNumOfStars = 3;
	private const int cMaxNumOfMultiballs = 16;
	private const float maxRotationSpeed = 150.0f;
	private const float rotationFriction = 0.8f;
	
	public enum StarState
	{
		NotCollected = 0,
		Collected,
		Expired
	}
	
	public enum LevelState
	{
		Inactive = 0,
		
		WaitingForSpawn,
		
		// Hold RA to continue
		TutorialRotateAnticlockwise,
		
		// Hold RC to continue
		TutorialRotateClockwise,
		
		Active,
		
		// Go to BallJumpingOut
		DoorOpening,
		
		// Go to Completed
		BallJumpingOut,
		
		Completed
	}

	public enum InputType
	{
		Buttons = 0,		// left/right buttons
		FullscreenButtons,	// fullscreen left/right buttons
		Tilt				// tilt/whatever
	}
	
	public const float cPlayAreaHeight = 0.5f;
	
	private int currentLock;
	private int currentCog;
	private LevelState levelState;

	public float lastLevelStateChangeTime;
	private float gameStartTime;
	private float gameFinishTime;
	
	private float timeUntilNextMultiballSpawn = 1E12f;
	private float timeBetweenMultiballSpawns = 0.25f;
	
	public StarState[] starStates = new StarState[cNumOfStars];
	public float starExpiryTime;
	
	public bool isTimeAttackEnabled;
	
	private float rotationStep = 25.0f;
	private float rotationSpeed;
	
	public int currentSwitchLevel = 1;
	
	public static bool[] rotateButtonPressed;
	
	public static InputType inputType;
	
	/// <summary>
	/// -1 means left and 1 means right. It is rewritten every frame by handlePlayerInput.
	/// </summary>
	public static int rotationState = 0; // 0 = no rotation, -1 = left, 1 = right; this int is set every frame

	public enum SwitchFlashState
	{
		Active = 0,
		Inactive,
	}
	
	/// <summary>
	/// Both the pool size and the arrays are static, so all instances share the same flashes.
	/// </summary>
	public static int cMaxSwitchFlashes = 30; // can only process flashes for X number of switches at a time
	public static GameObject[] switchFlashPool;
	public static SwitchFlashState[] switchFlashPoolState;
	public static GameObject[] starSwitchFlashPool;
	
	private static int cMaxParticles = 3; // can process 3 particle bursts at once
	private static GameObject[] particlesPool;
	
	public int numOfStarSwitchesInCurrentLevel;
	
	private int expiredSFXStage;
	
	private Light2D doorConeLightScript;
	private GameObject[] floorCogs;
	private GameObject floorGlass;
	private GameObject cogDoorTop;
	
	private float tutorialButtonHoldTime;
	
	private Color laserCameraBgColour = new Color(1.0f, 0.35f, 0.35f, 0.0f);
	private Color defaultCameraBgColour;
	
	void Awake()
	{
		defaultCameraBgColour = Camera.main.camera.backgroundColor;
		
		if (rotateButtonPressed == null)
			rotateButtonPressed = new bool[2];
		
		changeState(LevelState.Inactive);
	}
	
	void OnEnable()
	{
		inputType = GameSaveManager.getControlMethod();
		setupSwitchFlashPool();
		setupParticlesPool();
	}
	
	void OnDisable()
	{
		changeState(LevelState.Inactive);
	}
	
	private static void setupSwitchFlashPool()
	{
		if (switchFlashPool == null)
			switchFlashPool = new GameObject[cMaxSwitchFlashes];
		
		if (switchFlashPoolState == null)
			switchFlashPoolState = new SwitchFlashState[cMaxSwitchFlashes];
		
		if (starSwitchFlashPool == null)
			starSwitchFlashPool = new GameObject[CogInnerScript.cNumOfStars];
		
		GameObject flashHelper = GameObject.Find("SwitchFlashHelper");
		
		// An object already found by its pool name is taken as existing and is not recreated. This
		// keeps repeated enables from duplicating flashes.
		for (int i = 0; i < cMaxSwitchFlashes; i ++)
		{
			if (GameObject.Find("SwitchFlash" + i))
				continue;
			
			switchFlashPool[i] = Instantiate(flashHelper) as GameObject;
			switchFlashPool[i].name = "SwitchFlash" + i;
			switchFlashPool[i].renderer.enabled = false;
			switchFlashPoolState[i] = SwitchFlashState.Inactive;
		}
		
		for (int i = 0; i < CogInnerScript.cNumOfStars; i ++)
		{
			if (GameObject.Find("StarSwitchFlash" + i))
				continue;
			
			starSwitchFlashPool[i] = Instantiate(flashHelper) as GameObject;
			starSwitchFlashPool[i].name = "StarSwitchFlash" + i;
			// Star switch flashes are tinted red to set them apart from normal switch flashes.
			starSwitchFlashPool[i].renderer.material.color = Color.red;
			starSwitchFlashPool[i].renderer.enabled = false;
		}
	}
	
	private static void setupParticlesPool()
	{
		if (particlesPool == null)
			particlesPool = new GameObject[cMaxParticles];
		
		GameObject particleHelper = GameObject.Find("StarParticlesHelper");
		
		for (int i = 0; i < cMaxParticles; i++)
		{
			if (GameObject.Find("Particles" + i))
				continue;
			
			particlesPool[i] = Instantiate(particleHelper) as GameObject;
			particlesPool[i].name = "Particles" + i;
			particlesPool[i].particleSystem.Stop();
		}
	}
	
	public static void addStarParticles(GameObject starSwitch)
	{
		setupParticlesPool();
		
		// search for an available particle system
		for (int i = 0; i < cMaxParticles; i++)
		{
			// If all three systems are still playing, this burst is dropped.
			if (!particlesPool[i].particleSystem.isStopped)
				continue; // it's in use, continue the search
			
			// put the particles onto the star switch
			particlesPool[i].transform.parent = starSwitch.transform.parent;
			// Offset by 0.5 on z so the particles sit in front of the switch.
			particlesPool[i].transform.position = starSwitch.transform.position + new Vector3(0, 0, 0.5f);
			particlesPool[i].particleSystem.Play();
			break;
		}
	}
	
	
	/*
	 * Getters
	 */
	public LevelState getState() {
		return levelState;
	}
	
	/// <summary>
	/// Cleanup runs only on a real transition into Inactive, so Awake and OnDisable calling with
	/// Inactive again do not remove balls or levels twice.
	/// </summary>
	public void changeState(LevelState newState) {
		bool becameInactive = false;
		
		// if we are going to inactive state, remove the balls and stuff
		if (levelState != LevelState.Inactive && newState == LevelState.Inactive)
		{
			removeAllBalls();
			removeLevelObject();
			StartCoroutine(openFoldingDoors(false, 0));
			
			becameInactive = true;
		}
		
		// update the state
		levelState = newState;
		lastLevelStateChangeTime = Time.time;
		
		// update features for the new state
		
		// make sure the cog is closed
		if (cogDoorTop)
			cogDoorTop.SetActive(!(levelState == LevelState.DoorOpening || levelState == LevelState.BallJumpingOut));
		
		if (doorConeLightScript)
			doorConeLightScript.gameObject.SetActive(levelState == LevelState.DoorOpening || levelState == LevelState.BallJumpingOut || levelState == LevelState.Completed);
		
		if (CogGameplayCameraScript.instance)
			CogGameplayCameraScript.instance.resetCogRotationButtons();
		
		if (levelState == LevelState.TutorialRotateAnticlockwise)
		{
			StartCoroutine(CogGameplayCameraScript.instance.startLevel(true));
			GameSaveManager.setTutorialHasBeenShown();
		}
		else if (levelState == LevelState.TutorialRotateClockwise)
		{
			CogGameplayCameraScript.instance.animateTutorial(false, true);
			CogGameplayCameraScript.instance.animateTutorial(true, false);
		}
		else if (levelState == LevelState.WaitingForSpawn)
		{
			CogGameplayCameraScript.instance.animateTutorial(false, true);
			CogGameplayCameraScript.instance.animateTutorial(false, false);
			
			CogGameplayCameraScript.instance.ToggleButtons(true);
			
			GameObject.Find("CogGameplayFooterContainer").GetComponent<TweenPosition>().Play(true);
			
			// reset and raise ball

			CogGameplayCameraScript.instance.resetBallGuy();
			
			CogGameplayCameraScript.ballGuy.GetComponent<TweenPosition>().Play(true);
			
			// reset star countdown
			UISprite starProgressSprite = GameObject.Find("StarProgressBarFg").GetComponent<UISprite>();
			if (starProgressSprite)
			{
				starProgressSprite.fillAmount = 1.0f;
				starProgressSprite.color = Color.white;
			}
			
			animateCogDoors(false);
		}
		else if (levelState == LevelState.Active)
		{
			MusicControllerScript.instance.playMusic(AudioMusic.InGame, true);
			
			foreach (Transform child in GameObject.Find("StartPosition").transform)
			{
				child.renderer.enabled = false;
			}
			
			// start counting time
			gameStartTime = Time.time;
			gameFinishTime = 0;
			
			CogGameplayCameraScript.instance.updateTimeAttackLabels();
		}
		else if (levelState == LevelState.DoorOpening)
		{
			foreach (Transform child in gameObject.transform)
			{
				// do sfx for cog door top
				if (child.name.Equals("CogDoor1"))
				{
					SFXControllerScript.instance.playSFX(AudioSFX.DoorOpening, child.audio, 1);
					break;
				}
			}
			
			doorConeLightScript.LightRadius = 0;
			
			animateCogDoors(true);
		}
		else if(levelState == LevelState.BallJumpingOut)
		{
			MusicControllerScript.instance.pauseMusic();
			
			foreach (Transform child in gameObject.transform)
			{
				// change the volume of cog door's bottom
				if (child.name.Equals("CogDoor2"))
				{
					child.audio.volume = 0.2f;
					SFXControllerScript.instance.playSFX(AudioSFX.BallEnterLock, child.audio, 1);
					break;
				}
			}

			gameFinishTime = Time.time;
			
			CogGameplayCameraScript.instance.updateTimeAttackLabels();
			
			CogGameplayCameraScript.instance.ToggleButtons(false);
			CogGameplayCameraScript.instance.animateOut();
		}
		else if (levelState == LevelState.Completed)
		{
			// have we been playing in time attack and successfully beaten the time target this time?
			bool playerIsTimeAttacking = GameSaveManager.isTimeAttackModeUnlocked() && GameSaveManager.isTimeAttackEnabledForLevel(CogGameplayCameraScript.currentLock, CogGameplayCameraScript.currentCog)
									  && isTimeAttackEnabled;
			
			float gameplayTime = getGameTimeElapsed();
			
			// work out whether the player beat the target game time this time around
			float targetTime = LevelInfoScript.levelInfo[CogGameplayCameraScript.currentLock, CogGameplayCameraScript.currentCog, (int)LevelInfoScript.LevelInfoOrder.TimeTargetTime];
			bool didBeatTargetTime = (gameplayTime <= targetTime);
			// Must be read before setCogBestTime below stores this run's time. Otherwise the new
			// time would count as a previous beat, and "first time" could never be true.
			bool hadPreviouslyBeatTargetTime = (GameSaveManager.getCogBestTime(CogGameplayCameraScript.currentLock, CogGameplayCameraScript.currentCog) <= targetTime);
			
			LevelCompleteCameraScript.didJustBeatTargetTime = didBeatTargetTime;
			// The first-time flag and the failed flag are only raised while time attacking, and
			// only if no earlier best time already met the target.
			LevelCompleteCameraScript.didJustBeatTargetTimeForFirstTime = playerIsTimeAttacking && didBeatTargetTime && !hadPreviouslyBeatTargetTime;
			LevelCompleteCameraScript.didntBeatTargetTime = playerIsTimeAttacking && !didBeatTargetTime && !hadPreviouslyBeatTargetTime;
			
			// Read before saveAll so that didJustUnlockTimeAttack can compare the state before and
			// after this completion is saved.
			bool wasTimeAttackLevelBefore = GameSaveManager.isTimeAttackEnabledForLevel(CogGameplayCameraScript.currentLock, CogGameplayCameraScript.currentCog);

			// save the speedrun info, if it was relevant
			if (playerIsTimeAttacking)
			{
				GameSaveManager.setCogBestTime(CogGameplayCameraScript.currentLock, currentCog, gameplayTime);
			}
			
			//
			// Save some things
			int numberOfStarsEarned = 0;
			foreach (StarState starState in starStates)
			{
				if (starState == CogInnerScript.StarState.Collected)
					++numberOfStarsEarned;
			}
			
			LevelCompleteCameraScript.totalStarsBefore = GameSaveManager.getTotalStarsObtained();
			GameSaveManager.setNumOfStarsUnlockedInCog(CogGameplayCameraScript.currentLock, currentCog, numberOfStarsEarned);
			
			GameSaveManager.saveAll();
			
			//
			// Did the player just unlock time attack for this level?
			bool isTimeAttackLevelNow = GameSaveManager.isTimeAttackEnabledForLevel(currentLock, currentCog);
			LevelCompleteCameraScript.didJustUnlockTimeAttack = !wasTimeAttackLevelBefore && isTimeAttackLevelNow; 
			LevelCompleteCameraScript.timeAttackTimeAchieved = (isTimeAttackLevelNow && isTimeAttackEnabled && GameSaveManager.isTimeAttackModeUnlocked()) ? gameplayTime : 0;
			
			//
			// Achievement handling
			
			// triple-star this cog basic
			if (numberOfStarsEarned >= cNumOfStars && !PlatformCommunicator.IsAchievementUnlocked("grp.org.calnelia.safecracker.triplestar"))
			{
				PlatformCommunicator.AddAchievementStat("grp.org.calnelia.safecracker.triplestar", 100.0f);
				PlatformCommunicator.LogAchievementUnlock("grp.org.calnelia.safecracker.triplestar");
			}
			
			// beat target time
			if (playerIsTimeAttacking && didBeatTargetTime && !PlatformCommunicator.IsAchievementUnlocked("grp.org.calnelia.safecracker.timetrophy"))
			{
				PlatformCommunicator.AddAchievementStat("grp.org.calnelia.safecracker.timetrophy", 100.0f);
				PlatformCommunicator.LogAchievementUnlock("grp.org.calnelia.safecracker.timetrophy");
			}
			
			// have we finished all cogs in this lock?  lock completions
			string completedLockAchievId = "grp.org.calnelia.safecracker.starmaster" + (currentLock + 1);
			if (!PlatformCommunicator.IsAchievementUnlocked(completedLockAchievId))
			{
				float numOfStarsEarnedInLock = GameSaveManager.getPlayerStarCountForLock(currentLock);
				float totalNumOfStarsInLock = LockSelectCameraScript.cNumOfCogsPerLock[currentLock] * CogInnerScript.cNumOfStars;
				// Star share of the whole lock. For example, 4 cogs × 3 stars gives 12; with 9
				// earned that is 75%. The stat is sent as a truncated int.
				float percentComplete = numOfStarsEarnedInLock / totalNumOfStarsInLock * 100.0f;
				if (percentComplete > 0)
				{
					PlatformCommunicator.AddAchievementStat(completedLockAchievId, (int)percentComplete);
				}
				if (percentComplete >= 100)
				{
					PlatformCommunicator.LogAchievementUnlock(completedLockAchievId);
				}
			}
			
			// have we got all time trophies in this lock?  time completion
			string completedTimeAttackAchievId = "grp.org.calnelia.safecracker.timechamp" + (currentLock + 1);
			if (playerIsTimeAttacking && !PlatformCommunicator.IsAchievementUnlocked(completedTimeAttackAchievId))
			{
				float numOfTimeTrophiesEarnedInLock = GameSaveManager.getPlayerTimeTrophyCountForLock(currentLock);
				float totalNumOfTimeTrophiesInLock = LockSelectCameraScript.cNumOfCogsPerLock[currentLock];
				// One time trophy per cog, so the total is just the cog count of the lock.
				float percentComplete = numOfTimeTrophiesEarnedInLock / totalNumOfTimeTrophiesInLock * 100.0f;
				if (percentComplete > 0)
				{
					PlatformCommunicator.AddAchievementStat(completedTimeAttackAchievId, (int)percentComplete);
				}
				if (percentComplete >= 100)
				{
					PlatformCommunicator.LogAchievementUnlock(completedTimeAttackAchievId);
				}
			}
			
			// have we hidden all stars in this lock?
			if (GameSaveManager.isVaultUnlocked() && !PlatformCommunicator.IsAchievementUnlocked("grp.org.calnelia.safecracker.safecracker"))
			{
				PlatformCommunicator.AddAchievementStat("grp.org.calnelia.safecracker.safecracker", 100.0f);
				PlatformCommunicator.LogAchievementUnlock("grp.org.calnelia.safecracker.safecracker");
			}
			
			// have we finished literally everything??
			int numOfStarsEarnedTotal = GameSaveManager.getTotalStarsObtained();
			int numOfTimeTrophiesEarnedTotal = GameSaveManager.getTotalTimeTrophiesObtained();
			if (!PlatformCommunicator.IsAchievementUnlocked("grp.org.calnelia.safecracker.completionist"))
			{
				float totalStarsAvailable = GameSaveManager.getTotalAvailableStars();
				// Dividing an int by a float total gives float division, so this does not truncate
				// to 0.
				float completionPercentageStar = (numOfStarsEarnedTotal / totalStarsAvailable) * 100.0f;
				
				float totalTimeTrophiesAvailable = GameSaveManager.getTotalAvailableTimeTrophies();
				float completionPercentageTime = (numOfTimeTrophiesEarnedTotal / totalTimeTrophiesAvailable) * 100.0f;
				
				// Completion is the plain mean of the star and trophy percentages. For example,
				// 80% stars and 40% trophies give 60%.
				float completionPercentage = (completionPercentageStar + completionPercentageTime) * 0.5f;
				if (completionPercentage > 0)
				{
					PlatformCommunicator.AddAchievementStat("grp.org.calnelia.safecracker.completionist", (int)completionPercentage);
				}
				if (completionPercentage >= 100)
				{
					PlatformCommunicator.LogAchievementUnlock("grp.org.calnelia.safecracker.completionist");
				}
			}
			
			//
			// leaderboard handling
			
			// get total number of stars earned
			if (numberOfStarsEarned > 0)
			{
				string leaderboardId = "grp.org.calnelia.safecracker.totalstarsearned";
				PlatformCommunicator.AddLeaderboardStat(leaderboardId, numOfStarsEarnedTotal);
				PlatformCommunicator.LogLeaderboardScore(leaderboardId, numOfStarsEarnedTotal);
			}

			// get total number of good times
			if (playerIsTimeAttacking)
			{
				string leaderboardId = "grp.org.calnelia.safecracker.totaltargettimesbeaten";
				PlatformCommunicator.AddLeaderboardStat(leaderboardId, numOfTimeTrophiesEarnedTotal);
				PlatformCommunicator.LogLeaderboardScore(leaderboardId, numOfTimeTrophiesEarnedTotal);
				
				// submit how fast we finished the level to that level's specific time attack leaderboard
				leaderboardId = "grp.org.calnelia.safecracker.besttime" + (currentLock + 1) + "_" + (currentCog + 1);
				// The leaderboard takes an integer in hundredths of a second, truncated. For
				// example, 12.345 s is sent as 1234.
				int leaderboardScore = (int)(gameplayTime * 100.0f);
				
				bool autoLogLeaderboard = true;
				// Locks are zero-based here, so currentLock 8 is the ninth lock. The score is
				// still passed to LogLeaderboardScore below; only the stat is skipped.
				if (currentLock >= 8) // 9th lock onwards is disabled
					autoLogLeaderboard = false;
				
				if (PlatformCommunicator.getActiveAndroidStore() == PlatformCommunicator.AndroidAppStore.Amazon && currentLock >= 6)
					autoLogLeaderboard = false;
				
				if (autoLogLeaderboard)
					PlatformCommunicator.AddLeaderboardStat(leaderboardId, leaderboardScore);
				PlatformCommunicator.LogLeaderboardScore(leaderboardId, leaderboardScore);
			}
			
			//
			// Mobile count-it-up stuff now
			PlatformCommunicator.LogEndOfLevel(CogGameplayCameraScript.currentLock, CogGameplayCameraScript.currentCog, numberOfStarsEarned, playerIsTimeAttacking, playerIsTimeAttacking ? gameplayTime : 0, didBeatTargetTime);
		}
		
		// When going inactive, children are toggled 2 s later so the folding doors can close
		// first; otherwise the toggle is immediate.
		StartCoroutine(toggleCogObjects(levelState != LevelState.Inactive, becameInactive ? 2.0f : 0.0f));
	}
	
	private IEnumerator toggleCogObjects(bool newState, float delayBeforeToggle = 0.0f)
	{
		yield return new WaitForSeconds(delayBeforeToggle);
		
		foreach (Transform child in transform)
		{
			// don't touch these
			if (	child.name.Equals("CogFrame") 
				 || child.name.Equals("CogTop") 
				 || child.name.Equals("CogDoorTop")
				 || child.name.Equals("NoRotation")
				 || child.name.Equals("SelectionOutline")
				)
				continue;
			
			child.gameObject.SetActive(newState);
		}
	}
	
	public float getGameTimeElapsed()
	{
		// Time is 0 before play starts and frozen at the finish time once the ball leaves. This
		// keeps labels and saved times from counting the tutorial or the end sequence.
		if (levelState == LevelState.Inactive || levelState == LevelState.WaitingForSpawn
		 || levelState == LevelState.TutorialRotateAnticlockwise || levelState == LevelState.TutorialRotateClockwise)
			return 0;
		
		if (levelState == LevelState.BallJumpingOut || levelState == LevelState.Completed)
			return gameFinishTime - gameStartTime;
		
		return Time.time - gameStartTime;
	}
	
	public void resetStarStates()
	{
		for (int i = 0; i < cNumOfStars; i ++)
		{
			starStates[i] = StarState.NotCollected;
		}
		
		// hide star 
		CogGameplayCameraScript.showStarObtained(Vector2.zero);
	}
	
	private void animateCogDoors(bool animationDirection)
	{
		// animate both sides of the cog
		foreach (Transform child in gameObject.transform)
		{
			if (!child.name.Equals("CogDoor1") && !child.name.Equals("CogDoor2"))
				continue;
			
			child.GetComponent<TweenPosition>().Play(animationDirection);
			
			// make sure the plates aren't moving the ball
			foreach (Transform plate in child.transform)
			{
				// While the doors slide open, their plates stop colliding so they cannot push the
				// ball.
				plate.rigidbody.detectCollisions = !animationDirection;
			}
		}
	}
	
	public IEnumerator openFoldingDoors(bool animationDirection, float delayBeforeAnim = 0)
	{
		// open start layer
		if (delayBeforeAnim > 0)
			yield return new WaitForSeconds(delayBeforeAnim);
		CogFoldingTopScript.CogFoldingTopState desiredState = (animationDirection ? CogFoldingTopScript.CogFoldingTopState.Opening 
																				  : CogFoldingTopScript.CogFoldingTopState.Closing);
		
		gameObject.GetComponent<CogFoldingTopScript>().changeState(desiredState);
	}
	
	// called on level initialisation, or restarting a level
	public void resetCogForNewGame()
	{
		expiredSFXStage = 0;
		
		// reset stars only when the level has been changed, number of stars that we need to collect should be consistent across lives in the same level
		for (int i = 0; i < cNumOfStars; i ++)
		{
			starStates[i] = StarState.Collected;
		}
		
		rotationSpeed = 0;
		
		removeAllBalls();
		
		// open cog
		foreach (Transform child in GameObject.Find("StartPosition").transform)
		{
			child.renderer.enabled = true;
		}
		
		// The folding top opens after 0.75 s.
		StartCoroutine(openFoldingDoors(true, 0.75f));
		doorConeLightScript.LightColor = new Color(0.3f, 1, 0.3f, 0.5f);
		doorConeLightScript.LightRadius = 0;
		
		currentSwitchLevel = 1;
		
		deactivateAllSwitches();
		
		resetStarStates();
		
		timeUntilNextMultiballSpawn = 0;
		
		// Cleared before WaitingForSpawn so the camera script treats this as a fresh start.
		CogGameplayCameraScript.instance.hasLevelStarted = false;
		
		changeState(LevelState.WaitingForSpawn);
	}
	
	// when the level is restarted, go through all switches to reset its state
	private void deactivateAllSwitches()
	{
		ArrayList switchList = new ArrayList();
		
		GameObject[] switches = GameObject.FindGameObjectsWithTag("Switch");
		foreach (GameObject sw in switches)
			switchList.Add(sw);
		
		switches = GameObject.FindGameObjectsWithTag("Switch_Star");
		foreach (GameObject sw in switches)
			switchList.Add(sw);
		
		
		foreach (GameObject sw in switchList)
		{
			SwitchScript swScript = sw.GetComponent<SwitchScript>();
			
			// if its was originally a star switch, revert its tag
			if (swScript.wasOriginallyAStarSwitch)
			{
				// Star switches change tag when hit, so the tag is restored before deactivating.
				// This lets the next run count them as star switches again.
				sw.tag = "Switch_Star";
			}
			
			sw.GetComponent<SwitchScript>().deactivateSwitch();
			
		}
	}
	
	void Update() {
		if (levelState == LevelState.Inactive)
			return;
		
		
		handlePlayerInput();
		
		// 
		// Laser Handling
		//
		
		// check if any laser is on to change background colour
		bool isAnyLaserOn = false;
		GameObject[] laserBeams = GameObject.FindGameObjectsWithTag("LaserBeam");
		foreach (GameObject laserBeam in laserBeams)
		{
			if (laserBeam.GetComponent<LaserBeamScript>().beamIsOn)
			{
				isAnyLaserOn = true;
				break;
			}
		}
		
		Color cameraBgColour = isAnyLaserOn ? laserCameraBgColour : defaultCameraBgColour;
		// Lerping by deltaTime × 3 each frame eases the background towards the target colour
		// instead of snapping to it.
		Camera.main.camera.backgroundColor = Color.Lerp(Camera.main.camera.backgroundColor, cameraBgColour, Time.deltaTime * 3.0f);
		
		
		//
		// Light cone
		//
		if (levelState == LevelState.DoorOpening || levelState == LevelState.BallJumpingOut || levelState == LevelState.Completed)
		{
			// During DoorOpening the cone grows towards 9.55. In the later states it shrinks to 0
			// and fades to clear.
			float radiusToBe = levelState == LevelState.DoorOpening ? 9.55f : 0;
			doorConeLightScript.LightRadius = Mathf.Lerp(doorConeLightScript.LightRadius, radiusToBe, Time.deltaTime * 2.0f);
			// Alpha pulses between 0 and 1. Sin(t × 6) gives a period of 2π/6, about 1.05 s.
			Color colourToBe = new Color(1, 1, 1, 0.5f + Mathf.Sin(getGameTimeElapsed() * 6.0f) * 0.5f);
			if (levelState != LevelState.DoorOpening)
				colourToBe = Color.clear;
			
			doorConeLightScript.LightColor = Color.Lerp(doorConeLightScript.LightColor, colourToBe, Time.deltaTime * 5.0f);
		}
		
		// if holding RA in tutorial state, continue with next part of tutorial
		if (tutorialButtonHoldTime > 0.25f)
		{
			if (levelState == LevelState.TutorialRotateAnticlockwise)
			{
				changeState(LevelState.TutorialRotateClockwise);
				tutorialButtonHoldTime = 0;
			}
			else if (levelState == LevelState.TutorialRotateClockwise)
			{
				changeState(LevelState.Active);
				
				CogGameplayCameraScript.instance.animateTutorial(false, false);
				StartCoroutine(CogGameplayCameraScript.instance.startLevel(false));
				tutorialButtonHoldTime = 0;
			}
		}
		
		if (levelState == LevelState.Active || levelState == LevelState.DoorOpening)
		{
			//
			// Busy life pickup has potential to respawn balls throughout the life-time of the level
			if (GameSaveManager.isMultiballActive())
			{
				// The timer starts at 1E12 and is set to 0 only by resetCogForNewGame, so nothing
				// spawns before a game is reset.
				if (timeUntilNextMultiballSpawn <= 0)
				{
					int numOfBallsInGame = GameObject.FindGameObjectsWithTag("Ball").Length;
					
					// Below the cap a ball is spawned. At the cap the timer is pushed out to 1E12,
					// so nothing spawns until the next reset.
					if (numOfBallsInGame < cMaxNumOfMultiballs)
					{
						timeUntilNextMultiballSpawn = timeBetweenMultiballSpawns;
						
						GameObject newBallObj = Instantiate(GameObject.Find("BallHelper")) as GameObject;
						BallScript newBallScript = newBallObj.GetComponent<BallScript>();
						newBallScript.BallSetup(CogSelectCameraScript.levelCogs[currentCog].transform, "Ball" + currentCog + ":" + (numOfBallsInGame - 1));
						newBallScript.enabled = true;
						newBallScript.SetBallScale(0.3f);
						newBallScript.SetBallState(BallState.JumpingIn);
					}
					else
					{
						timeUntilNextMultiballSpawn = 1E12f; // don't spawn a ball now, and set the timer really far in the future
					}
				}
				
				timeUntilNextMultiballSpawn -= Time.deltaTime;
			}
			
			//
			// Cap the length of time that star switches are active for
			if (!isTimeAttackEnabled)
			{
				// Star expiry is only tracked outside time attack mode.
				float gameElapsedTime = getGameTimeElapsed();
				bool isStarRunningOutSfxPlaying = SFXControllerScript.instance.isPlaying(AudioSFX.StarRunningOut);
				
				// user is running out of time, play loop
				if (gameElapsedTime >= starExpiryTime * 0.7f && gameElapsedTime <= starExpiryTime)
				{
					bool doesPlayerHaveStarsLeft = false;
					foreach (StarState starState in starStates)
					{
						if (starState != StarState.Collected)
						{
							doesPlayerHaveStarsLeft = true;
							break;
						}
					}
					
					if (!isStarRunningOutSfxPlaying && doesPlayerHaveStarsLeft)
					{
						SFXControllerScript.instance.playSFX(AudioSFX.StarRunningOut);
					}
					
					if (isStarRunningOutSfxPlaying && !doesPlayerHaveStarsLeft)
					{
						SFXControllerScript.instance.stopSFX(AudioSFX.StarRunningOut);
					}
				}
				else
				{
					if (isStarRunningOutSfxPlaying)
					{
						SFXControllerScript.instance.stopSFX(AudioSFX.StarRunningOut);
					}
				}
				
				
				// user ran out of time for the star
				if (expiredSFXStage == 0 && getGameTimeElapsed() >= starExpiryTime)
				{
					// make red cog badge switches blank out
					bool hasPlayerMessedUpAStar = false;
					GameObject[] switches = GameObject.FindGameObjectsWithTag("Switch_Star");
					foreach (GameObject sw in switches)
					{
						SwitchScript swScript = sw.GetComponent<SwitchScript>();
						
						// Flipped star switches were taken in time and are left alone; only the
						// others are blanked out.
						if (swScript.isFlipped)
							continue;
						
						hasPlayerMessedUpAStar = true;
						swScript.starSwitchOutOfTime();
					}
					
					if (hasPlayerMessedUpAStar)
					{
						SFXControllerScript.instance.playSFX(AudioSFX.StarMissed, null, 1.0f);
					}
					
					expiredSFXStage = 1;
				}
				
				// just give a little grace period to make it fair
				if (expiredSFXStage == 1 && getGameTimeElapsed() >= (starExpiryTime + 1.0f))
				{
					// Relies on the enum value after NanoSad1 being the other wrong-level sound.
					// Random.Range with ints excludes the upper bound, so the offset is 0 or 1.
					AudioSFX levelWrongSFX = AudioSFX.NanoSad1 + Random.Range(0, 2);
					SFXControllerScript.instance.playSFX(levelWrongSFX);
					expiredSFXStage = 2;
				}
			}
		}
		
		//
		// Animate cog
		if (levelState == LevelState.BallJumpingOut)
		{
			// find a ball that's inside the lock and make him jump out
			foreach (GameObject ball in GameObject.FindGameObjectsWithTag("Ball"))
			{
				BallScript ballScript = ball.GetComponent<BallScript>();
				
				// Only one InLock ball is sent out per frame.
				if (ballScript.GetBallState() == BallState.InLock)
				{
					ballScript.SetBallState(BallState.JumpingOut);
					break;
				}
			}
			
			// close the cog door after a second
			float levelCompleteTimer = Time.time - lastLevelStateChangeTime;
			// The doors start closing 1 s after entering BallJumpingOut. At 3.5 s the level is
			// finished and the complete screen is shown.
			if (levelCompleteTimer > 1)
			{
				animateCogDoors(false);
			}
			
			// go to completed
			if (levelCompleteTimer > 3.5f)
			{
				removeAllBalls();
				changeState(LevelState.Completed);
				SceneLoader.changeCameraScript(SceneLoader.CameraScript.LevelComplete);
			}
		}
		

		// manually hide cog door switch flashes if they have become transparent
		// we need to do this because end-of-animation informs were killing real flash switches sometimes, so this regulates that a bit
		for (int i = 0; i < cMaxSwitchFlashes; i ++)
		{
			if (switchFlashPoolState[i] == SwitchFlashState.Inactive)
				continue;
			
			GameObject flash = switchFlashPool[i];
			
			if (flash == null)
				continue;
			
			Color col = flash.renderer.material.color;
			col.a = 0;
			// Each frame moves the alpha a deltaTime × 2 fraction towards 0. Below 0.02 alpha the
			// flash is handed back through removeSwitchFlash.
			flash.renderer.material.color = Color.Lerp(flash.renderer.material.color, col, Time.deltaTime * 2.0f);
			
			if (flash.renderer.material.color.a < 0.02f)
			{
				SwitchScript.removeSwitchFlash(flash, false);
			}
		}
	}
	
	private void handlePlayerInput()
	{
		// Rotation and its sounds stop entirely once completed.
		if (levelState == LevelState.Completed)
			return; // don't accept button presses in the completed state
		
		bool isFrictionInAction = true;
		rotationState = 0;
		
		// process touch input
		Vector2 touchLocation = Vector2.zero;
		if (Input.touchCount > 0)
		{
			touchLocation = Input.touches[0].position;
		}
		else if (Input.GetMouseButton(0) && !GUIButtonActionScript.isAnyButtonPressed)
		{
			touchLocation = Input.mousePosition;
		}


		// GUI buttons
		if (inputType == InputType.Buttons && (rotateButtonPressed[0] || rotateButtonPressed[1]))
		{
			if (rotateButtonPressed[0]) // left button
			{
				rotationSpeed -= rotationStep;
				rotationState = -1;
			}
			else // right button
			{
				rotationSpeed += rotationStep;
				rotationState = 1;
			}
			isFrictionInAction = false;
		}
		// fullscreen buttons
		else if (inputType == InputType.FullscreenButtons && touchLocation != Vector2.zero)
		{
			// left
			if (touchLocation.x < Screen.width / 2f)
			{
				// Left half of the screen. The scale runs from 0 at the left edge to 0.99 near the
				// centre, so the push is strongest at the edge (full rotationStep) and falls to 1%
				// of the step at the middle.
				float scale = Mathf.Clamp(touchLocation.x / (Screen.width / 2f), 0.0f, 0.99f);
				rotationSpeed -= rotationStep * (1 - scale);
				isFrictionInAction = false;
				rotationState = -1;
			}
			else
			{
				// Right half: x / (w/2) runs from 1 at the centre to 2 at the right edge. The
				// lower clamp of 1.05 guarantees at least 5% of rotationStep just right of centre,
				// and the full step at the edge.
				float scale = Mathf.Clamp((touchLocation.x / (Screen.width / 2f)), 1.05f, 2.0f);
				rotationSpeed += rotationStep *	(scale - 1);
				isFrictionInAction = false;
				rotationState = 1;
			}
		}
		else if (inputType == InputType.Tilt)
		{
			// tilt (just change rotation speed directly, lol)
			if (Input.acceleration.x != 0)
			{
				// Tilt overwrites the speed instead of adding to it. An acceleration.x of 0.5
				// already gives 150, the maximum; anything larger is cut by the clamp below.
				rotationSpeed = Input.acceleration.x * 2 * maxRotationSpeed;
				isFrictionInAction = false;
			}
		}
		
		
		// Keyboard, axis and scroll input are applied on top of the touch or button result and
		// override rotationState. Only the first non-zero axis in this chain is used.
		if (Input.GetAxis("Horizontal") != 0)
		{
			rotationSpeed += Input.GetAxis("Horizontal") * rotationStep;
			isFrictionInAction = false;
			rotationState = Input.GetAxis("Horizontal") < 0 ? -1 : 1;
		}
		else if (Input.GetAxis("InGameHorizontal") != 0)
		{
			rotationSpeed += Input.GetAxis("InGameHorizontal") * rotationStep;
			isFrictionInAction = false;
			rotationState = Input.GetAxis("InGameHorizontal") < 0 ? -1 : 1;
		}
		else if (Input.GetAxis("Mouse ScrollWheel") != 0)
		{
			// The scroll wheel delta is small per frame, hence the ×8 multiplier.
			rotationSpeed += Input.GetAxis("Mouse ScrollWheel") * rotationStep * 8.0f;
			isFrictionInAction = false;
			rotationState = Input.GetAxis("Mouse ScrollWheel") < 0 ? -1 : 1;
		}
		
		
		bool isGrindingSFXPlaying = SFXControllerScript.instance.isPlaying(AudioSFX.MoveContainerLoop, gameObject.audio);
		
		// if we're currently rotating, play sound effects + loop
		if (!isFrictionInAction)
		{
			if (!isGrindingSFXPlaying)
			{
				SFXControllerScript.instance.playSFX(AudioSFX.MoveContainerLoop, gameObject.audio);
			}
			
			// Loop volume follows speed, measured before the clamp. 150/700 is about 0.21, and the
			// 0.25 cap is reached only by speed overshooting the clamp within a frame.
			float loopVolume = Mathf.Abs(rotationSpeed) / 700.0f;
			gameObject.audio.volume = Mathf.Clamp(loopVolume, 0.0f, 0.25f);
			
			if ( (rotationSpeed < 0 && levelState == LevelState.TutorialRotateAnticlockwise)
			  || (rotationSpeed > 0 && levelState == LevelState.TutorialRotateClockwise))
				tutorialButtonHoldTime += Time.deltaTime;
		}
		else
		{
			tutorialButtonHoldTime = 0;
			
			if (isGrindingSFXPlaying)
			{
				SFXControllerScript.instance.stopSFX(AudioSFX.MoveContainerLoop, gameObject.audio);
			}
		}
		
		// clamp the speed cause it really got out of control, lol
		rotationSpeed = Mathf.Clamp(rotationSpeed, -maxRotationSpeed, maxRotationSpeed);
		
		if (isFrictionInAction)
		{
			// Friction is applied per frame, not per second, so the coast-down time depends on
			// frame rate. At 0.8 per frame the speed falls below 1% of its value in about 21
			// frames.
			rotationSpeed *= rotationFriction;
		}
		
		float rotationAmount = rotationSpeed * Time.deltaTime;
		
		// apply the rotation
		CogSelectCameraScript.levelCogs[currentCog].transform.Rotate(Vector3.up, rotationAmount);
		
		
		foreach (GameObject floorCog in floorCogs)
		{
			floorCog.transform.Rotate(Vector3.up, rotationAmount);
		}
		
		// rotate glass in the opposite direction
		if (floorGlass)
			floorGlass.transform.Rotate(Vector3.up, -rotationAmount);
		
		//
		// rotate other cogs
		int currentCogOffset = currentCog % 2;
		for (int i = 0; i < LockSelectCameraScript.cNumOfCogsPerLock[currentLock]; i++)
		{
			if (i == currentCog)
				continue;
			
			// check if its a multiple of two or the same as the current cog
			float cogRotationAmount = (i + currentCogOffset) % 2 == 0 ? rotationAmount : -rotationAmount;
			
			// Uses the same per-frame amount as the active cog, so every cog in the lock moves at
			// the same rate.
			CogSelectCameraScript.levelCogs[i].transform.Rotate(Vector3.up, cogRotationAmount);
		}
	}
	
	
	public IEnumerator loadNewCog(int lockNumber, int cogNumber)
	{
		// destroy all level objects
		removeLevelObject();
		
		// load new level
		currentLock = lockNumber;
		currentCog = cogNumber;
		Application.LoadLevelAdditive("level" + (currentLock + 1) + "-" + (currentCog + 1));
		
		GameObject newLevel = null;
		// LoadLevelAdditive finishes on a later frame, so the loop polls each frame until an
		// object tagged Level exists. It waits forever if the scene has none.
		while (newLevel == null)
		{
			yield return new WaitForEndOfFrame();
			newLevel = GameObject.FindGameObjectWithTag("Level");
		}
		
		//
		// Process new level:
		// Hide all level cogs except current one
		for (int i = 0; i < CogSelectCameraScript.levelCogs.Length; i ++)
			CogSelectCameraScript.setLevelCogMode(CogSelectCameraScript.levelCogs[i], i == currentCog	? CogSelectCameraScript.LevelCogMode.InGame
																						  			: CogSelectCameraScript.LevelCogMode.Disabled);
		
		// set parent to the desired cog and put it in position
		newLevel.transform.parent = CogSelectCameraScript.levelCogs[currentCog].transform;
		// Lays the level flat on the cog and lifts it by cPlayAreaHeight's value of 0.5.
		newLevel.transform.localEulerAngles = new Vector3(270, 0, 0);
		newLevel.transform.localPosition = new Vector3(0, cPlayAreaHeight, 0);
		
		// add laser beams
		int laserIndex = -1;
		foreach (GameObject laserBlock in GameObject.FindGameObjectsWithTag("LaserBlockA"))
		{
			// Block names must look like "LaserBlockA_<n>_…". The number ends at the next
			// underscore; without one, Substring throws.
			string numString = laserBlock.name.Replace("LaserBlockA_", string.Empty);
			laserIndex = int.Parse(numString.Substring(0, numString.IndexOf("_")));
			
			// create a laser beam so it can be turned on and off
			GameObject laserBeam = Instantiate(GameObject.Find("LaserBeamHelper")) as GameObject;
			laserBeam.name = "laserBeam" + laserIndex;
			laserBeam.transform.parent = newLevel.transform;
			
			LaserBeamScript laserBeamScript = laserBeam.GetComponent<LaserBeamScript>();
			laserBeamScript.enabled = true;
			laserBeamScript.setBeamIndex(laserIndex);
			
			Vector3 pos = laserBlock.transform.localPosition;
			// A and B blocks are both moved to z 0.5 so they line up with the beam depth.
			pos.z = 0.5f; // move the laser forward to line up with laser beam
			laserBlock.transform.localPosition = pos;
		}
		
		// laser B blocks must be realigned too
		foreach (GameObject laserBlock in GameObject.FindGameObjectsWithTag("LaserBlockB"))
		{
			Vector3 pos = laserBlock.transform.localPosition;
			pos.z = 0.5f; // move the laser forward to line up with laser beam
			laserBlock.transform.localPosition = pos;
		}
		
		//
		// Setup star switch pool for current level
		numOfStarSwitchesInCurrentLevel = GameObject.FindGameObjectsWithTag("Switch_Star").Length;
		setupSwitchFlashPool();
		int starSwitchCounter = 0;
		foreach (GameObject starSwitch in GameObject.FindGameObjectsWithTag("Switch_Star"))
		{
			// Only the first cNumOfStars (3) star switches get a flash; any extra ones have none.
			if (starSwitchCounter>= CogInnerScript.cNumOfStars)
				break;
			
			GameObject flash = starSwitchFlashPool[starSwitchCounter];
			
			if (flash == null)
				continue;
			
			flash.renderer.enabled = false;
			flash.transform.parent = starSwitch.transform;
			flash.transform.localPosition = new Vector3(0, 0.025f, 0);
			flash.transform.localEulerAngles = Vector3.zero;
			
			starSwitchCounter ++;
		}
		
		// set starExpiryTime
		starExpiryTime = LevelInfoScript.levelInfo[currentLock, currentCog, (int)LevelInfoScript.LevelInfoOrder.StarExpiryTime];
		// Star timer slowdown triples the limit. For example, 20 s becomes 60 s.
		if (GameSaveManager.isStarTimerSlowdownActive())
			starExpiryTime *= 3;
		
		// setup cog references for rotation
		if (floorCogs == null)
			floorCogs = new GameObject[3];
		floorGlass = null;
		foreach (Transform child in CogSelectCameraScript.levelCogs[currentCog].transform)
		{
			if (child.gameObject.name.Equals("DoorConeLight"))
				doorConeLightScript = child.GetComponent<Light2D>();
			else if (child.gameObject.name.Equals("CogDoorTop"))
				cogDoorTop = child.gameObject;
			else if (child.gameObject.name.Equals("CogGlass"))
				floorGlass = child.gameObject;
			else if (child.gameObject.name.Contains("CogFloorCog"))
			{
				// Names must be "CogFloorCog" followed by 0, 1 or 2, matching the three array
				// slots. Any other suffix throws.
				int cogNum = int.Parse(child.gameObject.name.Replace("CogFloorCog", string.Empty));
				floorCogs[cogNum] = child.gameObject;
			}
		}
		
		resetCogForNewGame();
	}
	
	private static int intClamp(int numToClamp, int low, int high)
	{
		// Returns low when below, high when above, and the value itself otherwise.
		return numToClamp < low ? low : numToClamp > high ? high : numToClamp;
	}
	
	//
	// Levels change and continue depending on how many switches are active/non active
	//
	public void switchActivated()
	{
		// Only counts flips while Active, so further flips after DoorOpening cannot re-enter
		// DoorOpening and restart the door animation and SFX.
		if (levelState != LevelState.Active)
			return;
		
		ArrayList switchList = new ArrayList();

		GameObject[] switches = GameObject.FindGameObjectsWithTag("Switch");
		foreach (GameObject sw in switches)
			switchList.Add(sw);
		
		switches = GameObject.FindGameObjectsWithTag("Switch_Star");
		foreach (GameObject sw in switches)
			switchList.Add(sw);
		

		int flippedSwitchCount = 0;
		foreach (GameObject sw in switchList)
		{
			if (sw.GetComponent<SwitchScript>().isFlipped)
				++flippedSwitchCount;
		}
		int numOfSwitchesLeftToFlip = switchList.Count - flippedSwitchCount;
		
		// Threshold is 30% of all switches, truncated and then kept within 1..5. For example, 10
		// switches give 3, 2 switches give 0 which becomes 1, and 30 switches give 9 which becomes
		// 5. The pressured music starts only when the remaining count equals this value exactly,
		// so it fires on the one flip that lands on it.
		int desiredSwitchesRemainingBeforeChange = intClamp((int)(switchList.Count * 0.3f), 1, 5);
		bool isAtThreshold = (numOfSwitchesLeftToFlip == desiredSwitchesRemainingBeforeChange);
		
		if (isAtThreshold)
			MusicControllerScript.instance.playMusic(AudioMusic.InGamePressured, true);
		
		// no switches left, go to completed state
		if (numOfSwitchesLeftToFlip <= 0)
		{
			changeState(LevelState.DoorOpening);
		}
	}
	
	public void levelComplete()
	{
		// remove all balls in fade mode except the one still inside the cog lock
		foreach (GameObject ball in GameObject.FindGameObjectsWithTag("Ball"))
		{
			// The template ball keeps its name and is never faded or destroyed, because new balls
			// are cloned from it.
			if (ball.name.Equals("BallHelper")) // skip balls that aren't real balls (helpers)
				continue;
			
			BallScript ballScript = ball.GetComponent<BallScript>();
			
			if (ballScript.GetBallState() != BallState.InLock)
			{
				ballScript.SetBallState(BallState.FadingOut);
			}
		}

		changeState(LevelState.BallJumpingOut);
	}
	
	private IEnumerator hideObject(float delay, GameObject objectToHide)
	{
		yield return new WaitForSeconds(delay);
		
		objectToHide.renderer.enabled = false;
	}
	
	private void removeAllBalls()
	{
		// simply remove the balls from the screen
		foreach (GameObject ball in GameObject.FindGameObjectsWithTag("Ball"))
		{
			if (!ball.name.Equals("BallHelper")) // skip balls that aren't real balls (helpers)
				Destroy(ball);
		}

		// remove ball floors too
		foreach (GameObject ballFloor in GameObject.FindGameObjectsWithTag("BallFloorHelper"))
		{
			// The template floor is kept for the same reason as BallHelper.
			if (!ballFloor.name.Equals("BallFloorHelper"))
				Destroy(ballFloor);
		}
	}

	private void removeLevelObject() {
		// destroy the level game object
		foreach (Transform child in transform) {
			if (child.tag.Equals("Level")) {
				Destroy(child.gameObject);
				// Only the first child tagged Level is destroyed.
				break;
			}
		}
	}
}
