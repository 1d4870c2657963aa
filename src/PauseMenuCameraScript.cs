/*
 * Runs the in-game pause menu. Enabling this component shows the panel, turns the buttons on,
 * slows game time to almost nothing, stops the star-running-out sound and plays the intro tweens.
 * Disabling it turns the buttons off, restores normal time and reverses the tweens. Each opening
 * rebuilds the control-method labels from the saved input type, with tick or cross markers, and
 * lays out the touch buttons depending on whether the device has an accelerometer. Update handles
 * default selection, treats Escape or joystick button 7 as Resume, and eases the camera fader
 * towards translucent black.
 */
using UnityEngine;

public class PauseMenuCameraScript : MonoBehaviour
{
	public static PauseMenuCameraScript instance = null;
	
	static GameObject uiPanel;
	
	void Awake()
	{
		instance = this;
		// The panel is looked up while it is still active, since GameObject.Find skips inactive
		// objects, and it is hidden only after its labels are set.
		uiPanel = GameObject.Find("PauseMenuPanel");
		
		SetupDefaultLocalisation();

		uiPanel.SetActive(false);
	}
	
	void SetupDefaultLocalisation()
	{
		UILabel uiLabel;

		uiLabel = GameObject.Find("PauseMenuMenuButtonLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
		uiLabel.text = "%quit "+LocalisedString.loc("Menu");
		
		uiLabel = GameObject.Find("PauseMenuRestartButtonLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
		uiLabel.text = "%restart"+LocalisedString.loc("Restart");
		
		uiLabel = GameObject.Find("PauseMenuResumeButtonLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
		uiLabel.text = LocalisedString.loc("Resume")+" >";

		uiLabel = GameObject.Find("PauseMenuControlsLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
		uiLabel.text = LocalisedString.loc("Control Method")+":";
		
		// Only the fonts of the three control-method labels are set here; their text depends on
		// the current input type and is written in animateIn.
		uiLabel = GameObject.Find("PauseMenuTiltButtonLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
		
		uiLabel = GameObject.Find("PauseMenuTouchButtonButtonsLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
		
		uiLabel = GameObject.Find("PauseMenuTouchButtonFullscreenLabel").GetComponent<UILabel>();
		uiLabel.font = LocalisedString.heavyFont;
	}

	void OnEnable()
	{
		uiPanel.SetActive(true);
		ToggleButtons(true);
		
		// Game time is scaled to a tiny nonzero value rather than stopped; OnDisable puts it back
		// to 1.
		Time.timeScale = 0.0000000001f;
		SFXControllerScript.instance.stopSFX(AudioSFX.StarRunningOut);

		UICamera.selectedObject = null;

		animateIn();
	}
	
	void OnDisable()
	{
		ToggleButtons(false);

		Time.timeScale = 1;

		animateOut();
	}
	
	void animateIn()
	{
		// Left everything back to being centred
		GameObject.Find("PauseMenuPanel").transform.localPosition = Vector3.zero;
		
		CogInnerScript.InputType currInput = GameSaveManager.getControlMethod();

		GameObject buttonTilt = GameObject.Find("PauseMenuTiltButton");
		// Once the tilt button has been deactivated, Find no longer returns it on later openings,
		// which is why it is null-checked here and in ToggleButtons.
		if (buttonTilt)
		{
			buttonTilt.SetActive(SystemInfo.supportsAccelerometer);
		}
		
		GameObject buttonsButton = GameObject.Find("PauseMenuTouchButtonsButton");
		GameObject fullscreenButton = GameObject.Find("PauseMenuTouchFullscreenButton");
		
		if (SystemInfo.supportsAccelerometer)
		{
			GameObject labelTilt = GameObject.Find("PauseMenuTiltButtonLabel");
			if (labelTilt)
			{
				labelTilt.GetComponent<UILabel>().text = ((currInput == CogInnerScript.InputType.Tilt) ? "%TICK " : "%CROSS ") + LocalisedString.loc("Tilt");
			}
			
			// Centre the "touch" button containing the other buttons
			buttonsButton.transform.localPosition = new Vector3(0.1572994f, -0.1322682f, -0.2135972f);
			fullscreenButton.transform.localPosition = new Vector3(0.8682331f, -0.1322682f, -0.2135972f);
		}
		else
		{
			buttonsButton.transform.localPosition = new Vector3(0.5111647f,  -0.1322682f, -0.2135972f);
			fullscreenButton.transform.localPosition = new Vector3(1.2221f,  -0.1322682f, -0.2135972f);
		}

		GameObject.Find("PauseMenuTouchButtonButtonsLabel").GetComponent<UILabel>().text = (((currInput == CogInnerScript.InputType.Buttons) ? "%TICK " : "%CROSS ") + LocalisedString.loc("Touch") +"\n("+LocalisedString.loc("Buttons")+")");
		GameObject.Find("PauseMenuTouchButtonFullscreenLabel").GetComponent<UILabel>().text = ((currInput == CogInnerScript.InputType.FullscreenButtons) ? "%TICK " : "%CROSS ") + LocalisedString.loc("Touch") + "\n(" + LocalisedString.loc("Fullscreen") + ")";
		
		GameObject footer = GameObject.Find("PauseMenuFooterContainer");
		if (footer)
		{
			footer.GetComponent<TweenPosition>().Play(true);
		}
		
		// Play tweens
		GameObject content = GameObject.Find("PauseMenuContentContainer");
		content.GetComponent<TweenPosition>().Play(true);
		content.GetComponent<TweenRotation>().Play(true);
	}
	
	public void animateOut()
	{
		GameObject footer = GameObject.Find("PauseMenuFooterContainer");
		if (footer)
		{
			footer.GetComponent<TweenPosition>().Play(false);
		}
		
		// Play tweens
		GameObject content = GameObject.Find("PauseMenuContentContainer");
		content.GetComponent<TweenPosition>().Play(false);
		content.GetComponent<TweenRotation>().Play(false);
	}
	
	void ToggleButtons(bool isEnabled)
	{
		string[] buttonNames = {
			"PauseMenuMenuButton",
			"PauseMenuRestartButton",
			"PauseMenuResumeButton",
			"PauseMenuTiltButton",
			"PauseMenuTouchButtonsButton",
			"PauseMenuTouchFullscreenButton"
		};
		
		foreach (string buttonName in buttonNames)
		{
			GameObject button = GameObject.Find(buttonName);
			if (button)
			{
				button.GetComponent<UIButton>().isEnabled = isEnabled;
			}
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
				// Resume becomes the default selection on the first directional input when nothing
				// is selected.
				UICamera.selectedObject = GameObject.Find("PauseMenuResumeButton");
			}
		}

		if ((Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton7)) &&
		    GameObject.Find("PauseMenuResumeButton").GetComponent<UIButton>().isEnabled == true)
		{
			GUIButtonActionScript.ForceClick("PauseMenuResume");
		}

		CameraAnimationHelper camAnim = Camera.main.GetComponent<CameraAnimationHelper>();
		// This uses a fixed 5% step per frame rather than Time.deltaTime, so it still advances
		// while timeScale is near zero; starting from a clear fader, alpha reaches 0.035 after one
		// frame and then approaches 0.7 as the colour channels move towards black.
		camAnim.SetFaderColour(Color.Lerp(camAnim.GetFaderColour(), new Color(0, 0, 0, 0.7f), 0.05f));
	}
}
