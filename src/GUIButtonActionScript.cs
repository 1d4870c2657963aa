/*
 * Runs the action behind every menu and gameplay button by comparing the component's buttonId
 * string against a long chain of known ids when the UI event camera sends press and click
 * messages. Awake builds one extra GameObject carrying this component and a UIButton, kept in a
 * static field, so ForceClick can run any button's action from code through that helper. Screen
 * changes go through SceneLoader.changeCameraScript. Purchases first store a display name, a
 * product id and a screen to return to in LoadingScreenCameraScript's static fields, then switch
 * to the loading screen. Moving on to the next cog after a level is finished runs as the
 * gotoNextLevel coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
///	This class handles all button actions, for all buttons in every menu. It's VERY big.
/// </summary>
public class GUIButtonActionScript : MonoBehaviour {

	/// <summary>
	/// Shared by every button. OnPress sets it for all ids except the two cog-rotation ones, so
	/// whichever press or release arrived last decides its value.
	/// </summary>
	public static bool isAnyButtonPressed;

	/// <summary>
	/// Picks the branch in OnPress and OnClick. Most ids are matched exactly with Equals. Lock
	/// buttons are matched with Contains and carry their lock number after the prefix. It must be
	/// set before any message arrives, since Equals is called on it directly.
	/// </summary>
	public string buttonId;

	/// <summary>
	/// Holds the helper GameObject, not the component. It is static, so the first Awake in the
	/// scene creates it and every later Awake sees it set and returns.
	/// </summary>
	private static GameObject instance = null;

	/// <summary>
	/// There's a problem with MouseOverAndOutScript where, even if the GUI
	/// component execution order is set to be after it, it will still execute to late, meaning
	/// that if you roll off the button onto the next menu item, it will find out it *did* roll
	/// off the button the frame after the new GUI script executed. This obviously screws things up.
	/// WE MUST the have last-executed GUI script be this one, and the only way to do it seems
	/// to be to make sure this is the LAST GUI element created in the scene - because Awake
	/// calls run in the REVERSE ORDER of what you'd expect. So those are the pains I was talking
	/// about (accidental ninja-highlight-buttons).
	/// </summary>
	void Awake () {
		// AddComponent below runs Awake on the new component straight away. That call reaches this
		// check with instance already set and returns, which is what stops the helper from
		// creating another helper.
		if (instance) {
			return;
		}
		
		// Assigned before the AddComponent calls on purpose. If the order were reversed, the
		// nested Awake would find instance null and build objects without end.
		instance = new GameObject();
		instance.name = "GUIButtonActionScriptInstance";
		instance.AddComponent<GUIButtonActionScript>();
		// OnClick reads and writes the UIButton on its own GameObject, so the helper needs one for
		// actions run through ForceClick.
		instance.AddComponent<UIButton>();
	}

	/// <summary>
	/// Returns false on the mobile, web, console and plugin platforms listed, and true everywhere
	/// else. Only the TitleScreenQuit branch uses it.
	/// </summary>
	private static bool isApplicationQuitAllowed() { 
		return  	Application.platform != RuntimePlatform.IPhonePlayer &&
					Application.platform != RuntimePlatform.Android &&
					Application.platform != RuntimePlatform.NaCl &&
					Application.platform != RuntimePlatform.OSXWebPlayer &&
					Application.platform != RuntimePlatform.WindowsWebPlayer &&
					Application.platform != RuntimePlatform.FlashPlayer &&
					Application.platform != RuntimePlatform.PS3 &&
					Application.platform != RuntimePlatform.WiiPlayer &&
					Application.platform != RuntimePlatform.XBOX360;
	}

	/// <summary>
	/// The two cog-rotation ids write to CogInnerScript.rotateButtonPressed, slot 0 for
	/// anticlockwise and slot 1 for clockwise. The value stays true from the press until the
	/// release message brings false. Every other id writes the shared static flag.
	/// </summary>
	private void OnPress (bool isPressed) {
		if (this.buttonId.Equals("CogRotateAnticlockwise")) {
			CogInnerScript.rotateButtonPressed[0] = isPressed;
		} else if (this.buttonId.Equals("CogRotateClockwise")) {
			CogInnerScript.rotateButtonPressed[1] = isPressed;
		} else {
			GUIButtonActionScript.isAnyButtonPressed = isPressed;
		}
	}

	/// <summary>
	/// Needs Awake to have run at least once, because instance is read without a check. Each call
	/// overwrites the helper's buttonId, so the helper keeps the last forced id. The enable and
	/// disable steps in OnClick act on the helper's UIButton, not on a visible button with that id.
	/// </summary>
	public static void ForceClick(string buttonId) {
		// Remove the current touch on screen - this is because we might be in the middle of a drag,
		// which occured before the level was completed (e.g. the user's finger is still on the screen)
		UICamera.selectedObject = null; 

		// The component is fetched from the helper object, so the action runs there no matter
		// which button normally carries this id.
		GUIButtonActionScript script = instance.GetComponent<GUIButtonActionScript>();
		script.buttonId = buttonId;
		script.OnClick();
	}

	/// <summary>
	/// Cog-rotation buttons act only through OnPress while held. Their clicks return here before
	/// the button would be disabled, so they stay usable.
	/// </summary>
	private void OnClick () {
		if (this.buttonId.Equals("CogRotateAnticlockwise")
			|| this.buttonId.Equals("CogRotateClockwise")) {
			return;
		}
		
		// "Disable" button
		gameObject.GetComponent<UIButton>().isEnabled = false;

		// The pressed button has already been disabled so repeated clicks during a transition are
		// ignored. Branches that leave the user on the same screen set isEnabled back to true, and
		// the others leave it disabled. The first branch that matches wins.
		if (this.buttonId.Equals("TitleScreenStart")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			TitleScreenCameraScript.isGoingToOptionsScreen = true;

			// All three conditions must hold for the level-pack offer to be shown: the lock-select
			// intro has been seen, in-app purchase is available, and the player has not yet been
			// asked about pack 1. Otherwise the flag set above is cleared again and the camera
			// animates straight to lock select, followed by a popup advert.
			if (GameSaveManager.hasLockSelectIntroAlreadyBeenShown() &&
				PlatformCommunicator.IsIAPAvailable() &&
				!GameSaveManager.hasUserAlreadyBeenAskedToPurchaseLevelPack(1) ) {
				
				TitleScreenCameraScript.instance.askToPurchaseLevelPack(1);
			} else {
				TitleScreenCameraScript.isGoingToOptionsScreen = false;
				Camera.main.GetComponent<CameraAnimationHelper>().PlayCameraAnimation(CameraAnimationHelper.CameraAnimation.TitleScreenToLockSelect, false);
				SceneLoader.changeCameraScript(SceneLoader.CameraScript.LockSelect);
				PlatformCommunicator.ShowPopupAdvert();
			}
		} else if (this.buttonId.Equals("TitleScreenShop")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			// Shop and Options set the same title-screen flag as Start does and then switch
			// screens.
			TitleScreenCameraScript.isGoingToOptionsScreen = true;
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.ShopScreen);
		} else if (this.buttonId.Equals("TitleScreenOptions")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			TitleScreenCameraScript.isGoingToOptionsScreen = true;
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.OptionsScreen);
		} else if (this.buttonId.Equals("TitleScreenQuit")) {
			// On platforms where quitting is not allowed, this returns with no sound and no screen
			// change.
			if (!GUIButtonActionScript.isApplicationQuitAllowed()) {
				return;
			}
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressedBack);
			TitleScreenCameraScript.isGoingToOptionsScreen = true;
			// Quitting is not done here. It goes through the confirmation screen, whose mode is
			// set to QuitTheGame right after the switch.
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.AreYouSureScreen);
			AreYouSureCameraScript.setMode(AreYouSureCameraScript.AreYouSureMode.QuitTheGame);
		} else if (this.buttonId.Equals("TitleScreenCalnelia")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			// Opening an external link does not change screen, so the button is enabled again at
			// once. The same pattern repeats for the other link buttons.
			PlatformCommunicator.OpenURLInBrowser("http://www.calnelia.co.uk");
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("TitleScreenFacebook")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			PlatformCommunicator.OpenURLInBrowser("http://tiny.cc/safecrackerfacebook");
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("TitleScreenYoutube")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			PlatformCommunicator.OpenURLInBrowser("http://tiny.cc/safecrackertrailer");
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("OptionsScreenBack")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressedBack);
			// Settings are saved before the title screen is shown again.
			GameSaveManager.saveAll();
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.TitleScreen);
		} else if (this.buttonId.Equals("OptionsScreenMusic")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			// The toggle returns the new muted state. The label is rebuilt as the cross token when
			// muted or the tick token otherwise, followed by the localised word.
			bool endedUpMuted = MusicControllerScript.instance.toggleMusicIsMuted();
			GameObject.Find("OptionsScreenMusicButtonLabel").GetComponent<UILabel>().text = (endedUpMuted ? "%CROSS " : "%TICK ") + LocalisedString.loc("Music");
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("OptionsScreenSFX")) {
			// Unlike the music branch, the toggle happens before the click sound is requested.
			bool endedUpMuted = SFXControllerScript.instance.toggleSFXIsMuted();
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			GameObject.Find("OptionsScreenSFXButtonLabel").GetComponent<UILabel>().text = (endedUpMuted ? "%CROSS " : "%TICK ") + LocalisedString.loc("Sound Effects");
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("OptionsScreenAchievements")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			PlatformCommunicator.ShowAchievements();
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("OptionsScreenLeaderboards")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			PlatformCommunicator.ShowLeaderboard(null);
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("OptionsScreenResetSaveGame")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			// Resetting the save goes through the same confirmation screen as quitting, in
			// ResetSaveGame mode.
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.AreYouSureScreen);
			AreYouSureCameraScript.setMode(AreYouSureCameraScript.AreYouSureMode.ResetSaveGame);
		} else if (this.buttonId.Equals("OptionsScreenCredits")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.CreditsScreen);
		} else if (this.buttonId.Equals("CreditsScreenBack")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressedBack);
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.OptionsScreen);
		} else if (this.buttonId.Equals("CreditsCalnelia")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			PlatformCommunicator.OpenURLInBrowser("http://www.calnelia.co.uk");
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("CreditsElvoNo")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			PlatformCommunicator.OpenURLInBrowser("http://elvonoanimation.co.uk");
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("CreditsTelleVia")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			PlatformCommunicator.OpenURLInBrowser("http://tellevia.com");
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("CreditsRalveTro")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			PlatformCommunicator.OpenURLInBrowser("http://www.ralvetro.eu");
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("AreYouSureYes")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			// The confirmation screen decides what Yes and No do, based on the mode set earlier.
			AreYouSureCameraScript.userClickedYes();
		} else if (this.buttonId.Equals("AreYouSureNo")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			AreYouSureCameraScript.userClickedNo();
		} else if (this.buttonId.Equals("ShopScreenBack")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressedBack);
			GameSaveManager.saveAll();
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.TitleScreen);
		}		
		
		else if (this.buttonId.Equals("ShopScreenRemoveAdverts")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			
			// This is the purchase hand-off used throughout the file. The name is for display, the
			// id names the store product, and lastActiveCameraScript is the screen the loading
			// screen should return to.
			LoadingScreenCameraScript.productNameToPurchase = LocalisedString.loc("Remove Adverts");
			LoadingScreenCameraScript.productIdToPurchase = "org.calnelia.safecracker.removeads";
			LoadingScreenCameraScript.lastActiveCameraScript = SceneLoader.CameraScript.ShopScreen;
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.LoadingScreen);
		} else if (this.buttonId.Equals("ShopScreenRestorePurchases")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			
			LoadingScreenCameraScript.productNameToPurchase = string.Empty;
			// Restoring purchases sets an empty display name and a reserved id in place of a
			// product id.
			LoadingScreenCameraScript.productIdToPurchase = "%restorepreviouspurchases";
			LoadingScreenCameraScript.lastActiveCameraScript = SceneLoader.CameraScript.ShopScreen;
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.LoadingScreen);
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("ShopScreenStarTimerSlowdown")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			
			// If the feature is already owned, the click flips its active flag and rebuilds the
			// label, with the tick token when it is active. If it is not owned, the click starts a
			// purchase instead. Either way the button is enabled again afterwards.
			if (GameSaveManager.hasStarTimerSlowdown()) {
				bool isActive = !GameSaveManager.isStarTimerSlowdownActive();
				GameSaveManager.setIsStarTimerSlowdownActive(isActive);
				
				GameObject.Find("StarTimerSlowdownLabel").GetComponent<UILabel>().text = (isActive ? "%TICK " : "%CROSS ") + LocalisedString.loc("Star Timer Slowdown");
				gameObject.GetComponent<UIButton>().isEnabled = true;
			} else {
				LoadingScreenCameraScript.productNameToPurchase = LocalisedString.loc("Star Timer Slowdown");
				LoadingScreenCameraScript.productIdToPurchase = "org.calnelia.safecracker.startimerslowdown";
				LoadingScreenCameraScript.lastActiveCameraScript = SceneLoader.CameraScript.ShopScreen;
				SceneLoader.changeCameraScript(SceneLoader.CameraScript.LoadingScreen);
			}
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} 
		
		else if (this.buttonId.Equals("ShopScreenTimeAttack")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);

			LoadingScreenCameraScript.productNameToPurchase = LocalisedString.loc("Time Attack Mode");
			LoadingScreenCameraScript.productIdToPurchase = "org.calnelia.safecracker.timeattackmode";
			LoadingScreenCameraScript.lastActiveCameraScript = SceneLoader.CameraScript.ShopScreen;
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.LoadingScreen);
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("LoadingScreenCancel")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressedBack);
			// Cancel calls doFinishedLoading directly to end the loading screen.
			LoadingScreenCameraScript.doFinishedLoading();
		} else if (this.buttonId.Equals("LockSelectBack")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressedBack);
			TitleScreenCameraScript.isGoingToOptionsScreen = false;
			// This plays the same animation the Start path uses, with true in place of false,
			// before switching back to the title screen.
			Camera.main.GetComponent<CameraAnimationHelper>().PlayCameraAnimation(CameraAnimationHelper.CameraAnimation.TitleScreenToLockSelect, true);
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.TitleScreen);
		} else if (this.buttonId.Contains("LockSelectLock")) {
			// Clicks are ignored unless the lock-select script is enabled, which means this screen
			// is the active one.
			if (!SceneLoader.scriptContainer.GetComponent<LockSelectCameraScript>().enabled) { return; }
			
			// A click that arrives while the lock list is being dragged is ignored, and the button
			// is made usable again.
			if (LockSelectCameraScript.isDragging) {
				gameObject.GetComponent<UIButton>().isEnabled = true;
				return;
			}
			
			// The prefix is removed and the remainder is parsed, so "LockSelectLock3" gives 3.
			int lockIndex = int.Parse(this.buttonId.Replace("LockSelectLock", string.Empty));
			
			if (GameSaveManager.isLockUnlocked(lockIndex)) {
				// audio is this component's own AudioSource and is passed to playSFX along with
				// the effect.
				SFXControllerScript.instance.playSFX(AudioSFX.BlueprintUnfold, audio);
				CogSelectCameraScript.currentLock = lockIndex;
				LockSelectCameraScript.isComingFromCogSelect = false;
				
				// Lock 0 opened for the first time in a session shows the comic first. The
				// ComicStripNext branch later performs the animateOut and zoom that the other path
				// does here.
				if (lockIndex == 0 && !ComicStripCameraScript.haveAlreadyShownComicThisSession) {
                    // When in this code path, we *do* still want to startZoomingIn,
                    // but we do it when the comic's next button is pressed, otherwise the LockSelect tutorial won't work.
                    SceneLoader.changeCameraScript(SceneLoader.CameraScript.ComicStrip);
                } else {
					LockSelectCameraScript.instance.animateOut();
					LockSelectCameraScript.startZoomingIn();
				}
			} else {
				SFXControllerScript.instance.playSFX(AudioSFX.ButtonLocked, audio);
				
				// The icon is found by name using the lock number, so lock 2 looks for
				// "ButtonLockIcon2". Reset before Play(true) makes the scale tween restart from
				// its beginning on every click.
				TweenScale lockIconTween = GameObject.Find("ButtonLockIcon" + lockIndex).GetComponent<TweenScale>();
				lockIconTween.Reset();
				lockIconTween.Play(true);
				
				gameObject.GetComponent<UIButton>().isEnabled = true;
				return;
			}
		} else if (this.buttonId.Equals("LockSelectOpenSafe")) {
			if (!SceneLoader.scriptContainer.GetComponent<LockSelectCameraScript>().enabled) { return; }
			
			if (LockSelectCameraScript.isDragging) {
				gameObject.GetComponent<UIButton>().isEnabled = true;
				return;
			}
			
			// The open-safe button has the same screen and drag guards as the lock buttons. When
			// the vault is unlocked, the camera animates towards the inner safe and the vault-door
			// coroutine runs on this component.
			if (GameSaveManager.isVaultUnlocked()) {
				SFXControllerScript.instance.playSFX(AudioSFX.BlueprintUnfold, audio);
				Camera.main.GetComponent<CameraAnimationHelper>().PlayCameraAnimation(CameraAnimationHelper.CameraAnimation.LockSelectToInnerSafe, false);
				StartCoroutine(LockSelectCameraScript.instance.animateVaultDoor(true));
			} else {
				SFXControllerScript.instance.playSFX(AudioSFX.ButtonLocked, audio);
				
				TweenScale lockIconTween = GameObject.Find("ButtonLockIconOpenSafe").GetComponent<TweenScale>();
				lockIconTween.Reset();
				lockIconTween.Play(true);
				
				gameObject.GetComponent<UIButton>().isEnabled = true;
			}
		} else if (this.buttonId.Equals("LockSelectUnlockEverything")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			
			LoadingScreenCameraScript.productNameToPurchase = LocalisedString.loc("Instantly Unlock All Levels");
			LoadingScreenCameraScript.productIdToPurchase = "org.calnelia.safecracker.unlockall";
			LoadingScreenCameraScript.lastActiveCameraScript = SceneLoader.CameraScript.LockSelect;
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.LoadingScreen);
		} else if (this.buttonId.Equals("LockSelectLevelPack1Buy")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			
			// The localised text holds a %i placeholder, which is replaced with the pack number 1.
			LoadingScreenCameraScript.productNameToPurchase = LocalisedString.loc("Level Pack %i").Replace("%i", "1");
			LoadingScreenCameraScript.productIdToPurchase = "org.calnelia.safecracker.levelpack1";
			LoadingScreenCameraScript.lastActiveCameraScript = SceneLoader.CameraScript.LockSelect;
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.LoadingScreen);
		} else if (this.buttonId.Equals("LockSelectLevelPack1ViewTrailer")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			PlatformCommunicator.OpenURLInBrowser("http://tiny.cc/safecrackerlp1trailer");

			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("ComicStripNext")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			
			ComicStripCameraScript.hasNextBeenClicked = true;
			// Next finishes the comic and then starts the lock-select zoom-in that was put off
			// when the comic was shown.
			ComicStripCameraScript.instance.animateOut();
			LockSelectCameraScript.startZoomingIn();
		} else if (this.buttonId.Equals("CogSelectBack")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressedBack);
			// The zoom-out back from cog select runs as a coroutine started on this component.
			StartCoroutine(CogSelectCameraScript.instance.startZoomingOut());
		} else if (this.buttonId.Equals("CogSelectUnlockLevelsNow")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			
			// currentLock counts from zero but is shown counting from one. With currentLock 2, the
			// name reads "Layer 3" and the product id ends in 3.
			LoadingScreenCameraScript.productNameToPurchase = LocalisedString.loc("Instantly Unlock Layer %i").Replace("%i", "" + (CogSelectCameraScript.currentLock + 1));
			LoadingScreenCameraScript.productIdToPurchase = "org.calnelia.safecracker.unlocklock" + (CogSelectCameraScript.currentLock + 1);
			LoadingScreenCameraScript.lastActiveCameraScript = SceneLoader.CameraScript.CogSelect;
			// The cog-select screen animates out before the loading screen takes over.
			CogSelectCameraScript.instance.animateOut();
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.LoadingScreen);
		} else if (this.buttonId.Equals("TutorialNext")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.CogGameplay);
		} else if (this.buttonId.Equals("InsideSafeBack")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressedBack);
			
			GameSaveManager.saveAll();
			Camera.main.GetComponent<CameraAnimationHelper>().PlayCameraAnimation(CameraAnimationHelper.CameraAnimation.LockSelectToInnerSafe, true);
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.LockSelect);
			StartCoroutine(LockSelectCameraScript.instance.animateVaultDoor(false));
		} else if (this.buttonId.Equals("InsideSafeMultiball")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			InsideSafeCameraScript.instance.toggleMultiball();
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("CogGameplayPause")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.PauseMenu);
		} else if (this.buttonId.Equals("CogGameplayBack")) {
			
			// Find returns null when no active object has that name, so the time-attack button is
			// optional here. The start button is assumed to exist. Both are disabled so neither
			// can be used while leaving.
			GameObject TAButton = GameObject.Find ("CogGameplayTimeAttackButton");
			if(TAButton) {
				TAButton.GetComponent<UIButton>().isEnabled = false;
			}
			
			GameObject.Find("CogGameplayStartButton").GetComponent<UIButton>().isEnabled = false;
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressedBack);
			// levelCogs is indexed by the current cog number to reach the cog being played. Its
			// folding doors are run with false before returning to cog select.
			CogInnerScript flatCogScript = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();
			StartCoroutine(flatCogScript.openFoldingDoors(false, 0.0f));
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.CogSelect);
		} else if (this.buttonId.Equals("CogGameplayStart")) {
			GameObject TAButton = GameObject.Find ("CogGameplayTimeAttackButton");
			if(TAButton) {
				TAButton.GetComponent<UIButton>().isEnabled = false;
			}
			
			GameObject.Find("CogGameplayBackButton").GetComponent<UIButton>().isEnabled = false;
			CogInnerScript flatCogScript = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();
			
			// The level only starts if it has not started yet and the cog is waiting for spawn.
			// hasLevelStarted is set at once, so further clicks do nothing.
			if (!CogGameplayCameraScript.instance.hasLevelStarted && flatCogScript.getState() == CogInnerScript.LevelState.WaitingForSpawn) {
				CogGameplayCameraScript.instance.hasLevelStarted = true;
				
				// The BallGuy object's sound is stopped, the click is played, and in-game music
				// starts.
				GameObject.Find("BallGuy").audio.Stop();
				SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
				MusicControllerScript.instance.playMusic(AudioMusic.InGame, true);
				
				flatCogScript.isTimeAttackEnabled = false;
				
				// The tutorial runs instead of the level only on the first cog of the first lock,
				// with on-screen button controls, time attack not enabled for that level, and the
				// tutorial never shown before.
				if (CogGameplayCameraScript.currentLock == 0 && 
				    CogGameplayCameraScript.currentCog == 0 && 
				    CogInnerScript.inputType == CogInnerScript.InputType.Buttons &&
				    !GameSaveManager.isTimeAttackEnabledForLevel(CogGameplayCameraScript.currentLock, CogGameplayCameraScript.currentCog) &&
				    !GameSaveManager.hasTutorialAlreadyBeenShown()) {
					flatCogScript.changeState(CogInnerScript.LevelState.TutorialRotateAnticlockwise);
				} else {
					StartCoroutine(CogGameplayCameraScript.instance.startLevel(false));
				}
			}
		} else if (this.buttonId.Equals("CogGameplayStartTimeAttack")) {
			GameObject.Find ("CogGameplayStartButton").GetComponent<UIButton>().isEnabled = false;
			GameObject.Find("CogGameplayBackButton").GetComponent<UIButton>().isEnabled = false;
			CogInnerScript flatCogScript = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();
			
			// Uses the same one-time start guard as the normal Start button, and also disables
			// Start and Back.
			if (!CogGameplayCameraScript.instance.hasLevelStarted && flatCogScript.getState() == CogInnerScript.LevelState.WaitingForSpawn) {
				CogGameplayCameraScript.instance.hasLevelStarted = true;
				
				SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
				
				// If time attack is unlocked, the level starts with isTimeAttackEnabled set. If
				// not, the BallGuy tween is played with false and a purchase begins that returns
				// to gameplay. isBuyingTimeAttack is set for the gameplay screen, and
				// hasLevelStarted stays true.
				if (GameSaveManager.isTimeAttackModeUnlocked()) {
					
					MusicControllerScript.instance.playMusic(AudioMusic.InGame, true);

					if (flatCogScript.getState() == CogInnerScript.LevelState.WaitingForSpawn) {
						flatCogScript.isTimeAttackEnabled = true;
						StartCoroutine(CogGameplayCameraScript.instance.startLevel(false));
					}
				} else {
					CogGameplayCameraScript.ballGuy.GetComponent<TweenPosition>().Play(false);
					
					LoadingScreenCameraScript.productNameToPurchase = LocalisedString.loc("Time Attack Mode");
					LoadingScreenCameraScript.productIdToPurchase = "org.calnelia.safecracker.timeattackmode";
					LoadingScreenCameraScript.lastActiveCameraScript = SceneLoader.CameraScript.CogGameplay;
					CogGameplayCameraScript.isBuyingTimeAttack = true;
					SceneLoader.changeCameraScript(SceneLoader.CameraScript.LoadingScreen);
				}
			}
		} else if (this.buttonId.Equals("PauseMenuResume")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			// The flag is set before the switch so the gameplay screen can read it when it becomes
			// active.
			CogGameplayCameraScript.isResumingSavedState = true;
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.CogGameplay);
		} else if (this.buttonId.Equals("PauseMenuRestart")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			CogInnerScript flatCogScript = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();
			// The current cog is reset before gameplay resumes, so the level restarts from a fresh
			// state.
			flatCogScript.resetCogForNewGame();
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.CogGameplay);
		} else if (this.buttonId.Equals("PauseMenuMenu")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressedBack);
			// The pause menu animates out, and the current cog's folding doors run with false,
			// before cog select takes over.
			PauseMenuCameraScript.instance.animateOut();
			
			CogInnerScript flatCogScript = CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>();
			StartCoroutine(flatCogScript.openFoldingDoors(false, 0.0f));
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.CogSelect);
		} else if (this.buttonId.Equals("PauseMenuTouchButtons")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			// The choice is both saved and applied to the static inputType, so gameplay picks it
			// up without reloading. The chosen label gets the tick token and the others get the
			// cross token. The tilt label may be absent, so it is found and checked for null.
			GameSaveManager.setControlMethod(CogInnerScript.InputType.Buttons);
			CogInnerScript.inputType = CogInnerScript.InputType.Buttons;
			
			// Toggle the labels now so the visual changes straight away!
			GameObject.Find("PauseMenuTouchButtonButtonsLabel").GetComponent<UILabel>().text = "%TICK " + LocalisedString.loc("Touch") + "\n(" + LocalisedString.loc("Buttons") + ")";
			GameObject.Find("PauseMenuTouchButtonFullscreenLabel").GetComponent<UILabel>().text = "%CROSS " + LocalisedString.loc("Touch") + "\n(" + LocalisedString.loc("Fullscreen") + ")";
			GameObject TiltButtonLabel = GameObject.Find("PauseMenuTiltButtonLabel");
			if(TiltButtonLabel) {
				TiltButtonLabel.GetComponent<UILabel>().text = "%CROSS " + LocalisedString.loc("Tilt");
			}
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("PauseMenuTouchFullscreen")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			// Same as the branch above, with FullscreenButtons as the chosen method.
			GameSaveManager.setControlMethod(CogInnerScript.InputType.FullscreenButtons);
			CogInnerScript.inputType = CogInnerScript.InputType.FullscreenButtons;

			// Toggle the labels now so the visual changes straight away!
			GameObject.Find("PauseMenuTouchButtonFullscreenLabel").GetComponent<UILabel>().text = "%TICK " + LocalisedString.loc("Touch") + "\n(" + LocalisedString.loc("Fullscreen") + ")";
			GameObject.Find("PauseMenuTouchButtonButtonsLabel").GetComponent<UILabel>().text = "%CROSS " + LocalisedString.loc("Touch") + "\n(" + LocalisedString.loc("Buttons") + ")";
			GameObject TiltButtonLabel = GameObject.Find("PauseMenuTiltButtonLabel");
			if(TiltButtonLabel) {
				TiltButtonLabel.GetComponent<UILabel>().text = "%CROSS " + LocalisedString.loc("Tilt");
			}
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("PauseMenuTilt")) {
			// Devices without an accelerometer ignore this button before any sound or save.
			if (!SystemInfo.supportsAccelerometer) {
				return;
			}
			
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			GameSaveManager.setControlMethod(CogInnerScript.InputType.Tilt);
			CogInnerScript.inputType = CogInnerScript.InputType.Tilt;

			// Toggle the labels now so the visual changes straight away!
			GameObject TiltButtonLabel = GameObject.Find("PauseMenuTiltButtonLabel");
			if(TiltButtonLabel) {
				TiltButtonLabel.GetComponent<UILabel>().text = "%TICK " + LocalisedString.loc("Tilt");
			}
			GameObject.Find("PauseMenuTouchButtonButtonsLabel").GetComponent<UILabel>().text = "%CROSS " + LocalisedString.loc("Touch") + "\n(" + LocalisedString.loc("Buttons") + ")";
			GameObject.Find("PauseMenuTouchButtonFullscreenLabel").GetComponent<UILabel>().text = "%CROSS " + LocalisedString.loc("Touch") + "\n(" + LocalisedString.loc("Fullscreen") + ")";
			gameObject.GetComponent<UIButton>().isEnabled = true;
		} else if (this.buttonId.Equals("LevelCompleteMenu")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressedBack);
			
			// Before returning to cog select, the BallGuy tween is played with false, as in the
			// other branches that leave gameplay.
			CogGameplayCameraScript.ballGuy.GetComponent<TweenPosition>().Play(false);
				
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.CogSelect);
		} else if (this.buttonId.Equals("LevelCompleteRetry")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			LevelCompleteCameraScript.instance.userClickedRetry();
		} else if (this.buttonId.Equals("LevelCompleteNextCog")) {
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			
			CogGameplayCameraScript.ballGuy.GetComponent<TweenPosition>().Play(false);
			
			CameraAnimationHelper cameraAnimationScript = Camera.main.GetComponent<CameraAnimationHelper>();
			// The main camera's animation helper is given a target position of (0, 0, 85) and a
			// fader alpha of 0. Then the level-complete screen animates out, the cog's doors run,
			// and the move to the next cog starts.
			cameraAnimationScript.cameraTargetPosition = new Vector3(0, 0, 85);
			cameraAnimationScript.faderTargetAlpha = 0;
			
			LevelCompleteCameraScript.instance.animateOut();
			StartCoroutine(CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>().openFoldingDoors(false, 0.0f));
			StartCoroutine(this.gotoNextLevel());
			
		} else if (this.buttonId.Equals("LevelCompleteIAP")) {
			// The level-complete purchase reuses the remove-adverts product and returns to the
			// level-complete screen.
			CogGameplayCameraScript.ballGuy.GetComponent<TweenPosition>().Play(false);
			SFXControllerScript.instance.playSFX(AudioSFX.ButtonPressed);
			
			LoadingScreenCameraScript.productNameToPurchase = LocalisedString.loc("Remove Adverts");
			LoadingScreenCameraScript.productIdToPurchase = "org.calnelia.safecracker.removeads";
			LoadingScreenCameraScript.lastActiveCameraScript = SceneLoader.CameraScript.LevelComplete;
			SceneLoader.changeCameraScript(SceneLoader.CameraScript.LoadingScreen);
		}
	}
	
	/// <summary>
	/// Waits 1.25 seconds, sets the finished cog to Inactive, then decides where to go. With 5 cogs
	/// in the lock, currentCog 3 is below 4, so cog 4 is loaded if it is unlocked. currentCog 4 is
	/// the last cog, so the game zooms out of cog select. The coroutine runs on this component.
	/// </summary>
	private IEnumerator gotoNextLevel() {
		
		// Wait for the burgular to leave
		yield return new WaitForSeconds(1.25f);
		
		// Fold back the cog
		CogSelectCameraScript.levelCogs[CogGameplayCameraScript.currentCog].GetComponent<CogInnerScript>().changeState(CogInnerScript.LevelState.Inactive);
		
		// Go to the next level
		bool isntLastLevel = CogGameplayCameraScript.currentCog < (LockSelectCameraScript.cNumOfCogsPerLock[CogGameplayCameraScript.currentLock] - 1);
		// isntLastLevel compares against the per-lock cog count from LockSelectCameraScript,
		// indexed by the current lock.
		if (isntLastLevel) {
			
			bool nextLevelIsUnlocked = GameSaveManager.isCogUnlocked(CogGameplayCameraScript.currentLock, (CogGameplayCameraScript.currentCog + 1));
			if (nextLevelIsUnlocked) {
				// currentCog is increased before the switch so the gameplay screen starts on the
				// new cog.
				CogGameplayCameraScript.currentCog++;
				SceneLoader.changeCameraScript(SceneLoader.CameraScript.CogGameplay);
			} else {
				// We'll never get to this with the way Safecracker is set up at the moment,
				// but I've put it just in case it has to be changed in the future for some reason,
				// like if we decide to sell more level packs for money or something!
				SceneLoader.changeCameraScript(SceneLoader.CameraScript.CogSelect);
			}
			
		} else {
			
			// After the last cog in a lock, the game leaves gameplay by the same zoom-out used by
			// the CogSelectBack button.
			StartCoroutine(CogSelectCameraScript.instance.startZoomingOut());
			
		}
	}
}
