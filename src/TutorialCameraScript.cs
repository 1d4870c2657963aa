/*
 * Drives the rotation tutorial screen. On enable it shows the panel, resets the hints and starts a
 * timed loop that switches finger, label and arrow hints between anti-clockwise and clockwise
 * while spinning a cog to match. Update moves to the next state by elapsed time and steers the cog
 * speed, and changeState applies each state's visuals. On first viewing the OK button stays
 * off-screen until the loop first reaches Delay2, and the keyboard and controller shortcuts only
 * work once it is active.
 */
using UnityEngine;

public class TutorialCameraScript : MonoBehaviour 
{
	/// <summary>
	/// Update steps through these in numeric order and wraps from Delay2 back to RotatingLeft, so
	/// Intro runs only once per enable; reordering the values changes the sequence.
	/// </summary>
	private enum TutorialState
	{
		Intro = 0,
		RotatingLeft = 1,
		Delay1 = 2,
		RotatingRight = 3,
		Delay2 = 4
	};
	
	private static GameObject uiPanel;
	private static GameObject tutorialCog;
	
	/// <summary>
	/// Together with lastStateChangeTime, which holds Time.time at the last changeState call, this
	/// tells Update how long the current state has lasted.
	/// </summary>
	private TutorialState currentState;
	private float lastStateChangeTime;

	public static TutorialCameraScript instance = null;

	/// <summary>
	/// Set to true from the start after a previous viewing, or on first reaching Delay2; it gates
	/// auto-selection and the keyboard shortcuts.
	/// </summary>
	private bool nextButtonActive;

	/// <summary>
	/// Degrees added to the cog's rotation each frame, signed by direction and clamped to plus or
	/// minus cogMaxRotationSpeed.
	/// </summary>
	private float cogRotationSpeed;
	private float cogMaxRotationSpeed = 2.5f;
	
	/// <summary>
	/// With rightSideHasAnimated, this makes each side's labels and arrow fade in only the first
	/// time its rotating state is entered after animateIn clears the flags.
	/// </summary>
	private bool leftSideHasAnimated;
	private bool rightSideHasAnimated;

	private void Awake()
	{
		instance = this;
		
		uiPanel = GameObject.Find("TutorialPanel");
		
		SetupDefaultLocalisation();
		
		tutorialCog = GameObject.Find("TutorialCog");
		
		// Hidden here; when the component is enabled, Unity calls OnEnable right after Awake, and
		// that shows the panel again.
		uiPanel.SetActive(false);
	}
	
	private void SetupDefaultLocalisation()
	{
		UILabel label = GameObject.Find("TutorialFooterLeftLabel").GetComponent<UILabel>();
		label.font = LocalisedString.lightFont;
		label.text = LocalisedString.loc("Touch & hold to rotate");
		
		label = GameObject.Find("TutorialFooterRightLabel").GetComponent<UILabel>();
		label.font = LocalisedString.lightFont;
		label.text = LocalisedString.loc("Touch & hold to rotate");
		
		label = GameObject.Find("TutorialFooterLeftLabelBold").GetComponent<UILabel>();
		label.font = LocalisedString.lightFont;
		label.text = LocalisedString.loc("ANTI-CLOCKWISE");
		
		label = GameObject.Find("TutorialFooterRightLabelBold").GetComponent<UILabel>();
		label.font = LocalisedString.lightFont;
		label.text = LocalisedString.loc("CLOCKWISE");
		
		label = GameObject.Find("TutorialNextButtonLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		label.text = LocalisedString.loc("Ok");
	}

	private void OnEnable()
	{
		uiPanel.SetActive(true);
		ToggleButtons(true);

		UICamera.selectedObject = null;
		
		// If the user hasn't seen this panel before, hide the 'OK' button so they can't accidentally press it if they missed the control hints
		bool tutorialAlreadyBeenShown = GameSaveManager.hasTutorialAlreadyBeenShown();
		
		if (!tutorialAlreadyBeenShown)
		{
			// Hide the nextbutton
			GameObject tutorialNextButton = GameObject.Find("TutorialNextButton");
			// Snapping the button to its tween start keeps it hidden until Delay2 plays the tween
			// forward.
			tutorialNextButton.transform.localPosition = tutorialNextButton.GetComponent<TweenPosition>().from;
		}
		
		// Delay2 reads this to decide whether the button still has to be animated in.
		nextButtonActive = tutorialAlreadyBeenShown;
		
		// Intro has no visuals in changeState, so the hints stay hidden for the first 0.75 s.
		changeState(TutorialState.Intro);
		
		// Animate in the scene
		animateIn();
	}

	private void OnDisable()
	{
		ToggleButtons(false);
		
		animateOut();
	}

	private void animateIn()
	{
		Camera.main.GetComponent<CameraAnimationHelper>().faderTargetAlpha = 0.7f;

		// Reset the scene
		GameObject tutorialPanel = GameObject.Find("TutorialPanel");
		tutorialPanel.transform.localPosition = Vector3.zero;
		
		// Animate in the scene elements
		GameObject.Find("TutorialFooterContainer").GetComponent<TweenPosition>().Play(true);
		
		// Clearing the alphas and raising the fingers, then resetting the flags, lets a repeat
		// enable replay the fade-ins.
		GameObject.Find("TutorialArrowLeft").GetComponent<TweenAlpha>().alpha = 0f;
		GameObject.Find("TutorialArrowRight").GetComponent<TweenAlpha>().alpha = 0f;
		GameObject.Find("TutorialFingerLeft").GetComponent<UISprite>().spriteName = "TutorialFingersUp";
		GameObject.Find("TutorialFingerRight").GetComponent<UISprite>().spriteName = "TutorialFingersUp";
		
		GameObject.Find("TutorialFooterLeftLabel").GetComponent<TweenAlpha>().alpha = 0f;
		GameObject.Find("TutorialFooterLeftLabelBold").GetComponent<TweenAlpha>().alpha = 0f;
		GameObject.Find("TutorialFooterRightLabel").GetComponent<TweenAlpha>().alpha = 0f;
		GameObject.Find("TutorialFooterRightLabelBold").GetComponent<TweenAlpha>().alpha = 0f;
		
		leftSideHasAnimated = false;
		rightSideHasAnimated = false;
		
		GameObject.Find("TutorialContentContainer").GetComponent<TweenPosition>().Play(true);
	}
	
	private void animateOut()
	{
		// Animate out the scene elements
		GameObject.Find("TutorialFooterContainer").GetComponent<TweenPosition>().Play(false);
		GameObject.Find("TutorialContentContainer").GetComponent<TweenPosition>().Play(false);
	}

	private void ToggleButtons(bool isEnabled)
	{
		// Only the OK button is toggled: it is enabled in OnEnable and disabled in OnDisable.
		string[] buttons = new string[] { "TutorialNextButton" };
		foreach(string b in buttons)
		{
			GameObject button = GameObject.Find(b);
			button.GetComponent<UIButton>().isEnabled = isEnabled;
		}
	}

	private void changeState(TutorialState newState)
	{
		// Recording the time first restarts the countdown that Update uses for the new state.
		lastStateChangeTime = Time.time;
		currentState = newState;
		
		GameObject leftFinger = GameObject.Find("TutorialFingerLeft");
		GameObject rightFinger = GameObject.Find("TutorialFingerRight");
		
		// Each state changes only what differs from the one before: a finger goes down on its
		// rotating state and back up on the delay that follows.
		if (currentState == TutorialState.RotatingLeft)
		{
			leftFinger.GetComponent<UISprite>().spriteName = "TutorialFingersDown";
			
			if (!leftSideHasAnimated)
			{
				GameObject.Find("TutorialFooterLeftLabel").GetComponent<TweenAlpha>().Play(true);
				GameObject.Find("TutorialFooterLeftLabelBold").GetComponent<TweenAlpha>().Play(true);
				GameObject.Find("TutorialArrowLeft").GetComponent<TweenAlpha>().Play(true);
				leftSideHasAnimated = true;
			}
		}
		else if (currentState == TutorialState.Delay1)
		{
			leftFinger.GetComponent<UISprite>().spriteName = "TutorialFingersUp";
		}
		else if (currentState == TutorialState.RotatingRight)
		{
			rightFinger.GetComponent<UISprite>().spriteName = "TutorialFingersDown";
			
			if (!rightSideHasAnimated)
			{
				GameObject.Find("TutorialFooterRightLabel").GetComponent<TweenAlpha>().Play(true);
				GameObject.Find("TutorialFooterRightLabelBold").GetComponent<TweenAlpha>().Play(true);
				GameObject.Find("TutorialArrowRight").GetComponent<TweenAlpha>().Play(true);
				rightSideHasAnimated = true;
			}
		}
		else if (currentState == TutorialState.Delay2)
		{
			// On first viewing this happens about 6 s after enable: 0.75 + 2.25 + 0.75 + 2.25.
			if (!nextButtonActive)
			{
				nextButtonActive = true;
				// Animate in the confirm button
				GameObject.Find("TutorialNextButton").GetComponent<TweenPosition>().Play(true);
			}
			rightFinger.GetComponent<UISprite>().spriteName = "TutorialFingersUp";
		}
	}

	private void Update()
	{
		float timeOnState = Time.time - lastStateChangeTime;

		// Intro and the delays last 0.75 s and the rotating states 2.25 s; the strict comparison
		// switches on the first frame past that time.
		float timeToStay = 0.75f;
		if (currentState == TutorialState.RotatingLeft || currentState == TutorialState.RotatingRight)
		{
			timeToStay = 2.25f;
		}
		
		if (timeOnState > timeToStay)
		{
			// Example: Delay2 (4) + 1 = 5, which is past Delay2, so it wraps to RotatingLeft (1).
			int nextState = (int)currentState + 1;
			if (nextState > (int)TutorialState.Delay2)
			{
				nextState = (int)TutorialState.RotatingLeft;
			}
			changeState((TutorialState)nextState);
		}
		
		// Animate the background
		if (currentState == TutorialState.RotatingLeft)
		{
			// The change is per frame, not per second, so at 0.15 per frame the speed reaches the
			// 2.5 cap after about 17 frames.
			cogRotationSpeed -= 0.15f;
		}
		else if (currentState == TutorialState.RotatingRight)
		{
			cogRotationSpeed += 0.15f;
		}
		else
		{
			// In Intro and the delays, the speed decays by 10% per frame toward zero.
			cogRotationSpeed *= 0.9f;
		}
		
		// Clamp it
		cogRotationSpeed = Mathf.Clamp(cogRotationSpeed, -cogMaxRotationSpeed, cogMaxRotationSpeed);
		
		// Main cog
		tutorialCog.transform.Rotate(Vector3.forward, cogRotationSpeed, Space.World);

		// Rotate the background cogs
		CogSelectCameraScript.rotateBackgroundCogs(0.15f);
		
		if (nextButtonActive)
		{
			// Handle automatically selecting a button when a control is used without one selected
			if (UICamera.selectedObject == null)
			{
				// Any directional input with nothing selected selects the OK button, so controller
				// navigation has a target.
				if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0 || Input.GetAxis("InGameHorizontal") != 0)
				{
					UICamera.selectedObject = GameObject.Find("TutorialNextButton");
				}
			}
			
			// Move back to the game mode select screen
			if (Input.GetKeyUp(KeyCode.Escape) || 
				(UICamera.selectedObject == null && Input.GetKeyUp(KeyCode.Return)) || 
				Input.GetKeyUp(KeyCode.JoystickButton7))
			{
				// Escape, controller button 7, or Return with nothing selected all go through the
				// same handler as pressing OK.
				GUIButtonActionScript.ForceClick("TutorialNext");
			}
		}
	}
}
