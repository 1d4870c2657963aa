/*
 * Drives the menu camera's scripted moves and screen fades. SetupCamera must run first: it finds
 * the fader, spotlight and vignette and stretches them to the screen's aspect ratio, and Update
 * does nothing until it has run. Each frame Update eases the fader and vignette alpha and, when no
 * clip is playing, the camera position toward public targets set by other code.
 * PlayCameraAnimation plays the named clips forward or backward, and the remaining methods hand
 * control to the scripts of other screens.
 */
using UnityEngine;

public class CameraAnimationHelper : MonoBehaviour {

	public enum CameraAnimation {
		IntroToTitleScreen, 
		TitleScreenToLockSelect, 
		LockSelectToCogSelect, 
		LockSelectToInnerSafe
	}

	/// <summary>
	/// Must stay in the same order as CameraAnimation, because each enum value indexes this array.
	/// </summary>
	string[] animationKeys = new string[]{
		"IntroToTitleScreen",
		"TitleScreenToLockSelect",
		"LockSelectToCogSelect",
		"LockSelectToInnerSafe"
	};


	public float faderTargetAlpha = 0;

	public Vector3 cameraTargetPosition = Vector3.zero;
	public float vignetteTargetAlpha = 1;

	bool hasBeenSetup = false;

	GameObject fader;
	public GameObject introSpotlight;
	GameObject vignette;

	public void SetupCamera () {
		fader = GameObject.Find("CameraFader");
		fader.renderer.material.color = Color.black;

		introSpotlight = GameObject.Find("FaderSpotlight");

		vignette = GameObject.Find("Vignette");

		

		float screenratio = (float)Screen.width / (float)Screen.height;
		// The vignette's width becomes its height times the aspect ratio, so a height of 10 on a
		// 16:9 screen gives a width of about 17.8.
		vignette.transform.localScale = new Vector3(vignette.transform.localScale.y * screenratio, vignette.transform.localScale.y, 1);
		fader.transform.localScale = new Vector3(fader.transform.localScale.z * screenratio, 1, fader.transform.localScale.z);
		hasBeenSetup = true;
	}
	
	void Update () {
		if (!hasBeenSetup) {
			return;
		}
		// While a clip plays, the clip owns the camera position.
		if (!animation.isPlaying) {
			transform.localPosition = Vector3.Lerp(transform.localPosition, cameraTargetPosition, Time.deltaTime * 2);
		}
		Color currentFaderColour = fader.renderer.material.color;
		currentFaderColour.a = Mathf.Lerp(currentFaderColour.a, faderTargetAlpha, Time.deltaTime * 6);
		fader.renderer.material.color = currentFaderColour;
		vignette.GetComponent<UISprite>().alpha = Mathf.Lerp(vignette.GetComponent<UISprite>().alpha, vignetteTargetAlpha, Time.deltaTime * 2);
	}

	public void SetFaderColour (Color newColour) {
		fader.renderer.material.color = newColour;
	}

	public Color GetFaderColour () {
		return fader.renderer.material.color;
	}

	public void PlayCameraAnimation (CameraAnimation animToPlay, bool playInReverse = false) {
		animation.Stop();
		string animationKey = animationKeys[(int)animToPlay];
		animation[animationKey].speed = (playInReverse) ? -1 : 1;
		// Reverse playback starts just short of the clip's end and runs backward.
		animation[animationKey].normalizedTime = (playInReverse) ? 0.999f : 0;
		animation.Play(animationKey);
	}

	public void TitleScreenAnimateIn () {
		TitleScreenCameraScript.instance.animateIn(false);
	}

	
	public void LockSelectAnimateIn () {
		LockSelectCameraScript.instance.animateIn();
	}
	
	/// <summary>
	/// The two methods below are animation events of the lock select to cog select clip; both skip
	/// their work when the lock screen was reached from cog select.
	/// </summary>
	public void LockSelectStartFadingToBlack () {
		if (LockSelectCameraScript.isComingFromCogSelect) return;
		faderTargetAlpha = 1;
	}

	public void LockSelectSwitchToCogSelect () {
		if (LockSelectCameraScript.isComingFromCogSelect) return;
		animation.Stop();
		// Sets the cog select camera pose directly and covers the screen in black before the
		// camera script switches.
		transform.localPosition = new Vector3(0, 0, 85);
		transform.localEulerAngles = new Vector3(0, 180, 0);
		fader.renderer.material.color = Color.black;
		SceneLoader.changeCameraScript(SceneLoader.CameraScript.CogSelect);
	}
}
