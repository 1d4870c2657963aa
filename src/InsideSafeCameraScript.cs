/*
 * Drives the inside-safe screen, shown while this component is enabled. Awake caches the panel,
 * fills static labels, then hides the panel. OnEnable shows it, enables the buttons and starts a
 * coroutine that points the camera helper at a new target, waits a second, then fills the star,
 * time trophy and completion labels and slides the header and footer in. OnDisable reverses the
 * buttons and tweens. Update handles pad or keyboard selection and the back key, and
 * toggleMultiball flips the saved setting and its label.
 */
using UnityEngine;
using System.Collections;

public class InsideSafeCameraScript : MonoBehaviour
{
	public static InsideSafeCameraScript instance = null;
	private static GameObject uiPanel;

	void Awake ()
	{
		instance = this;
		// Found before the panel is deactivated, since GameObject.Find only returns active
		// objects; the static copy lets OnEnable reactivate it later.
		uiPanel = GameObject.Find ("InsideSafePanel");
		SetupDefaultLocalisation ();
		uiPanel.SetActive (false);
	}

	/// <summary>
	/// Runs in Awake while the panel is still active so every label can be found by name. The count
	/// and percentage labels only get fonts here; animateIn fills their text.
	/// </summary>
	void SetupDefaultLocalisation ()
	{
		UILabel uiLabel = GameObject.Find ("InsideSafeBackButtonLabel").GetComponent<UILabel> ();
		uiLabel.font = LocalisedString.heavyFont;
		uiLabel.text = "< " + LocalisedString.loc ("Back");
		
		uiLabel = GameObject.Find ("InsideSafeMultiballButtonLabel").GetComponent<UILabel> ();
		uiLabel.font = LocalisedString.heavyFont;
		// Always starts with a cross here; animateIn replaces it with the saved state each time
		// the screen opens.
		uiLabel.text = "%CROSS " + LocalisedString.loc ("Multiball");
		
		uiLabel = GameObject.Find ("InsideSafeMultiballDescLabel").GetComponent<UILabel> ();
		uiLabel.font = LocalisedString.lightFont;
		uiLabel.text = LocalisedString.loc
			("Well done, you've unlocked the vault! You can now use the most advanced safe cracking technology in the world: Multiball!");
		
		uiLabel = GameObject.Find ("InsideSafeCollectionStatsLabel").GetComponent<UILabel> ();
		uiLabel.font = LocalisedString.lightFont;
		uiLabel.text = LocalisedString.loc ("Collection Stats");
		
		uiLabel = GameObject.Find ("InsideSafeTotalCompletionLabel").GetComponent<UILabel> ();
		uiLabel.font = LocalisedString.lightFont;
		uiLabel.text = LocalisedString.loc ("Total Completion");
		
		uiLabel = GameObject.Find ("InsideSafeStarCountLabel").GetComponent<UILabel> ();
		uiLabel.font = LocalisedString.heavyFont;
		
		uiLabel = GameObject.Find ("InsideSafeTimeTrophyLabel").GetComponent<UILabel> ();
		uiLabel.font = LocalisedString.heavyFont;
		
		uiLabel = GameObject.Find ("InsideSafeTotalCompletionPercentageLabel").GetComponent<UILabel> ();
		uiLabel.font = LocalisedString.heavyFont;
	}

	void OnEnable ()
	{
		uiPanel.SetActive (true);
		ToggleButtons (true);
		StartCoroutine (startAnimateIn ());
	}

	void OnDisable ()
	{
		ToggleButtons (false);
		animateOut ();
	}

	IEnumerator startAnimateIn ()
	{

		CameraAnimationHelper cah = Camera.main.GetComponent<CameraAnimationHelper> ();
		cah.cameraTargetPosition = new Vector3 (439.73f, -0.245f, 6.77f);
		
		cah.faderTargetAlpha = 0f;
		
		GameObject panel = GameObject.Find ("InsideSafeHeaderContainer");
		// Places header and footer at their tween's from value, the point Play(true) starts moving
		// them from.
		panel.transform.position = panel.GetComponent<TweenPosition> ().from;
		
		panel = GameObject.Find ("InsideSafeFooterContainer");
		panel.transform.position = panel.GetComponent<TweenPosition> ().from;
		
		// Gives the camera helper a second to head for its new target before the stats and tweens
		// appear.
		yield return new WaitForSeconds (1.0f);
		
		animateIn ();
	}

	private void animateIn ()
	{
		int starsAvail = GameSaveManager.getTotalAvailableStars ();
		int timeAvail = GameSaveManager.getTotalAvailableTimeTrophies ();
		int starsObtain = GameSaveManager.getTotalStarsObtained ();
		int timeObtain = GameSaveManager.getTotalTimeTrophiesObtained ();
		
		GameObject.Find ("InsideSafeStarCountLabel").GetComponent<UILabel> ().text = "*" + starsObtain + "/" + starsAvail;
		GameObject.Find ("InsideSafeTimeTrophyLabel").GetComponent<UILabel> ().text = "%time" + timeObtain + "/" + timeAvail;
		
		// Stars and time trophies are weighted equally whatever their totals: 30/60 stars is 50
		// and 5/20 trophies is 25, so the label reads "37.50%".
		float starPercent = ((float)starsObtain / (float)starsAvail) * 100f;
		float timeTrophyPercent = ((float)timeObtain / (float)timeAvail) * 100f;
		float totalPercent = ((starPercent + timeTrophyPercent) * 0.5f);
		GameObject.Find ("InsideSafeTotalCompletionPercentageLabel").GetComponent<UILabel> ().text = string.Format ("{0:0.00}", totalPercent) + "%";
		
		GameObject panel = GameObject.Find ("InsideSafePanel");
		panel.transform.localPosition = Vector3.zero;
		
		GameObject.Find ("InsideSafeMultiballButtonLabel").GetComponent<UILabel> ().text = (GameSaveManager.isMultiballActive () ? "%TICK " : "%CROSS ")
			+ LocalisedString.loc ("Multiball");
		
		GameObject.Find ("InsideSafeHeaderContainer").GetComponent<TweenPosition> ().Play (true);
		GameObject.Find ("InsideSafeFooterContainer").GetComponent<TweenPosition> ().Play (true);
	}

	private void animateOut ()
	{
		GameObject.Find ("InsideSafeHeaderContainer").GetComponent<TweenPosition> ().Play (false);
		GameObject.Find ("InsideSafeFooterContainer").GetComponent<TweenPosition> ().Play (false);
	}

	private void ToggleButtons (bool isEnabled)
	{
		string[] buttonNames = {"InsideSafeBackButton", "InsideSafeMultiballButton"};
		foreach (string buttonName in buttonNames)
		{
			// Looked up by name each call, so both buttons must be active in the scene.
			GameObject.Find (buttonName).GetComponent<UIButton> ().isEnabled = isEnabled;
		}
	}
	
	void Update ()
	{
		TitleScreenCameraScript.instance.updateLaserBeams ();
		
		// With nothing selected, the first axis input selects the back button, giving keyboard and
		// pad navigation a starting point.
		if (UICamera.selectedObject == null)
		{
			if (Input.GetAxis ("Horizontal") != 0 || Input.GetAxis ("Vertical") != 0 || Input.GetAxis ("InGameHorizontal") != 0)
			{
				UICamera.selectedObject = GameObject.Find ("InsideSafeBackButton");
			}
		}
		
		if (Input.GetKeyUp (KeyCode.Escape) || (Input.GetKeyUp (KeyCode.JoystickButton7)))
		{
			// Buttons are enabled only between OnEnable and OnDisable, so the back key does
			// nothing while the screen is closing or closed.
			if (GameObject.Find ("InsideSafeBackButton").GetComponent<UIButton> ().isEnabled)
			{
				GUIButtonActionScript.ForceClick ("InsideSafeBack");
			}
		}
	}

	public void toggleMultiball ()
	{
		// Returns the new saved state, which the label then mirrors as a tick or a cross.
		bool active = GameSaveManager.toggleMultiball ();
		GameObject.Find ("InsideSafeMultiballButtonLabel").GetComponent<UILabel> ().text = (active ? "%TICK " : "%CROSS ")
			+ LocalisedString.loc ("Multiball");
	}
}
