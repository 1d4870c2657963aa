/*
 * Shows the credits panel. Awake sets fonts and localised text, then hides the panel. OnEnable
 * shows it, enables its buttons and tweens the footer and content in from their start positions.
 * OnDisable disables the buttons and plays the tweens in reverse. Update gives the back button
 * focus on directional input and forwards back input to a forced click on it.
 */
using UnityEngine;
public class CreditsCameraScript : MonoBehaviour {
	public static CreditsCameraScript instance = null;
	static GameObject uiPanel;
	void Awake(){
		instance = this;
		uiPanel = GameObject.Find("CreditsPanel");
		
		SetupDefaultLocalisation();
		uiPanel.SetActive(false);
	}
	
	void SetupDefaultLocalisation(){
		UILabel label = GameObject.Find("CreditsScreenBackButtonLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		label.text = "< " +  LocalisedString.loc ("Back");
		
		label = GameObject.Find("CreditsThanksForPlaying").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		label.text = LocalisedString.loc ("Thanks for playing!");

		label = GameObject.Find("CreditsJobTitle1").GetComponent<UILabel>();
		label.font = LocalisedString.lightFont;
		label.text = LocalisedString.loc ("Design, Programming, Biz");
		
		label = GameObject.Find("CreditsJobTitle2").GetComponent<UILabel>();
		label.font = LocalisedString.lightFont;
		label.text = LocalisedString.loc ("Art and Visual Design");
		
		label = GameObject.Find("CreditsJobTitle3").GetComponent<UILabel>();
		label.font = LocalisedString.lightFont;
		label.text = LocalisedString.loc ("Original Soundtrack and SFX");

		label = GameObject.Find("CreditsName1").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		
		label = GameObject.Find("CreditsName2").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		
		label = GameObject.Find("CreditsName3").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		
		label = GameObject.Find("CreditsAdditional").GetComponent<UILabel>();
		label.font = LocalisedString.lightFont;
		// Localised headings are joined with fixed text, separated by blank lines.
		label.text = LocalisedString.loc ("Additional design") + "\nJordan Sample\n\n" +
			LocalisedString.loc ("Launch Trailer") + "\nExample Video Studio\n\n" +
			LocalisedString.loc ("Love and support") + "\nAnna, Beth, Cara\n\n" +
			LocalisedString.loc ("Special thanks") + "\n" + LocalisedString.loc ("All the play testers - you rock!");
	}
	
	void OnEnable(){
		uiPanel.SetActive(true);
		ToggleButtons(true);
		
		UICamera.selectedObject = null;
		animateIn();
	}
	
	void OnDisable(){
		ToggleButtons(false);
		animateOut();
	}
	
	void animateIn(){
		Camera.main.GetComponent<CameraAnimationHelper>().faderTargetAlpha = 0.8f;
		
		// The panel is moved back to its origin and each container is placed at its tween start
		// before playing, so the intro runs from the same point every time.
		uiPanel.transform.localPosition = Vector3.zero;
		GameObject obj = GameObject.Find("CreditsFooterContainer");
		TweenPosition tweenPos = obj.GetComponent<TweenPosition>();
		obj.transform.localPosition = tweenPos.from;
		tweenPos.Play(true);
		
		obj = GameObject.Find("CreditsContentContainer");
		tweenPos = obj.GetComponent<TweenPosition>();
		obj.transform.localPosition = tweenPos.from;
		tweenPos.Play(true);
	}
	
	public void animateOut(){
		TweenPosition tweenPos = GameObject.Find("CreditsFooterContainer").GetComponent<TweenPosition>();
		tweenPos.Play(false);
		
		tweenPos = GameObject.Find("CreditsContentContainer").GetComponent<TweenPosition>();
		tweenPos.Play(false);
	}
	
	void ToggleButtons(bool isEnabled){
		// Covers the back button and the three other credit buttons on the panel.
		string[] buttonNames = {"CreditsScreenBackButton", "CreditsScreenCalneliaButton", "CreditsScreenArtDuoButton", "CreditsScreenStoreVanMusicButton"};
		foreach (string buttonName in buttonNames) {
			GameObject.Find(buttonName).GetComponent<UIButton>().isEnabled = isEnabled;
		}
	}
	
	void Update (){
		if (UICamera.selectedObject == null){
			if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0 || Input.GetAxis("InGameHorizontal") != 0){
				UICamera.selectedObject = GameObject.Find("CreditsScreenBackButton");
			}
		}

		// Triggers on Escape, on joystick button 7, or on Return when nothing has focus, and only
		// while the back button is enabled.
		if (Input.GetKeyUp(KeyCode.Escape) || (UICamera.selectedObject == null && Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.JoystickButton7))){
			if (GameObject.Find("CreditsScreenBackButton").GetComponent<UIButton>().isEnabled){
				GUIButtonActionScript.ForceClick ("CreditsScreenBack");
			}
		}
	}
	
}
