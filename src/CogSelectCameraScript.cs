/*
 * Drives the level-select screen for one lock, where the player picks a cog (a level) to play.
 * Awake caches scene objects in static fields. OnEnable builds the level cogs once by cloning a
 * helper object, then resets them on every entry and calls animateIn to fill in the header and
 * footer and tween everything in. Update runs every frame: it handles touch-drag scrolling with
 * velocity, springs the row back inside its limits and moves the background layers at slower rates
 * for parallax. startLevel and startZoomingOut leave the screen, so animateIn must have run on
 * this instance first.
 */
using UnityEngine;
using System.Collections;
public class CogSelectCameraScript : MonoBehaviour {
	public enum LevelCogMode {Menu, InGame, Disabled}
	/// <summary>
	/// Static so other scripts can reach the active screen, such as startLevel, which calls
	/// animateOut through it.
	/// </summary>
	public static CogSelectCameraScript instance = null;
	private static GameObject uiPanel = null;
	static bool levelCogsCreated = false;
	/// <summary>
	/// Index of the lock (world) whose cogs are shown; the header label displays it plus one.
	/// </summary>
	public static int currentLock = 0;
	public static GameObject[] levelCogs = null;
	static GameObject levelCogContainer = null;
	static GameObject[] bgCogsGameObject;
	static float[] bgCogsStartPosX;
	static GameObject cogsBgSmoke = null;
	static Transform gameSceneBg = null;
	/// <summary>
	/// Scroll position per lock, so returning to a lock restores where the player left it; Update
	/// writes the negated value into the container's x position.
	/// </summary>
	public static float[] scrollHorzOffset;
	static bool isTouching = false;
	public static bool isDragging = false;
	public static float scrollHorzVelocity = 0f;
	/// <summary>
	/// Remembered cog index per lock; Update gives this cog focus when directional input arrives
	/// with nothing selected.
	/// </summary>
	public static int[] selectedCog = new int[LockSelectCameraScript.cNumOfWorlds];
	/// <summary>
	/// Touch position from the previous frame; Update compares against it to detect drag movement
	/// and to compute velocity.
	/// </summary>
	static Vector2 lastFrameMousePosition = Vector2.zero;
	public static bool lastCogWasSelectedByMouse = false;
	void Awake(){
		instance = this;
		uiPanel = GameObject.Find("CogSelectPanel");
		
		SetupDefaultLocalisation();
		
		scrollHorzOffset = new float[LockSelectCameraScript.cNumOfWorlds];
		for (int i = 0; i < LockSelectCameraScript.cNumOfWorlds; i++) {
			selectedCog[i] = 0;
			scrollHorzOffset[i] = 0;
		}
		
		// Stores each background cog's starting x so Update can offset it by the scroll amount
		// rather than accumulate drift.
		int childCount = GameObject.Find("BgCogsContainer").transform.childCount;
		bgCogsGameObject = new GameObject[childCount];
		bgCogsStartPosX = new float[childCount];
		int k = 0;
		foreach (Transform child in GameObject.Find("BgCogsContainer").transform) {
			bgCogsStartPosX[k] = child.localPosition.x;
			bgCogsGameObject[k] = child.gameObject;
			k++;
		}
		
		levelCogContainer = GameObject.Find("levelCogContainer");
		cogsBgSmoke = GameObject.Find("CogsBgSmoke");
		gameSceneBg = GameObject.Find("GameSceneBg").transform;
		
		// Reset here so the cogs are rebuilt the next time the screen is enabled after the scene
		// reloads, since the static flag outlives the scene.
		levelCogsCreated = false;
		
		// The panel stays hidden until OnEnable shows it.
		uiPanel.SetActive(false);
	}
	
	void SetupDefaultLocalisation(){
		UILabel label = GameObject.Find("CogSelectBackButtonLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		label.text = "< " + LocalisedString.loc ("Back");
		
		label = GameObject.Find("CogSelectUnlockLevelsNowButtonLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		// The prefix before the localised text is kept as it stands ahead of the translation.
		label.text = "%cart" + LocalisedString.loc ("Instantly unlock these levels now");
		
		label = GameObject.Find("CogSelectLockNumLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		
		label = GameObject.Find("CogSelectTimeTrophyLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
		
		label = GameObject.Find("CogSelectStarCountLabel").GetComponent<UILabel>();
		label.font = LocalisedString.heavyFont;
	}
	
	void OnEnable(){
		uiPanel.SetActive(true);
		
		ToggleButtons(true);
		
		MusicControllerScript.instance.playMusic(AudioMusic.MainMenu, true);
		
		if (cogsBgSmoke){
			// The smoke effect is shown only at quality levels above the lowest.
			cogsBgSmoke.gameObject.SetActive(QualitySettings.GetQualityLevel() > 0);
		}
		
		if(CogGameplayCameraScript.ballGuy){
			CogGameplayCameraScript.ballGuyCamera.SetActive(false);
		}
		
		// The cogs are built only once; later entries reuse the same objects and only reconfigure
		// them below.
		if (!levelCogsCreated){
			int levelNumCogs = LockSelectCameraScript.cNumOfCogsPerLock[currentLock];
			levelCogs = new GameObject[levelNumCogs];
			
			GameObject levelCogHelper = GameObject.Find("LevelCogHelper");
			for (int i = 0; i < levelNumCogs; i++){
				levelCogs[i] = Instantiate(levelCogHelper) as GameObject;
			}
			
			// For each pair of cogs (each pair visited once, since j starts at i + 1), the Mesh1
			// colliders under CogFrame are told to ignore each other, so neighbouring clones do
			// not push each other around.
			for (int i = 0; i < levelNumCogs; i++){
				GameObject cogMesh1 = null;
				foreach (Transform child in levelCogs[i].transform){
					if (child.name.Equals("CogFrame")){
						foreach (Transform grandChild in child.transform){
							if (grandChild.name.Equals("Mesh1")){
								cogMesh1 = grandChild.gameObject;
								break;
							}
						}
						break;
					}
				}
				
				for (int j = i + 1; j < levelNumCogs; j++){
					foreach (Transform child in levelCogs[j].transform){
						if (child.name.Equals("CogFrame")){
							foreach (Transform grandChild in child.transform){
								if (grandChild.name.Equals("Mesh1")){
									Physics.IgnoreCollision(cogMesh1.rigidbody.collider, grandChild.gameObject.rigidbody.collider);
									break;
								}
							}
							break;
						}
					}
				}
			}

			
			// Links each cog's key navigation to its neighbours so left and right input moves
			// focus along the row; the first cog has no left link and the last has no right link.
			for (int i = 0; i < levelNumCogs; i++){
				UIButtonKeys levelCogBtnKeys = levelCogs[i].GetComponent<UIButtonKeys>();
				if (i > 0){
					levelCogBtnKeys.selectOnLeft = levelCogs[i - 1].GetComponent<UIButtonKeys>();
				}
				if (i < levelNumCogs - 1){
					levelCogBtnKeys.selectOnRight = levelCogs[i + 1].GetComponent<UIButtonKeys>();
				}
			}
			
			levelCogsCreated = true;
		}
		
		// Resets the first eight cogs to menu mode, sets each up for the current lock and its
		// index, faces them the same way, and keeps active only those whose index is below the
		// lock's cog count.
		for (int i = 0; i < 8; i++){
			setLevelCogMode(levelCogs[i], LevelCogMode.Menu);
			levelCogs[i].GetComponent<ExteriorCogScript>().CogSetup(currentLock, i);
			levelCogs[i].transform.localEulerAngles = new Vector3(0, 90, 90);
			levelCogs[i].SetActive(i < LockSelectCameraScript.cNumOfCogsPerLock[currentLock]);
		}
		
		GameObject.Find("BgCogsContainer").transform.position = Vector3.zero;
		UICamera.selectedObject = null;
		animateIn();
		StartCoroutine(disableSafeGirl());
	}
	
	/// <summary>
	/// Waits for the title-to-lock-select camera animation to finish before hiding the character
	/// from the title screen.
	/// </summary>
	IEnumerator disableSafeGirl(){
		yield return new WaitForSeconds(Camera.main.animation["TitleScreenToLockSelect"].length);
		TitleScreenCameraScript.instance.safeGirl.SetActive(false);
	}
	
	void OnDisable(){
		ToggleButtons(false);
	}
	
	void animateIn(){
		
		GameObject.Find("CogSelectLockNumLabel").GetComponent<UILabel>().text = LocalisedString.loc ("Layer") + " " + (currentLock + 1);
		
		CameraAnimationHelper camAnimHelper = Camera.main.GetComponent<CameraAnimationHelper>();
		camAnimHelper.cameraTargetPosition = new Vector3(0, 0, 80);
		camAnimHelper.faderTargetAlpha = 0;
		camAnimHelper.vignetteTargetAlpha = 0.8f;
		
		int playerCurrentStarCountForLock = GameSaveManager.getPlayerStarCountForLock(currentLock);
		// Maximum stars equals cogs in the lock times stars per cog; for example, 6 cogs with 3
		// stars each gives a label of "*x/18".
		int maxStarCountForLock = LockSelectCameraScript.cNumOfCogsPerLock[currentLock] * CogInnerScript.cNumOfStars;
		
		GameObject.Find("CogSelectStarCountLabel").GetComponent<UILabel>().text = "*" + playerCurrentStarCountForLock + "/" + maxStarCountForLock;
		
		// Whether time attack is on is read from the lock's first level, and that one value
		// decides whether the trophy label is shown for the whole lock.
		bool isTimeAttackEnabledForLock = GameSaveManager.isTimeAttackEnabledForLevel(currentLock, 0);
		UILabel timeTrophyLabel = GameObject.Find("CogSelectTimeTrophyLabel").GetComponent<UILabel>();
		timeTrophyLabel.enabled = isTimeAttackEnabledForLock;
		if(isTimeAttackEnabledForLock){
			timeTrophyLabel.text = "%time" + GameSaveManager.getPlayerTimeTrophyCountForLock(currentLock) + "/" + LockSelectCameraScript.cNumOfCogsPerLock[currentLock];
		}
		
		int numOfCogsInLock = LockSelectCameraScript.cNumOfCogsPerLock[currentLock];
		GameObject unlockLevelsNowButton = GameObject.Find("CogSelectUnlockLevelsNowButton");
		// The star requirement is read from the lock's last cog, so the unlock button is offered
		// until the player could reach that level with earned stars.
		int minimumStarsRequiredToUnlockLock = (int)LevelInfoScript.levelInfo[currentLock, numOfCogsInLock - 1, (int)LevelInfoScript.LevelInfoOrder.StarsRequiredToUnlock];
		bool doesPlayerHaveEnoughStars = GameSaveManager.getTotalStarsObtained() >= minimumStarsRequiredToUnlockLock;
		bool isUnlockNowEnabled = PlatformCommunicator.IsIAPAvailable() && !doesPlayerHaveEnoughStars && !GameSaveManager.isLockInstantUnlocked(currentLock);
		unlockLevelsNowButton.GetComponent<UIButton>().isEnabled = isUnlockNowEnabled;
		
		Vector3 locPos = unlockLevelsNowButton.transform.localPosition;
		// When disabled, the button is moved far up out of its layout rather than hidden.
		locPos.y = isUnlockNowEnabled ? 0.8546914f : 500;
		unlockLevelsNowButton.transform.localPosition = locPos;
		
		UISprite unlockLevelsNowButtonFlashBg = GameObject.Find("CogSelectUnlockLevelsNowButtonFlashBg").GetComponent<UISprite>();
		UILabel unlockLevelsNowButtonFlashLabel = GameObject.Find("CogSelectUnlockLevelsNowButtonFlashLabel").GetComponent<UILabel>();
		unlockLevelsNowButtonFlashBg.enabled = unlockLevelsNowButtonFlashLabel.enabled = false;
		// The price badge is shown only when the store returns a non-empty price string; otherwise
		// the button appears without a price.
		if (isUnlockNowEnabled){
			string storeUnlockPrice = PlatformCommunicator.GetProductPrice("org.calnelia.safecracker.unlocklock" + (currentLock + 1));
			if (!storeUnlockPrice.Equals(string.Empty)){
				unlockLevelsNowButtonFlashLabel.text = storeUnlockPrice;
				unlockLevelsNowButtonFlashLabel.enabled = unlockLevelsNowButtonFlashBg.enabled = true;
			}
		}
		
		// Only the first cog whose lock-info label is enabled keeps it visible. Labels on every
		// later cog are switched off. Lock icons visited before that label is found sit at z 2.2,
		// and those visited after sit at 0.2.
		bool hasShownLockInfoLabel = false;
		float delay = 1.0f;
		for (int i = 0; i < numOfCogsInLock; i++){
			foreach (Transform child in levelCogs[i].transform){
				if (child.name.Equals("NoRotation") == false){
					continue;
				}
				// Starts each cog's scale tween from zero so the cogs grow in. Every cog and the
				// header and footer share the same one-second delay.
				TweenScale tweenScale = child.GetComponent<TweenScale>();
				tweenScale.delay = delay;
				tweenScale.scale = Vector3.zero;
				tweenScale.Play(true);
				foreach (Transform grandChild in child.transform){
					if (grandChild.name.Equals("LockIcon")){
						locPos = grandChild.localPosition;
						locPos.z = hasShownLockInfoLabel ? 0.2f : 2.2f;
						grandChild.localPosition = locPos;
					}
					if (grandChild.name.Equals("CogLockInfoLabel")){
						UILabel cogLockInfoLabel = grandChild.GetComponent<UILabel>();
						if (hasShownLockInfoLabel){
							cogLockInfoLabel.enabled = false;
						} else {
							if (cogLockInfoLabel.enabled){
								hasShownLockInfoLabel = true;
							}
						}
					}
				}
			}
		}
		
		GameObject obj = GameObject.Find("CogSelectPanel");
		obj.transform.localPosition = Vector3.zero;
		
		obj = GameObject.Find("CogSelectHeaderContainer");
		TweenPosition tweenPos = obj.GetComponent<TweenPosition>();
		obj.transform.position = tweenPos.from;
		tweenPos.delay = delay;
		tweenPos.Play(true);
		
		obj = GameObject.Find("CogSelectFooterContainer");
		tweenPos = obj.GetComponent<TweenPosition>();
		obj.transform.position = tweenPos.from;
		tweenPos.delay = delay;
		tweenPos.Play(true);
	}
	
	/// <summary>
	/// Leaving sequence back to lock select: zoom the camera out to z 85 while fading to opaque,
	/// tween this screen out, wait half a second, switch scripts, then wait the length of the
	/// camera animation before the lock screen animates in.
	/// </summary>
	public IEnumerator startZoomingOut(){
		CameraAnimationHelper camAnimHelper = Camera.main.GetComponent<CameraAnimationHelper>();
		camAnimHelper.cameraTargetPosition = new Vector3(0, 0, 85);
		camAnimHelper.faderTargetAlpha = 1;
		
		animateOut();
		
		yield return new WaitForSeconds(0.5f);
		
		// Set before the switch so the lock-select screen can tell it was entered from here.
		LockSelectCameraScript.isComingFromCogSelect = true;
		SceneLoader.changeCameraScript(SceneLoader.CameraScript.LockSelect);
		
		yield return new WaitForSeconds(Camera.main.animation["LockSelectToCogSelect"].length);
		
		LockSelectCameraScript.instance.animateIn();
	}
	
	public void animateOut(){
		TweenPosition tweenPos = GameObject.Find("CogSelectHeaderContainer").GetComponent<TweenPosition>();
		tweenPos.delay = 0;
		tweenPos.Play(false);
		
		tweenPos = GameObject.Find("CogSelectFooterContainer").GetComponent<TweenPosition>();
		tweenPos.delay = 0;
		tweenPos.Play(false);
		
		// Reverses the scale tween on every cog in the array, including cogs that OnEnable
		// deactivated.
		foreach (GameObject cog in levelCogs) {
			foreach (Transform child in cog.transform){
				if (child.name.Equals("NoRotation") == false){
					continue;
				}
				TweenScale tweenScale = child.GetComponent<TweenScale>();
				tweenScale.delay = 0;
				tweenScale.Play(false);
			}
		}
	}
	
	void ToggleButtons(bool isEnabled){
		string[] buttonNames = {"CogSelectBackButton", "CogSelectUnlockLevelsNowButton"};
		foreach (string buttonName in buttonNames) {
			GameObject.Find(buttonName).GetComponent<UIButton>().isEnabled = isEnabled;
		}
	}
	
	/// <summary>
	/// Passes the chosen lock and cog to the gameplay script before switching, so gameplay starts
	/// on the right level; it relies on the static instance set in Awake.
	/// </summary>
	public static void startLevel(int cogNum){
		
		CogGameplayCameraScript.currentLock = currentLock;
		CogGameplayCameraScript.currentCog = cogNum;
		instance.animateOut();
		
		// The tutorial is taken only for layer 0 cog 0 with button controls, and only if it has
		// not been shown before.
		SceneLoader.changeCameraScript((currentLock == 0 && cogNum == 0 && GameSaveManager.getControlMethod() == CogInnerScript.InputType.Buttons && !GameSaveManager.hasTutorialAlreadyBeenShown())
			? SceneLoader.CameraScript.Tutorial : SceneLoader.CameraScript.CogGameplay);
	}
	
	void Update (){
		if (UICamera.selectedObject == null){
			// With nothing focused, any axis input puts focus on the remembered cog for this lock,
			// which lets keyboard or controller players start navigating.
			if (Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0 || Input.GetAxis("InGameHorizontal") != 0){
				UICamera.selectedObject = levelCogs[selectedCog[currentLock]];
			}
		}
		
		if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton7)){
			// Back input is ignored while a camera animation is playing, so the screen cannot be
			// left mid-transition.
			if (!Camera.main.animation.isPlaying){
				GUIButtonActionScript.ForceClick ("CogSelectBack");
			}
		}
		
		Vector2 mousePosition = Vector2.zero;
		
		// The position comes only from the first touch; with no touch it stays zero, which the
		// checks below treat as no contact.
		if (Input.touchCount > 0) {
			mousePosition = Input.touches[0].position;
		}
		
		// Dragging starts once a touch that was already down moves between frames; a new touch
		// only sets isTouching on its first frame.
		if (isTouching && mousePosition != Vector2.zero && mousePosition != lastFrameMousePosition) {
			isDragging = true;
		}
		
		if(!isTouching && mousePosition != Vector2.zero) {
			isTouching = true;
		}
		
		// Lower scroll limit. With 5 cogs and a mesh width of 10, (5 - 2) * -10 = -30, then -45
		// after the extra 15.
		float minScrollOffsetValue = (LockSelectCameraScript.cNumOfCogsPerLock[currentLock] - 2) * -ExteriorCogScript.cCogMeshWidth;
		minScrollOffsetValue -= 15; // bit of extra leeway to account for expansion
		
		if (!Input.GetMouseButton(0) && Input.touchCount == 0) {
			isTouching = false;
			isDragging = false;
		} else {
			if (isDragging) {
				// Velocity is the finger's horizontal movement scaled by 30 over screen width, so
				// a 64-pixel move on a 640-pixel screen gives 3 units per frame.
				scrollHorzVelocity = (mousePosition.x - lastFrameMousePosition.x) * (30.0f / (float)Screen.width);
				// Past either end, drag velocity is cut to 30 percent, which gives a rubber-band
				// feel.
				if (scrollHorzOffset[currentLock] > 0 || scrollHorzOffset[currentLock] < minScrollOffsetValue) {
					scrollHorzVelocity *= 0.3f;
				}
			}
		}

		// Upper limit for the spring-back. With a mesh width of 10 it is -10 + 20 = 10.
		float maxScrollOffsetValue = -ExteriorCogScript.cCogMeshWidth + 20;
		// When released, an offset past a limit moves 10 percent of the way back each frame (20
		// toward 10 becomes 19), and velocity decays by 10 percent per frame.
		if (!isDragging) {
			if (scrollHorzOffset[currentLock] > maxScrollOffsetValue) {
				scrollHorzOffset[currentLock] = Mathf.Lerp(scrollHorzOffset[currentLock], maxScrollOffsetValue, 0.1f);
			} else if (scrollHorzOffset[currentLock] < minScrollOffsetValue) {
				scrollHorzOffset[currentLock] = Mathf.Lerp(scrollHorzOffset[currentLock], minScrollOffsetValue, 0.1f);
			}
			
			scrollHorzVelocity *= 0.9f;
		}
		
		scrollHorzOffset[currentLock] += scrollHorzVelocity;

		Vector3 tempPos = levelCogContainer.transform.position;
		tempPos.x = -scrollHorzOffset[currentLock];
		// The container's y eases toward 0 at a rate scaled by frame time.
		tempPos.y = Mathf.Lerp(tempPos.y, 0, Time.deltaTime * 5);
		levelCogContainer.transform.position = tempPos;
		
		rotateBackgroundCogs(0.15f);
		
		if (cogsBgSmoke){
			tempPos = cogsBgSmoke.transform.position;
			// Parallax layers: smoke follows the scroll at about 0.55, background cogs at 0.2 and
			// the scene background at 0.1, each with its own fixed x shift.
			tempPos.x = -scrollHorzOffset[currentLock] * 0.5454f - 22;
			cogsBgSmoke.transform.position = tempPos;
		}
		
		for (int i = 0; i < bgCogsGameObject.Length; i++){
			tempPos = bgCogsGameObject[i].transform.position;
			tempPos.x = bgCogsStartPosX[i] - scrollHorzOffset[currentLock] * 0.2f - 12;
			bgCogsGameObject[i].transform.position = tempPos;
		}
		
		tempPos = gameSceneBg.position;
		tempPos.x = -scrollHorzOffset[currentLock] * 0.1f;
		gameSceneBg.position = tempPos;

		lastFrameMousePosition = mousePosition;
	}
	
	/// <summary>
	/// Rotates every object tagged "bgCog" about the world z axis by the given angle. Objects whose
	/// name contains "_rev" turn the other way, so meshed gears appear to drive each other. Update
	/// calls it with 0.15 degrees per frame.
	/// </summary>
	public static void rotateBackgroundCogs(float angleInDegs){
		GameObject[] cogGameObjects = GameObject.FindGameObjectsWithTag("bgCog");
		foreach(GameObject bgCogGameObject in cogGameObjects){
			float angle = angleInDegs;
			if(bgCogGameObject.name.Contains("_rev")){
				angle *= -1;
			}
			bgCogGameObject.transform.Rotate(Vector3.forward, angle, Space.World);
		}
	}
	
	/// <summary>
	/// Menu mode enables the exterior script, collider, key navigation and selection outline.
	/// InGame enables only the inner script. Disabled turns all of them off.
	/// </summary>
	public static void setLevelCogMode(GameObject cog, LevelCogMode mode){
		cog.GetComponent<CogInnerScript>().enabled = mode == LevelCogMode.InGame;
		cog.GetComponent<ExteriorCogScript>().enabled = mode == LevelCogMode.Menu;
		cog.GetComponent<SphereCollider>().enabled = mode == LevelCogMode.Menu;
		cog.GetComponent<UIButtonKeys>().enabled = mode == LevelCogMode.Menu;
		foreach (Transform child in cog.transform) {
			if (child.gameObject.name.Equals("SelectionOutline")){
				child.renderer.enabled = mode == LevelCogMode.Menu;
			}
		}
	}
}
