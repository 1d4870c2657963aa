/*
 * Drives the options screen. Its labels are localised once, and enabling or disabling this
 * component shows the panel, switches its buttons on or off and plays the slide-in or slide-out
 * tweens. Each time the screen opens, the music and sound-effect labels are refreshed from the
 * saved mute flags. The achievements and leaderboards buttons are then enabled and positioned
 * according to platform availability. While the component is enabled, Update gives keyboard or pad
 * users a default selection and maps Escape or joystick button 7 to the back button.
 */
using UnityEngine;

public class OptionsScreenCameraScript : MonoBehaviour
{
	public static OptionsScreenCameraScript instance = null;

	static GameObject uiPanel;

	void Awake()
	{
		instance = this;
		// GameObject.Find only returns active objects, so the panel is looked up and its labels
		// localised before it is hidden; later openings rely on this cached static reference.
		uiPanel = GameObject.Find("OptionsScreenPanel");

		SetupDefaultLocalisation();

		uiPanel.SetActive(false);
	}

	void SetupDefaultLocalisation()
	{
		UILabel uiLabel;

		uiLabel = GameObject.Find("OptionsScreenBackButtonLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
		uiLabel.text = "< "+LocalisedString.loc("Back");
		
		uiLabel = GameObject.Find("OptionsScreenAchievementsButtonLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
		uiLabel.text = LocalisedString.loc("Achievements");
		
		uiLabel = GameObject.Find("OptionsScreenLeaderboardsButtonLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
		uiLabel.text = LocalisedString.loc("Leaderboards");

		uiLabel = GameObject.Find("OptionsScreenMusicButtonLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
		// The tick marker is only a default; animateIn rewrites it from the saved mute state each
		// time the screen opens.
		uiLabel.text = "%TICK "+LocalisedString.loc("Music");
		
		uiLabel = GameObject.Find("OptionsScreenSFXButtonLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
		uiLabel.text = "%TICK "+LocalisedString.loc("Sound Effects");

		uiLabel = GameObject.Find("OptionsScreenResetSaveGameButtonLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
		uiLabel.text = LocalisedString.loc("Reset Game");

		uiLabel = GameObject.Find("OptionsScreenCreditsButtonLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
		uiLabel.text = LocalisedString.loc("Credits");
		
		uiLabel = GameObject.Find("OptionsScreenHeaderLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
		uiLabel.text = LocalisedString.loc("Options");
	}

	void OnEnable()
	{
		uiPanel.SetActive(true);
		// animateIn runs after this, so its per-platform enabling of the achievements and
		// leaderboards buttons overrides the blanket enable here.
		ToggleButtons(true);

		// With nothing selected, Update picks the SFX button on the first directional input.
		UICamera.selectedObject = null;

		animateIn();
	}

	void OnDisable()
	{
		ToggleButtons(false);

		animateOut();
	}



	void animateIn()
	{
		// Darken the background
		Camera.main.GetComponent<CameraAnimationHelper>().faderTargetAlpha = 0.7f;
		
		// Left everything back to being centred
		GameObject.Find("OptionsScreenPanel").transform.localPosition = Vector3.zero;
		
		Vector3 buttonPosition = Vector3.zero;

		GameObject.Find("OptionsScreenMusicButtonLabel").GetComponent<UILabel>().text = (GameSaveManager.isMusicMuted() ? "%CROSS " : "%TICK ")+LocalisedString.loc("Music");
		GameObject.Find("OptionsScreenSFXButtonLabel").GetComponent<UILabel>().text = (GameSaveManager.isSFXMuted() ? "%CROSS " : "%TICK ")+LocalisedString.loc("Sound Effects");

		bool isAvail = PlatformCommunicator.AreAchievementsAvailable();
		GameObject achievementsButton = GameObject.Find("OptionsScreenAchievementsButton");
		achievementsButton.GetComponent<UIButton>().isEnabled = isAvail;
		buttonPosition = achievementsButton.transform.localPosition;
		// An unavailable button is both disabled and moved to x 400; an available one goes back to
		// its fixed x, keeping its y and z.
		buttonPosition.x = isAvail ? -0.6038297f : 400f;
		achievementsButton.transform.localPosition = buttonPosition;
		
		isAvail = PlatformCommunicator.AreLeaderboardsAvailable();
		GameObject leaderboardsButton = GameObject.Find("OptionsScreenLeaderboardsButton");
		leaderboardsButton.GetComponent<UIButton>().isEnabled = isAvail;
		buttonPosition = leaderboardsButton.transform.localPosition;
		buttonPosition.x = isAvail ? 0.5939366f : 400f;
		leaderboardsButton.transform.localPosition = buttonPosition;
		

		
		// Play tweens
		GameObject.Find("OptionsScreenButtonsContainerLeft").GetComponent<TweenPosition>().Play(true);
		GameObject.Find("OptionsScreenButtonsContainerRight").GetComponent<TweenPosition>().Play(true);
		GameObject.Find("OptionsScreenBackContainer").GetComponent<TweenPosition>().Play(true);
	}

	void animateOut()
	{
		// Play(false) runs the same three tweens that animateIn starts, in reverse.
		GameObject.Find("OptionsScreenButtonsContainerLeft").GetComponent<TweenPosition>().Play(false);
		GameObject.Find("OptionsScreenButtonsContainerRight").GetComponent<TweenPosition>().Play(false);
		GameObject.Find("OptionsScreenBackContainer").GetComponent<TweenPosition>().Play(false);
	}




	void ToggleButtons(bool isEnabled)
	{
		string[] buttonNames = {
			"OptionsScreenBackButton",
			"OptionsScreenAchievementsButton",
			"OptionsScreenLeaderboardsButton",
			"OptionsScreenMusicButton",
			"OptionsScreenSFXButton",
			"OptionsScreenResetSaveGameButton",
			"OptionsScreenCreditsButton"
		};
	
		foreach (string buttonName in buttonNames)
		{
			GameObject.Find(buttonName).GetComponent<UIButton>().isEnabled = isEnabled;
		}
	}



	void Update()
	{
		if (UICamera.selectedObject == null)
		{
			if (Input.GetAxis("Horizontal") != 0	||
				Input.GetAxis("Vertical") != 0		||
				Input.GetAxis("InGameHorizontal") != 0)
			{
				UICamera.selectedObject = GameObject.Find("OptionsScreenSFXButton");
			}
		}

		// GetKeyUp fires once on release, and the back click is only forced while the back button
		// is enabled.
		if ((Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton7)) &&
		    GameObject.Find("OptionsScreenBackButton").GetComponent<UIButton>().isEnabled == true)
		{
			GUIButtonActionScript.ForceClick("OptionsScreenBack");
		}
	}
}
