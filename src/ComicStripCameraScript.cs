/*
 * Shows the comic-strip intro panel with a Next button. OnEnable chooses the footer delay from the
 * saved comic flag, records the comic as shown and calls animateIn, which plays the panel tweens
 * and starts a coroutine that times sound effects to the strips' tween delays. Update gives focus
 * to the Next button on directional input and forwards back, Return or joystick input to a forced
 * click on Next.
 */
using UnityEngine;
using System.Collections;
public class ComicStripCameraScript : MonoBehaviour {
	public static ComicStripCameraScript instance = null;
	static GameObject uiPanel;
	public static bool haveAlreadyShownComicThisSession = false;
	/// <summary>
	/// Reset to false in animateIn; once set true, playComicSFX stops at its next check.
	/// </summary>
	public static bool hasNextBeenClicked = false;
	void Awake(){
		instance = this;
		uiPanel = GameObject.Find("ComicStripPanel");
		
		SetupDefaultLocalisation();
		haveAlreadyShownComicThisSession = false;
		uiPanel.SetActive(false);
	}
	
	void SetupDefaultLocalisation(){
		UILabel label = GameObject.Find("ComicStripNextButtonLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		label.text = LocalisedString.loc ("Next") + " >";
	}
	void OnEnable(){
		uiPanel.SetActive(true);
		
		ToggleButtons(true);
		
		UICamera.selectedObject = null;
		
		TweenPosition tweenPos = GameObject.Find("ComicStripFooterContainer").GetComponent<TweenPosition>();
		// The footer holding Next waits 9.5 seconds on a first viewing and 0.25 seconds on later
		// ones; the saved flag is read before it is set on the next line.
		tweenPos.delay = GameSaveManager.hasComicAlreadyBeenShown() ? 0.25f : 9.5f;
		
		GameSaveManager.setComicHasBeenShown();
		
		haveAlreadyShownComicThisSession = true;
		animateIn();
	}
	
	void OnDisable(){
		ToggleButtons(false);
	}
	
	void animateIn(){
		Camera.main.GetComponent<CameraAnimationHelper>().faderTargetAlpha = 0.8f;

		GameObject obj = GameObject.Find("ComicStripPanel");
		obj.transform.localPosition = Vector3.zero;
		obj = GameObject.Find("ComicStripFooterContainer");
		TweenPosition tweenPos = obj.GetComponent<TweenPosition>();
		obj.transform.localPosition = tweenPos.from;
		tweenPos.Play(true);
		
		tweenPos = GameObject.Find("ComicStripContentContainer").GetComponent<TweenPosition>();
		tweenPos.Play(true);
		
		// Strips 0 to 2 each restart their background colour, their moving part's colour and its
		// position tween from the start values.
		for (int i = 0; i < 3; i++){
			TweenColor tweenCol =  GameObject.Find("ComicStrip" + i + "Bg").GetComponent<TweenColor>();
			tweenCol.color = tweenCol.from;
			tweenCol.Play(true);
			
			GameObject comicMove = GameObject.Find("ComicStrip" + i + "Move");
			tweenCol = comicMove.GetComponent<TweenColor>();
			tweenCol.color = tweenCol.from;
			tweenCol.Play(true);
			
			comicMove.GetComponent<TweenPosition>().Play(true);
		}
		
		hasNextBeenClicked = false;
		
		StartCoroutine(playComicSFX());
	}
	
	/// <summary>
	/// The waits add up, so sounds line up with the strip delays. With delays of 2, 4 and 6, the
	/// first sound plays at 1 s and the second at 4 s (the strip 1 delay). The third plays at 4 +
	/// (7.8 - 4 - 2) = 5.8 s. Each wait is followed by a check that abandons the sequence once Next
	/// has been clicked.
	/// </summary>
	IEnumerator playComicSFX(){
		float comic0Delay = GameObject.Find("ComicStrip0Move").GetComponent<TweenPosition>().delay;
		yield return new WaitForSeconds(comic0Delay * 0.5f);
		
		if(hasNextBeenClicked) { yield break; }
		
		SFXControllerScript.instance.playSFX(AudioSFX.ThiefHmm);
		
		yield return new WaitForSeconds(comic0Delay * 0.5f);
		
		if(hasNextBeenClicked) { yield break; }

		float comic1Delay = GameObject.Find("ComicStrip1Move").GetComponent<TweenPosition>().delay;
		yield return new WaitForSeconds(comic1Delay * 0.8f - comic0Delay);
		
		if(hasNextBeenClicked) { yield break; }
		
		yield return new WaitForSeconds(comic1Delay * 0.2f);
		
		if(hasNextBeenClicked) { yield break; }
		
		SFXControllerScript.instance.playSFX(AudioSFX.NanoHello);

		float comic2Delay = GameObject.Find("ComicStrip2Move").GetComponent<TweenPosition>().delay;
		yield return new WaitForSeconds(comic2Delay * 1.3f - comic1Delay - comic0Delay);
		
		if(hasNextBeenClicked) { yield break; }
		
		SFXControllerScript.instance.playSFX(AudioSFX.NanoIntoVault);
	}
	
	public void animateOut(){
		
		TweenPosition tweenPos = GameObject.Find("ComicStripFooterContainer").GetComponent<TweenPosition>();
		tweenPos.delay = 0;
		// The footer tween is reset before being played in reverse with no delay. The content's
		// reverse tween is shortened to 0.25 seconds.
		tweenPos.Reset();
		tweenPos.Play(false);
		
		tweenPos = GameObject.Find("ComicStripContentContainer").GetComponent<TweenPosition>();
		tweenPos.duration = 0.25f;
		tweenPos.Play(false);
	}
	
	void ToggleButtons(bool isEnabled){
		string[] buttonNames = {"ComicStripNextButton"};
		foreach (string buttonName in buttonNames) {
			GameObject.Find(buttonName).GetComponent<UIButton>().isEnabled = isEnabled;
		}
	}
	
	void Update (){
		if (UICamera.selectedObject == null){
			if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0 || Input.GetAxis("InGameHorizontal") != 0){
				UICamera.selectedObject = GameObject.Find("ComicStripNextButton");
			}
		}
		
		// Triggers on Escape, on joystick button 7, or on Return when nothing has focus, and only
		// while Next is enabled and no camera animation is playing.
		if (Input.GetKeyUp(KeyCode.Escape) || (UICamera.selectedObject == null && Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.JoystickButton7))){
			if (GameObject.Find("ComicStripNextButton").GetComponent<UIButton>().isEnabled && !Camera.main.animation.isPlaying){
				GUIButtonActionScript.ForceClick ("ComicStripNext");
			}
		}
	}
}
