using UnityEngine;

public class AreYouSureCameraScript : MonoBehaviour {

	public enum AreYouSureMode { None, QuitTheGame, ResetSaveGame, StarTimerSlowdownPurchase, TimeAttackPurchase, LevelPack1Purchase }

	/// <summary>
	/// Awake overwrites this with None.
	/// </summary>
	static AreYouSureCameraScript.AreYouSureMode currentMode = AreYouSureMode.ResetSaveGame;
	public static AreYouSureCameraScript instance;
	static GameObject uiPanel;
	
	// Use this for initialization
	void Awake()
	{
		instance = this;

		// GameObject.Find skips inactive objects, so the panel is looked up before it is hidden.
		// setMode and the other Find calls only work while the panel is active again.
		uiPanel = GameObject.Find("AreYouSurePanel");

		// Setup default localisation
		SetupDefaultLocalisation();

		// Set start mode to none
		currentMode = AreYouSureMode.None;

		// Hide the UI while we are on the title screen
		uiPanel.SetActive(false);
	}

	void SetupDefaultLocalisation() {
		UILabel label = GameObject.Find("AreYouSureLabel").GetComponent<UILabel>();
		label.font = LocalisedString.lightFont;

		label = GameObject.Find("AreYouSureScreenYesLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		label.text = "%TICK " + LocalisedString.loc("Yes");

		label = GameObject.Find("AreYouSureScreenNoLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		label.text = "%CROSS " + LocalisedString.loc("No");
	}

	void OnEnable() {
		// Reactivating the panel first lets the later GameObject.Find calls reach its children.
		uiPanel.SetActive(true);
		ToggleButtons(true);

		// Clear and reset selectedObject, otherwise if previous selectedObject is disabled when selecting the button, the controller input system will give a null reference exception.
		UICamera.selectedObject = null;

		// Animate in/play animation
		animateIn();
	}

	void OnDisable() {
		ToggleButtons(false);

		// Animate out/stop animation
		animateOut();
	}

	/// <summary>
	/// Call this only while the dialog is active, since every lookup here goes through
	/// GameObject.Find. For None the label text is left as it was, but the stars and trophy are
	/// still hidden.
	/// </summary>
	public static void setMode(AreYouSureMode newMode) {
		currentMode = newMode;
		
		UILabel are_you_sure_label = GameObject.Find("AreYouSureLabel").GetComponent<UILabel>();

		if (currentMode == AreYouSureMode.QuitTheGame) {
			are_you_sure_label.text = LocalisedString.loc("Are you sure you want to quit?");
		}
		else if (currentMode == AreYouSureMode.ResetSaveGame) {
			// Warning about losing game data with IAP
			are_you_sure_label.text = "%CROSS %CROSS %CROSS\n" + LocalisedString.loc("Are you sure you want to reset your save game?") + "\n";
			if (PlatformCommunicator.IsRestoreIAPAvailable()) {
				are_you_sure_label.text += LocalisedString.loc("Warning: you will lose ALL in-game progress. If you've purchased any IAP you'll need to restore previous purchases from the shop. This cannot be undone!");
			}
			else {
				are_you_sure_label.text += LocalisedString.loc("Warning: you will lose ALL in-game progress. This cannot be undone!");
			}
		}
		else if (currentMode == AreYouSureMode.StarTimerSlowdownPurchase) {
			string localised_message = LocalisedString.loc("Having problems earning all three stars? Try purchasing Star Timer Slowdown to slow down the timer!") + LocalisedString.loc("Get it now?");
			var purchase_price = PlatformCommunicator.GetProductPrice("org.calnelia.safecracker.startimerslowdown");
			// An empty price adds no brackets. A price of "0.99" gives "... Get it now? (0.99)".
			if (!purchase_price.Equals(string.Empty)) {
				localised_message += " (" + purchase_price + ")";
			}
			are_you_sure_label.text = localised_message;
		}
		else if (currentMode == AreYouSureMode.TimeAttackPurchase) {
			string localised_message = LocalisedString.loc("Congratulations! You got 3 stars in all cogs in this layer and gained access to Time Attack mode! Can you activate all the switches in the target time?") + LocalisedString.loc("Purchase Time Attack now?");
			var purchase_price = PlatformCommunicator.GetProductPrice("org.calnelia.safecracker.timeattackmode");
			if (!purchase_price.Equals(string.Empty)) {
				localised_message += " (" + purchase_price  + ")";
			}
			are_you_sure_label.text = localised_message;
		}
		else if (currentMode == AreYouSureMode.LevelPack1Purchase) {
			string localised_message = LocalisedString.loc("Level Pack %i");
			// The "%i" token is substituted after lookup, so translations must keep "%i" in their
			// text.
			localised_message = localised_message.Replace("%i", "1");
			localised_message += "\n\n" + LocalisedString.loc("64 new levels with new dangers to avoid! Tackle sticky goo, magnets and dangerous fire pits!") + LocalisedString.loc("Get it now?");
			var purchase_price = PlatformCommunicator.GetProductPrice("org.calnelia.safecracker.levelpack1");
			if (!purchase_price.Equals(string.Empty)) {
				localised_message += " (" + purchase_price + ")";
			}
			are_you_sure_label.text = localised_message;
		}

		// Star Timer Slowdown and Time Attack have extra images
		for(int i = 0; i < 3; ++i) {
			GameObject.Find("AreYouSureStar" + i).GetComponent<UISprite>().enabled = (currentMode == AreYouSureMode.StarTimerSlowdownPurchase);
		}
		GameObject.Find("AreYouSureTimeAttackTrophy").GetComponent<UISprite>().enabled = (currentMode == AreYouSureMode.TimeAttackPurchase);
		
	}

	public static AreYouSureMode getCurrentMode() {
		return currentMode;
	}
	
	/// <summary>
	/// With mode None only the button sound plays.
	/// </summary>
	public static void userClickedYes() {

		SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed, null);

		if(currentMode == AreYouSureMode.QuitTheGame) {
				// Quit the game
				Application.Quit();
		}
		else if(currentMode == AreYouSureMode.ResetSaveGame) {

			// Reset the save games
			GameSaveManager.resetSavedUserData(false);

			// The save data is reset before the title screen script takes over.
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.TitleScreen);
		}
		else if(currentMode == AreYouSureMode.StarTimerSlowdownPurchase) {
			// Switch to loading screen camera script, which will initialise the store and attempt to load the appropriate IAP
			LoadingScreenCameraScript.productNameToPurchase = LocalisedString.loc("Star Timer Slowdown");
			LoadingScreenCameraScript.productIdToPurchase = "org.calnelia.safecracker.startimerslowdown";
			// The store flow is handed the screen to record as last active: LevelComplete here and
			// for Time Attack, LockSelect for the level pack.
			LoadingScreenCameraScript.lastActiveCameraScript = SceneLoader.CameraScript.LevelComplete;
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.LoadingScreen);
		}
		else if(currentMode == AreYouSureMode.TimeAttackPurchase) {
			// Switch to loading screen camera script, which will initialise the store and attempt to load the appropriate IAP
			LoadingScreenCameraScript.productNameToPurchase = LocalisedString.loc("Time Attack Mode");
			LoadingScreenCameraScript.productIdToPurchase = "org.calnelia.safecracker.timeattackmode";
			LoadingScreenCameraScript.lastActiveCameraScript = SceneLoader.CameraScript.LevelComplete;
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.LoadingScreen);
		}
		else if(currentMode == AreYouSureMode.LevelPack1Purchase) {
			// Switch to loading screen camera script, which will initialise the store and attempt to load the appropriate IAP
			string localised_message = LocalisedString.loc("Level Pack %i");
			localised_message = localised_message.Replace("%i", "1");
			// This reuses the same "%i" substitution as the dialog text, so the product name
			// matches what was shown.
			LoadingScreenCameraScript.productNameToPurchase = localised_message;
			LoadingScreenCameraScript.productIdToPurchase = "org.calnelia.safecracker.levelpack1";
			LoadingScreenCameraScript.lastActiveCameraScript = SceneLoader.CameraScript.LockSelect;
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.LoadingScreen);
		}
	}
	
	public static void userClickedNo() {

		SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressedBack, null);

		if(currentMode == AreYouSureMode.QuitTheGame) {
			// Go back to the title screen and do nothing
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.TitleScreen);
		}
		else if(currentMode == AreYouSureMode.ResetSaveGame) {
			// Go back to the options screen and do nothing
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.OptionsScreen);
		}
		else if(currentMode == AreYouSureMode.StarTimerSlowdownPurchase) {

			// Force click retry when using back from Star Timer Slowdown
			GUIButtonActionScript.ForceClick("LevelCompleteRetry");
		}
		else if(currentMode == AreYouSureMode.TimeAttackPurchase) {
			// Go back to level complete, making the green VIP room visible again
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.LevelComplete);
		}
		else if(currentMode == AreYouSureMode.LevelPack1Purchase) {

			// Go back to lock select
			TitleScreenCameraScript.isGoingToOptionsScreen = false;
			// The camera animation starts before the camera script changes to LockSelect.
			Camera.main.GetComponent<CameraAnimationHelper>().PlayCameraAnimation(CameraAnimationHelper.CameraAnimation.TitleScreenToLockSelect);
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.LockSelect);

			// Show popup advert
			PlatformCommunicator.ShowPopupAdvert();
		}
	}
	
	void animateIn() {
		
		// Fade main camera music slightly to say this is a modal dialog
		Camera.main.GetComponent<CameraAnimationHelper>().faderTargetAlpha = 0.8f;
		
		// Show the UI panel here if it isn't enabled since the sliding position currently listens to this
		uiPanel.transform.localPosition = Vector3.zero;
		
		// Slide in the content container
		GameObject uiContentContainer = GameObject.Find("AreYouSureScreenContentContainer");
		TweenPosition uiContentTween = uiContentContainer.GetComponent<TweenPosition>();
		// Snapping to the tween's start each time means Play(true) always slides in from the same
		// place, even after a half-finished slide out.
		uiContentContainer.transform.localPosition = uiContentTween.from;
		uiContentTween.Play(true);
	}

	public void animateOut() {

		// Play the tween animation
		// Play(false) runs the tween backwards, towards its from position.
		GameObject.Find("AreYouSureScreenContentContainer").GetComponent<TweenPosition>().Play(false);
	}

	// Turn on and off buttons which are animating for reasons
	void ToggleButtons(bool isEnabled) {
		
		string[] buttonList = new string[2] {
			"AreYouSureScreenYesButton",
			"AreYouSureScreenNoButton"
		};
		
		foreach (string buttonName in buttonList) {
			UIButton button = GameObject.Find(buttonName).GetComponent<UIButton>();
			// The buttons are disabled in OnDisable, and Update checks isEnabled on the No button,
			// so Escape cannot fire No while the dialog is going away.
			button.isEnabled = isEnabled;
		}
	}

	void Update()
	{
		// Focus on No button on PC
		if (UICamera.selectedObject == null) {
			// The first directional input made with nothing selected selects No, so a controller
			// starts on the safe choice.
			if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0 || Input.GetAxis("InGameHorizontal") != 0) {
				UICamera.selectedObject = GameObject.Find("AreYouSureScreenNoButton");
			}
		}

		// ESC, Enter/Start on PC OR ESC on Android for the back button (returns to No)
		if(Input.GetKeyUp(KeyCode.Escape) || ((UICamera.selectedObject == null) && Input.GetKeyUp(KeyCode.Return)) || Input.GetKeyUp(KeyCode.JoystickButton7)) {
			// Only if No button enabled
			if (GameObject.Find("AreYouSureScreenNoButton").GetComponent<UIButton>().isEnabled) {
				// This goes through the named button action rather than calling userClickedNo, so
				// it takes the same path as a click.
				GUIButtonActionScript.ForceClick("AreYouSureNo");
			}
		}
	}
}
