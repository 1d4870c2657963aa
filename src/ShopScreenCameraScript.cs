/*
 * Drives the shop panel. Awake caches the panel, writes the localised label text and hides the
 * panel. Each time the component is enabled, for example through SceneLoader.changeCameraScript,
 * it shows the panel, enables the buttons, hides the restore button when the platform lacks
 * restore, refreshes labels and button states from the saved purchases, and tweens the panel in.
 * Disabling the component disables the buttons and tweens the panel back out. A coroutine asks the
 * platform for three product prices, retrying every two seconds until all three are present, then
 * shows price badges for items not yet owned.
 */
using UnityEngine;

/// <summary>
/// Script used by the camera for the shop screen. Handles most of the logic and interaction
/// with the in-app purchase platform.
/// </summary>
public class ShopScreenCameraScript : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened shop script.
    /// </summary>
    public static ShopScreenCameraScript instance = null;
    /// <summary>
    /// Static and set only in Awake; OnEnable uses it, which works because Unity runs Awake before
    /// OnEnable on the same object.
    /// </summary>
    private static GameObject uiPanel;

    private void Awake() {
        instance = this;

        // GameObject.Find only returns active objects, so the panel and the labels inside it must
        // be looked up and localised here, before the panel is deactivated below.
        uiPanel = GameObject.Find("ShopScreenPanel");

        SetupDefaultLocalisation();

        uiPanel.SetActive(false);
    }

    private void SetupDefaultLocalisation() {
        UILabel uil;

        uil = GameObject.Find("ShopScreenBackButtonLabel").GetComponent<UILabel>();
        uil.font = LocalisedString.heavyFont;
        uil.text = "< " + LocalisedString.loc("Back");

        uil = GameObject.Find("StarTimerSlowdownLabel").GetComponent<UILabel>();
        uil.font = LocalisedString.heavyFont;
        // These purchase labels get their final prefix in animateIn each time the shop opens; this
        // text is only their initial state.
        uil.text = "%cart" + LocalisedString.loc("Star Timer Slowdown");

        uil = GameObject.Find("ShopScreenStarTimerSlowdownDescLabel").GetComponent<UILabel>();
        uil.font = LocalisedString.lightFont;
        uil.text = LocalisedString.loc("Can't get all the stars on some levels? Use this option to slow down the star timer!");
                                
        uil = GameObject.Find("ShopScreenTimeAttackDescLabel").GetComponent<UILabel>();
        uil.font = LocalisedString.lightFont;
        uil.text = LocalisedString.loc("Time Attack mode is for experts only! Can you activate all the switches before the target time?");

        uil = GameObject.Find("ShopScreenRemoveAdvertsDescLabel").GetComponent<UILabel>();
        uil.font = LocalisedString.lightFont;
        uil.text = LocalisedString.loc("Don't like looking at ads? This option removes all advertising from the game.");

        uil = GameObject.Find("ShopScreenRemoveAdvertsButtonLabel").GetComponent<UILabel>();
        uil.font = LocalisedString.heavyFont;
        uil.text = "%cart" + LocalisedString.loc("Remove Adverts");

        uil = GameObject.Find("ShopScreenTimeAttackButtonLabel").GetComponent<UILabel>();
        uil.font = LocalisedString.heavyFont;
        uil.text = "%cart" + LocalisedString.loc("Time Attack Mode");

        uil = GameObject.Find("ShopScreenRestorePurchasesButtonLabel").GetComponent<UILabel>();
        uil.font = LocalisedString.heavyFont;
        uil.text = LocalisedString.loc("Restore previous purchases");
    }

    private void OnEnable() {
        uiPanel.SetActive(true);

        // ToggleButtons(true) must come before animateIn. animateIn then disables the buttons for
        // items already bought; reversing the order would make those buttons clickable again.
        ToggleButtons (true);
        
        // Clears the selection so that Update focuses a default button on the first directional
        // input.
        UICamera.selectedObject = null;

        if (!PlatformCommunicator.IsRestoreIAPAvailable()) {
            GameObject resObj = GameObject.Find("ShopScreenRestorePurchasesButton");
            resObj.GetComponent<UIButton>().enabled = false;

            // The button is disabled and also repositioned by setting its local y to 8000.
            Vector3 pos = resObj.transform.localPosition;
            pos.y = 8000;

            resObj.transform.localPosition = pos;
        }

        animateIn();
    }

    /// <summary>
    /// The panel itself stays active here, so ToggleButtons and animateOut can still find their
    /// objects by name.
    /// </summary>
    private void OnDisable() {
        ToggleButtons(false);
        
        animateOut();
    }

    private void animateIn() {
        Camera.main.GetComponent<CameraAnimationHelper>().faderTargetAlpha = 0.7f;
        uiPanel.transform.localPosition = Vector3.zero;

        // Update UILabels based on purchased items.
        bool advertsDisabled = GameSaveManager.haveAdvertsBeenDisabled();
        // If adverts are already disabled, the label gets the "%TICK " prefix and the button is
        // disabled so the item cannot be bought again; otherwise it keeps "%cart" and stays
        // clickable.
        string prefix = advertsDisabled ? "%TICK " : "%cart";
        GameObject.Find("ShopScreenRemoveAdvertsButtonLabel").GetComponent<UILabel>().text = prefix + LocalisedString.loc("Remove Adverts");
        GameObject.Find("ShopScreenRemoveAdvertsButton").GetComponent<UIButton>().isEnabled = !advertsDisabled;

        // There are three outcomes: not owned gives "%cart", owned and active gives "%TICK ", and
        // owned but inactive gives "%CROSS ". Unlike the other two items, this button is not
        // disabled when owned, so it stays clickable after ToggleButtons(true).
        prefix = "%cart";
        if (GameSaveManager.hasStarTimerSlowdown()) {
            prefix = GameSaveManager.isStarTimerSlowdownActive() ? "%TICK " : "%CROSS ";
        }
        GameObject.Find("StarTimerSlowdownLabel").GetComponent<UILabel>().text = prefix + LocalisedString.loc("Star Timer Slowdown");
        
        prefix = GameSaveManager.isTimeAttackModeUnlocked() ? "%TICK" : "%cart";
        GameObject.Find("ShopScreenTimeAttackButtonLabel").GetComponent<UILabel>().text = prefix + LocalisedString.loc("Time Attack Mode");
        
        
        GameObject.Find("ShopScreenTimeAttackButton").GetComponent<UIButton>().isEnabled = !GameSaveManager.isTimeAttackModeUnlocked();
        
        // Play(true) runs the tweens forward to bring the containers in; animateOut plays the same
        // tweens in reverse.
        GameObject.Find("ShopScreenButtonsContainer").GetComponent<TweenPosition>().Play(true);
        GameObject.Find("ShopScreenBackContainer").GetComponent<TweenPosition>().Play(true);

        StartCoroutine(loadProductPrices());
    }

    private void animateOut() {
        GameObject.Find("ShopScreenButtonsContainer").GetComponent<TweenPosition>().Play(false);
        GameObject.Find("ShopScreenBackContainer").GetComponent<TweenPosition>().Play(false);
    }

    /// <summary>
    /// Each name is looked up with GameObject.Find, so each button must exist and be active. The
    /// restore button is only moved, never deactivated, so it is still found.
    /// </summary>
    private void ToggleButtons(bool isEnabled) {
        string[] btnNames = {
            "ShopScreenBackButton",
            "ShopScreenStarTimerSlowdownButton",
            "ShopScreenRemoveAdvertsButton",
            "ShopScreenRestorePurchasesButton",
            "ShopScreenTimeAttackButton"
        };

        foreach (string btn in btnNames) {
            GameObject.Find(btn).GetComponent<UIButton>().isEnabled = isEnabled;
        }
    }

    private void Update() {
        // With nothing selected, any nonzero reading on these three axes focuses the star timer
        // slowdown button. Later input is then handled by the UI's own navigation.
        if (UICamera.selectedObject == null) {
            if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0 || Input.GetAxis("InGameHorizontal") != 0) {
                UICamera.selectedObject = GameObject.Find("ShopScreenStarTimerSlowdownButton");
            }
        }

        // Escape and joystick button 7 click Back once, on release.
        if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton7)) {
            GUIButtonActionScript.ForceClick("ShopScreenBack");
        }
    }

    /// <summary>
    /// All three badges are hidden first. If any price comes back empty, the coroutine waits two
    /// seconds and starts a fresh copy of itself, which hides the badges again, and then this copy
    /// ends. No badge is shown until all three prices are non-empty, even if only one is missing.
    /// </summary>
    private System.Collections.IEnumerator loadProductPrices() {
        GameObject.Find("ShopScreenStarTimerSlowdownButtonFlashBg").GetComponent<UISprite>().enabled = false;
        GameObject.Find("ShopScreenStarTimerSlowdownButtonFlashLabel").GetComponent<UILabel>().enabled = false;
        
        GameObject.Find("ShopScreenTimeAttackButtonFlashBg").GetComponent<UISprite>().enabled = false;
        GameObject.Find("ShopScreenTimeAttackButtonFlashLabel").GetComponent<UILabel>().enabled = false;
        
        GameObject.Find("ShopScreenRemoveAdvertsButtonFlashBg").GetComponent<UISprite>().enabled = false;
        GameObject.Find("ShopScreenRemoveAdvertsButtonFlashLabel").GetComponent<UILabel>().enabled = false;
        
        string stsPrice = PlatformCommunicator.GetProductPrice("org.calnelia.safecracker.startimerslowdown");
        string taPrice = PlatformCommunicator.GetProductPrice("org.calnelia.safecracker.timeattackmode");
        string raPrice = PlatformCommunicator.GetProductPrice("org.calnelia.safecracker.removeads");

        if (stsPrice.Equals(string.Empty) || taPrice.Equals(string.Empty) || raPrice.Equals(string.Empty)) {
            yield return new WaitForSeconds(2);

            StartCoroutine(loadProductPrices());
        } else {
            UILabel uil = null;
            // A badge and its price are shown only for items that are not already owned, matching
            // the button states set in animateIn.
            if (!GameSaveManager.hasStarTimerSlowdown()) {
                GameObject.Find("ShopScreenStarTimerSlowdownButtonFlashBg").GetComponent<UISprite>().enabled = true;

                uil = GameObject.Find("ShopScreenStarTimerSlowdownButtonFlashLabel").GetComponent<UILabel>();
                uil.enabled = true;
                uil.text = stsPrice;
            }

            if (!GameSaveManager.isTimeAttackModeUnlocked()) {
                GameObject.Find("ShopScreenTimeAttackButtonFlashBg").GetComponent<UISprite>().enabled = true;

                uil = GameObject.Find("ShopScreenTimeAttackButtonFlashLabel").GetComponent<UILabel>();
                uil.enabled = true;
                uil.text = taPrice;
            }

            if (!GameSaveManager.haveAdvertsBeenDisabled()) {
                GameObject.Find("ShopScreenRemoveAdvertsButtonFlashBg").GetComponent<UISprite>().enabled = true;

                uil = GameObject.Find("ShopScreenRemoveAdvertsButtonFlashLabel").GetComponent<UILabel>();
                uil.enabled = true;

                uil.text = raPrice;
            }
        }
    }
}
