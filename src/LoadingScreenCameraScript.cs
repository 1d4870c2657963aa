/*
 * Shows a modal purchase screen while a store request runs, then returns to the previous camera
 * script. Callers set productIdToPurchase, and productNameToPurchase for the label, before
 * enabling the component. Enabling shows the panel, dims the scene, tweens the content in and,
 * after a two-second coroutine wait, asks PlatformCommunicator to restore purchases or buy that
 * id. Disabling tweens the content out, and doFinishedLoading switches back to
 * lastActiveCameraScript. Update keeps the spinner turning and maps Escape or joystick button 7 to
 * the cancel button.
 */
using UnityEngine;
using System;
using System.Collections;

public class LoadingScreenCameraScript : MonoBehaviour {
	public static LoadingScreenCameraScript instance = null;
	private static GameObject uiPanel = null;

	public static string productNameToPurchase;
	public static string productIdToPurchase;
	
	public static SceneLoader.CameraScript lastActiveCameraScript;

	void Awake() {
		instance = this;
		
		uiPanel = GameObject.Find("LoadingScreenPanel");
		SetupDefaultLocalisation();
		// The labels are filled in first because GameObject.Find only returns active objects, so
		// they could not be found once the panel is hidden.
		uiPanel.SetActive(false);
	}
	
	void SetupDefaultLocalisation() {
		UILabel cancelTitle = GameObject.Find("LoadingScreenCancelButtonLabel").GetComponent<UILabel>();
		cancelTitle.font = LocalisedString.heavyFont;
		cancelTitle.text = "%CROSS " + LocalisedString.loc("Cancel");
		
		UILabel infoLabel = GameObject.Find("LoadingScreenInfoLabel").GetComponent<UILabel>();
		infoLabel.font = LocalisedString.lightFont;
		infoLabel.text = LocalisedString.loc("Purchasing") + "\n" + LocalisedString.loc("Please wait...");
	}
	
	void OnEnable() {
		// Activated before ToggleButtons for the same reason: Find cannot reach the cancel button
		// inside an inactive panel.
		uiPanel.SetActive(true);
		ToggleButtons(true);
		
		// Clearing the selection lets Update give focus to the cancel button on the first
		// directional input.
		UICamera.selectedObject = null;
		animateIn();
	}

	void OnDisable() {
		ToggleButtons(false);
		animateOut();
	}
	
	void animateIn() {
		Camera.main.GetComponent<CameraAnimationHelper>().faderTargetAlpha = 0.7f;

		GameObject popupPanel = GameObject.Find("LoadingScreenPanel");
		popupPanel.transform.localPosition = Vector3.zero;

		GameObject label = GameObject.Find("LoadingScreenInfoLabel");
		if (label && productNameToPurchase != null) {
			UILabel infoLabel = label.GetComponent<UILabel>();
			// The id is read whenever a name is set, so productIdToPurchase must not be null then;
			// startPurchase reads the same id again unconditionally.
			if (productIdToPurchase.Equals("%restorepreviouspurchases")) {
				infoLabel.text = LocalisedString.loc("Restoring Previous Purchases") + "\n" + LocalisedString.loc("Please wait...");
			} else {
				infoLabel.text = LocalisedString.loc("Purchasing") + " " + productNameToPurchase + "\n" + LocalisedString.loc("Please wait...");
			}
		}

		GameObject.Find("LoadingScreenContentContainer").GetComponent<TweenPosition>().Play(true);

		StartCoroutine(startPurchase());
	}

	IEnumerator startPurchase() {
		yield return new WaitForSeconds(2.0f);
		if (productIdToPurchase.Equals("%restorepreviouspurchases")) {
			PlatformCommunicator.RestorePreviousPurchases();
		} else {
			PlatformCommunicator.PurchaseProduct(productIdToPurchase);
		}
	}

	void animateOut() {
		GameObject.Find("LoadingScreenContentContainer").GetComponent<TweenPosition>().Play(false);
	}
	
	/// <summary>
	/// Does nothing unless this loading screen is the enabled script; when returning to LockSelect
	/// it also replays that screen's animateIn.
	/// </summary>
	public static void doFinishedLoading() {
		if (!SceneLoader.scriptContainer.GetComponent<LoadingScreenCameraScript>().enabled) {
			return;
		}
		
		if (SceneLoader.scriptContainer.GetComponent<LoadingScreenCameraScript>().enabled) {
			SceneLoader.changeCameraScript(lastActiveCameraScript);
		}

		if (lastActiveCameraScript == SceneLoader.CameraScript.LockSelect) {
			LockSelectCameraScript.instance.animateIn();
		}
	}
	
	void ToggleButtons(bool isEnabled) {
		string[] buttonArray = new string[] { "LoadingScreenCancelButton"
		};
		
		for (int i = 0; i < buttonArray.Length; i++) {
			GameObject.Find(buttonArray[i]).GetComponent<UIButton>().isEnabled = isEnabled;
		}
	}

	/// <summary>
	/// Escape and joystick button 7 fire once, on release.
	/// </summary>
	void Update() {
		if (UICamera.selectedObject == null) {
			if ((Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0 || Input.GetAxis("InGameHorizontal") != 0)) {
				UICamera.selectedObject = GameObject.Find("LoadingScreenCancelButton");
			}
		}

		if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton7)) {
			GUIButtonActionScript.ForceClick("LoadingScreenCancel");
		}
		
		GameObject spinningIndicator = GameObject.Find("LoadingScreenSpinningIndicator");
		Vector3 spinningIndicatorRotation = spinningIndicator.transform.localEulerAngles;
		// Turns 5 degrees per frame, so the speed depends on frame rate; a z of 3 becomes -2 and
		// is wrapped to 358.
		spinningIndicatorRotation.z -= 5.0f;
		if (spinningIndicatorRotation.z < 0) {
			spinningIndicatorRotation.z += 360.0f;
		}
		spinningIndicator.transform.localEulerAngles = spinningIndicatorRotation;
	}
}
