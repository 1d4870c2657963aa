/*
 * Bootstraps the game by capping the frame rate, seeding Random from the clock, and additively
 * loading the UI and inner safe scenes. A coroutine then waits for objects from both scenes to
 * appear, loads the script container scene and stores its root in the static scriptContainer. Only
 * after that does it set up the main camera. changeCameraScript relies on that stored container to
 * switch which one camera script component on it is enabled, so it must not run before the
 * coroutine has found the container.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Simple script that handles loading additional scenes, and any other pre UI setup that
/// needs to be done.
/// </summary>
public class SceneLoader : MonoBehaviour {

    /// <summary>
    /// Each value pairs with exactly one component in changeCameraScript, so a new value needs both
    /// a disable line and an enable branch there.
    /// </summary>
    public enum CameraScript {
        TitleScreen = 0,
        ShopScreen,
        OptionsScreen,
        CreditsScreen,
        AreYouSureScreen,
        LoadingScreen,
        LockSelect,
        ComicStrip,
        CogSelect,
        Tutorial,
        CogGameplay,
        PauseMenu,
        LevelComplete,
        InsideSafe
    }

    /// <summary>
    /// Stays null until startTitleScreen finds the ScriptContainer object; other scripts read it
    /// too, such as SpinContainerScript's Update, so they must not run before it is set.
    /// </summary>
    public static GameObject scriptContainer = null;

    private void Awake() {
        Application.targetFrameRate = 60;

        // Seeded from the clock, so each launch gets its own random sequence.
        Random.seed = (int) System.DateTime.Now.Ticks;

        // Additive loads are not finished when Awake returns, so their objects cannot be found
        // yet; that is why startTitleScreen polls instead of searching right away.
        Application.LoadLevelAdditive("UIScene");
        Application.LoadLevelAdditive("InnerSafeScene");

        StartCoroutine(startTitleScreen());
    }

    private IEnumerator startTitleScreen() {
        // Checks once per frame with no timeout, so if either scene lacks its named object the
        // coroutine waits forever and the camera is never set up.
        while (GameObject.Find("CameraUI") == null ||
               GameObject.Find("InnerSafeContainer") == null) {
            yield return new WaitForEndOfFrame();
        }

        // The script container scene loads only once both earlier scenes' objects exist, so
        // anything in it that looks them up on load can find them.
        Application.LoadLevelAdditive("ScriptContainerScene");

        // The loop body yields before searching, so the lookup happens at the earliest on the
        // frame after the load request.
        while (scriptContainer == null) {
            yield return new WaitForEndOfFrame();
            scriptContainer = GameObject.Find("ScriptContainer");
        }

        Camera.main.GetComponent<CameraAnimationHelper>().SetupCamera();
    }

    /// <summary>
    /// Every component is disabled before the new one is enabled, so at most one stays active and
    /// the old script's OnDisable runs before the new script's OnEnable. Passing the script that is
    /// already active disables it and re-enables it, which runs both hooks again. Calling this
    /// before scriptContainer is set throws a NullReferenceException.
    /// </summary>
    public static void changeCameraScript(CameraScript newCameraScript) {
        // Disable all camera scripts.
        scriptContainer.GetComponent<TitleScreenCameraScript>().enabled = false;
        scriptContainer.GetComponent<ShopScreenCameraScript>().enabled = false;
        scriptContainer.GetComponent<OptionsScreenCameraScript>().enabled = false;
        scriptContainer.GetComponent<CreditsCameraScript>().enabled = false;
        scriptContainer.GetComponent<AreYouSureCameraScript>().enabled = false;
        scriptContainer.GetComponent<LoadingScreenCameraScript>().enabled = false;
        scriptContainer.GetComponent<LockSelectCameraScript>().enabled = false;
        scriptContainer.GetComponent<ComicStripCameraScript>().enabled = false;
        scriptContainer.GetComponent<CogSelectCameraScript>().enabled = false;
        scriptContainer.GetComponent<TutorialCameraScript>().enabled = false;
        scriptContainer.GetComponent<CogGameplayCameraScript>().enabled = false;
        scriptContainer.GetComponent<PauseMenuCameraScript>().enabled = false;
        scriptContainer.GetComponent<LevelCompleteCameraScript>().enabled = false;
        scriptContainer.GetComponent<InsideSafeCameraScript>().enabled = false;

        // Enable the new one.
        if (newCameraScript == CameraScript.TitleScreen) {
            scriptContainer.GetComponent<TitleScreenCameraScript>().enabled = true;
        } else if (newCameraScript == CameraScript.ShopScreen) {
            scriptContainer.GetComponent<ShopScreenCameraScript>().enabled = true;
        } else if (newCameraScript == CameraScript.OptionsScreen) {
            scriptContainer.GetComponent<OptionsScreenCameraScript>().enabled = true;
        } else if (newCameraScript == CameraScript.CreditsScreen) {
            scriptContainer.GetComponent<CreditsCameraScript>().enabled = true;
        } else if (newCameraScript == CameraScript.AreYouSureScreen) {
            scriptContainer.GetComponent<AreYouSureCameraScript>().enabled = true;
        } else if (newCameraScript == CameraScript.LoadingScreen) {
            scriptContainer.GetComponent<LoadingScreenCameraScript>().enabled = true;
        } else if (newCameraScript == CameraScript.LockSelect) {
            scriptContainer.GetComponent<LockSelectCameraScript>().enabled = true;
        } else if (newCameraScript == CameraScript.ComicStrip) {
            scriptContainer.GetComponent<ComicStripCameraScript>().enabled = true;
        } else if (newCameraScript == CameraScript.CogSelect) {
            scriptContainer.GetComponent<CogSelectCameraScript>().enabled = true;
        } else if (newCameraScript == CameraScript.Tutorial) {
            scriptContainer.GetComponent<TutorialCameraScript>().enabled = true;
        } else if (newCameraScript == CameraScript.CogGameplay) {
            scriptContainer.GetComponent<CogGameplayCameraScript>().enabled = true;
        } else if (newCameraScript == CameraScript.PauseMenu) {
            scriptContainer.GetComponent<PauseMenuCameraScript>().enabled = true;
        } else if (newCameraScript == CameraScript.LevelComplete) {
            scriptContainer.GetComponent<LevelCompleteCameraScript>().enabled = true;
        } else if (newCameraScript == CameraScript.InsideSafe) {
            // There is no final else, so an unmatched value leaves every camera script disabled.
            scriptContainer.GetComponent<InsideSafeCameraScript>().enabled = true;
        }
    }
}
