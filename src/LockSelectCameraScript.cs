/*
 * Drives the lock selection screen. It fills labels and button states from save data, tweens the
 * blueprint, header and footer in and out, and scrolls the blueprint sideways from touch drags.
 * Awake looks up scene objects and then hides the panel. OnEnable shows the panel again, and
 * prepareAnimateIn puts the containers back at their start positions. animateIn is called
 * separately or at the end of the intro and vault-door coroutines; it fills in counts, lock labels
 * and purchase buttons and starts the tweens. Scroll state is static, so it survives between
 * enables, and Update turns it into the blueprint position each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LockSelectCameraScript : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance, so other code can reach it without a reference.
    /// </summary>
    public static LockSelectCameraScript instance = null;

    /// <summary>
    /// Found in Awake while the panel is still active, because GameObject.Find does not return
    /// inactive objects. The panel is deactivated at the end of Awake and activated again in
    /// OnEnable.
    /// </summary>
    private static GameObject uiPanel = null;

    public const int cNumOfWorlds = 16;
    public const int cNumOfLevelPacks = 1;
    private GameObject[] levelPackContainers;

    /// <summary>
    /// Cogs per lock, indexed by lock number. It needs one entry per world, matching cNumOfWorlds,
    /// and the star and time trophy totals in animateIn are derived from it.
    /// </summary>
    public static int[] cNumOfCogsPerLock = { 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8 };

    /// <summary>
    /// When set, prepareAnimateIn plays the camera animation coming from the cog select view;
    /// OnDisable clears it.
    /// </summary>
    public static bool isComingFromCogSelect = false;

    /// <summary>
    /// True while the intro coroutine runs; Update skips input and scrolling until it clears.
    /// </summary>
    private bool isIntroAnimActive;

    /// <summary>
    /// Touch and scroll state that Update carries across frames. scrollHorzOffset rests between 0
    /// at the left end and -80 at the right end.
    /// </summary>
    private static bool isTouching = false;
    public static bool isDragging = false;
    private static float scrollHorzVelocity = 0f;
    private static float scrollHorzOffset = 0f;
    public static int selectedLock = 0;
    private static Vector2 lastFrameMousePosition = Vector2.zero;
    /// <summary>
    /// Cleared by animateOut and set again by animateIn, so the blueprint stops following the
    /// scroll offset while the screen animates out.
    /// </summary>
    private static bool isScrollingEnabled = true;
    private GameObject blueprintContainer;
    /// <summary>
    /// Ends of the horizontal scroll: offset 0 maps to the left position and offset -80 to the
    /// right one.
    /// </summary>
    private static readonly Vector3 blueprintLeftPosition = new Vector3(12f, -25f, -35f);
    private static readonly Vector3 blueprintRightPosition = new Vector3(-3575f, -25f, -35f);


    void Awake()
    {
        instance = this;

        uiPanel = GameObject.Find("LockSelectPanel");

        levelPackContainers = new GameObject[cNumOfLevelPacks];
        for (int i = 0; i < cNumOfLevelPacks; i++)
        {
            levelPackContainers[i] = GameObject.Find("LevelPack" + (i + 1) + "InfoContainer");
        }

        SetupDefaultLocalisation();

        // Both blueprint variants are found before the unused one is deactivated, because Find
        // cannot locate it once it is inactive. blueprintContainer keeps the variant that Update
        // scrolls.
        if (PlatformCommunicator.getIsPremiumVersion())
        {
            blueprintContainer = GameObject.Find("BlueprintContainerPremium");
            GameObject.Find("BlueprintContainerFreemium").SetActive(false);
        }
        else
        {
            blueprintContainer = GameObject.Find("BlueprintContainerFreemium");
            GameObject.Find("BlueprintContainerPremium").SetActive(false);
        }

        // Hidden until OnEnable. Every lookup above must run first, since each relies on the
        // panel's children still being active.
        uiPanel.SetActive(false);
    }


    // ------------------------------------------------------------------------------------------------

    private void SetupDefaultLocalisation()
    {
        // Sets fonts and translated text once. Labels whose text depends on save data only get
        // their font here; their text is set in animateIn.
        UILabel label = GameObject.Find("LockSelectBackButtonLabel").GetComponent<UILabel>();
        label.font = LocalisedString.heavyFont;
        label.text = "< " + LocalisedString.loc("Back");

        label = GameObject.Find("LockSelectUnlockEverythingButtonLabel").GetComponent<UILabel>();
        label.font = LocalisedString.heavyFont;
        label.text = "%cart " + LocalisedString.loc("Instantly unlock all levels & vault");


        label = GameObject.Find("LevelPack1TitleLabel").GetComponent<UILabel>();
        label.font = LocalisedString.heavyFont;
        // The translated pattern keeps %i as a placeholder, which is replaced with the pack number
        // after translation.
        label.text = LocalisedString.loc("Level Pack %i").Replace("%i", "1") + " >";
        label = GameObject.Find("LevelPack1InfoLabel").GetComponent<UILabel>();
        label.font = LocalisedString.lightFont;
        label.text = LocalisedString.loc("64 new levels with new dangers to avoid! Tackle sticky goo, magnets and dangerous fire pits!");
        label = GameObject.Find("LockSelectLevelPack1BuyNowButtonLabel").GetComponent<UILabel>();
        label.font = LocalisedString.heavyFont;
        label.text = LocalisedString.loc("Buy Now");
        label = GameObject.Find("LockSelectLevelPack1ViewTrailerButtonLabel").GetComponent<UILabel>();
        label.font = LocalisedString.heavyFont;
        label.text = LocalisedString.loc("View Trailer");

        for (int i = 0; i < cNumOfWorlds; i++)
        {
            label = GameObject.Find("LockInfoLabel" + i).GetComponent<UILabel>();
            label.font = LocalisedString.heavyFont;

            // The Layer label is a direct child of each lock button, so it is matched by name
            // among the children rather than by a global Find.
            foreach (Transform child in GameObject.Find("LockButton" + i).transform)
            {
                if (child.name.Equals("LayerLabel"))
                {
                    label = child.GetComponent<UILabel>();
                    label.font = LocalisedString.heavyFont;
                    label.text = LocalisedString.loc("Layer");
                }
            }
        }

        label = GameObject.Find("LockInfoLabelSafe").GetComponent<UILabel>();
        label.font = LocalisedString.heavyFont;
    }

    // ------------------------------------------------------------------------------------------------

    void OnEnable()
    {
        // Activated first so that the Find calls below and in prepareAnimateIn can locate objects
        // under the panel.
        uiPanel.SetActive(true);

        ToggleButtons(true);

        // With nothing selected, Update gives focus to LockButton0 on the first keyboard or
        // controller axis input.
        UICamera.selectedObject = null;



        float duration = 10000000f;
        for (int i = 0; i < cNumOfWorlds; i++)
        {
            GameObject.Find("LockButton" + i).GetComponent<UIButton>().duration = duration;
        }
        GameObject.Find("LockButtonOpenSafe").GetComponent<UIButton>().duration = duration;

        MusicControllerScript.instance.playMusic(AudioMusic.MainMenu, false);


        TitleScreenCameraScript.instance.safeGirl.SetActive(true);

        // Only resets positions; the tweens themselves are started later by animateIn.
        prepareAnimateIn();
    }

    // ------------------------------------------------------------------------------------------------

    void OnDisable()
    {
        ToggleButtons(false);

        // Reset so that a later enable which does not come from cog select skips the return camera
        // animation.
        isComingFromCogSelect = false;

        animateOut();
    }

    // ------------------------------------------------------------------------------------------------

    private void prepareAnimateIn()
    {
        GameObject panel = GameObject.Find("LockSelectPanel");
        panel.transform.localPosition = Vector3.zero;

        // Points the camera at the lock select view with the fader cleared; animateIn later raises
        // the fader to 0.8.
        CameraAnimationHelper cah = Camera.main.GetComponent<CameraAnimationHelper>();
        cah.cameraTargetPosition = new Vector3(451.68f, -5.56f, 21.01f);
        cah.faderTargetAlpha = 0f;
        
        if (isComingFromCogSelect)
        {
            // Same camera animation that startZoomingIn plays, here with the flag set to true and
            // the fader coloured black.
            cah.PlayCameraAnimation(CameraAnimationHelper.CameraAnimation.LockSelectToCogSelect, true);
            cah.SetFaderColour(Color.black);
        }

        // Each container is snapped to its tween's from position, so Play(true) in animateIn moves
        // it in from there rather than from wherever animateOut left it.
        GameObject container = GameObject.Find("BlueprintOuterContainer");
        container.transform.localPosition = container.GetComponent<TweenPosition>().from;

        container = GameObject.Find("LockSelectHeaderContainer");
        container.transform.localPosition = container.GetComponent<TweenPosition>().from;

        container = GameObject.Find("LockSelectFooterContainer");
        container.transform.localPosition = container.GetComponent<TweenPosition>().from;
    }

    // ------------------------------------------------------------------------------------------------

    public void animateIn()
    {
        // On the first visit the intro coroutine runs instead. It calls animateIn again after
        // setting the shown flag, so the second call gets past this check.
        if (!GameSaveManager.hasLockSelectIntroAlreadyBeenShown())
        {
            StartCoroutine(showBlueprintIntroAnimation());
            return;
        }

        CameraAnimationHelper cah = Camera.main.GetComponent<CameraAnimationHelper>();
        cah.cameraTargetPosition = new Vector3(451.68f, -5.56f, 21.01f);
        cah.faderTargetAlpha = 0.8f;

        GameObject unlockEverythingButton = GameObject.Find("LockSelectUnlockEverythingButton");

        // The unlock-everything offer appears only when purchases are available and the vault is
        // still locked. Otherwise the button is disabled and its y is set to 700, keeping x and z.
        bool isEnabled = PlatformCommunicator.IsIAPAvailable() && !GameSaveManager.isVaultUnlocked();

        unlockEverythingButton.GetComponent<UIButton>().isEnabled = isEnabled;
        Vector3 orgPos = unlockEverythingButton.transform.localPosition;
        orgPos.y = isEnabled ? 0.8546914f : 700f;
        unlockEverythingButton.transform.localPosition = orgPos;

        for (int j = 0; j < cNumOfLevelPacks; j++)
        {
            // Are level packs available for purchase?
            bool levelPackIsEnabled = PlatformCommunicator.IsIAPAvailable() && !GameSaveManager.isLevelPackUnlocked(j + 1);

            // Children are matched by name fragment, so every child whose name contains
            // BuyNowButton or ViewTrailerButton is updated, and the same enabled flag drives both
            // kinds.
            foreach (Transform child in levelPackContainers[j].transform)
            {
                if (child.name.Contains("BuyNowButton"))
                {
                    child.GetComponent<UIButton>().isEnabled = levelPackIsEnabled;
                    orgPos = child.transform.localPosition;
                    orgPos.y = levelPackIsEnabled ? -0.412f : 700f;
                    child.transform.localPosition = orgPos;

                    // Price badges are handled only in the non-premium layout. They start hidden
                    // and are shown only when the pack can be bought and the platform returns a
                    // non-empty price, so a missing price leaves the button without a badge.
                    if (!PlatformCommunicator.getIsPremiumVersion())
                    {
                        UISprite priceBg = GameObject.Find("LockSelectLevelPack" + (j + 1) + "BuyNowButtonFlashBg").GetComponent<UISprite>();
                        UILabel priceLabel = GameObject.Find("LockSelectLevelPack" + (j + 1) + "BuyNowButtonFlashLabel").GetComponent<UILabel>();
                        priceLabel.enabled = priceBg.enabled = false;
                        if (levelPackIsEnabled)
                        {
                            string productPrice = PlatformCommunicator.GetProductPrice("org.calnelia.safecracker.levelpack" + (j + 1));
                            if (!productPrice.Equals(string.Empty))
                            {
                                priceLabel.text = productPrice;
                                priceLabel.enabled = priceBg.enabled = true;
                            }
                        }
                    }
                }
                else if (child.name.Contains("ViewTrailerButton"))
                {
                    child.GetComponent<UIButton>().isEnabled = levelPackIsEnabled;
                    orgPos = child.transform.localPosition;
                    orgPos.y = levelPackIsEnabled ? -0.689f : 700f;
                    child.transform.localPosition = orgPos;
                }
            }
        }

        // Same rule as the level pack badges: hidden first, shown only when the offer is enabled
        // and a non-empty price comes back.
        UISprite unlockEverythingButtonBg = GameObject.Find("LockSelectUnlockEverythingButtonFlashBg").GetComponent<UISprite>();
        UILabel unlockEverythingButtonLabel = GameObject.Find("LockSelectUnlockEverythingButtonFlashLabel").GetComponent<UILabel>();
        unlockEverythingButtonLabel.enabled = unlockEverythingButtonBg.enabled = false;
        if (isEnabled)
        {
            string productPrice = PlatformCommunicator.GetProductPrice("org.calnelia.safecracker.unlockall");
            if (!productPrice.Equals(string.Empty))
            {
                unlockEverythingButtonLabel.text = productPrice;
                unlockEverythingButtonLabel.enabled = unlockEverythingButtonBg.enabled = true;
            }
        }

        // ------------------------------------------------
        // Setting up UI star/time trophy counts
        // ------------------------------------------------

        int numOfTotalStars = 0;
        int numOfPlayerStars = 0;
        int numOfTotalCogsWithTA = 0;
        int numOfPlayerTimeTrophies = 0;
        int playerTimeTrophyForLock = 0;
        // The global trophy label follows time attack for lock 0, level 0 only; the per-lock
        // counts below check each lock separately.
        bool isTAEnabled = GameSaveManager.isTimeAttackEnabledForLevel(0, 0);

        for (int i = 0; i < cNumOfWorlds; i++)
        {
            // With 16 locks of 8 cogs each, numOfTotalCogsWithTA ends at 128 and numOfTotalStars
            // at 128 times CogInnerScript.cNumOfStars. The cog total counts every lock whether or
            // not time attack is enabled in it.
            int numOfStarsInCurrentWorld = cNumOfCogsPerLock[i] * CogInnerScript.cNumOfStars;
            numOfTotalStars += numOfStarsInCurrentWorld;
            numOfTotalCogsWithTA += cNumOfCogsPerLock[i];

            int playerStarForLock = GameSaveManager.getPlayerStarCountForLock(i);
            numOfPlayerStars += playerStarForLock;

            bool isTAEnabledInCurrentLock = GameSaveManager.isTimeAttackEnabledForLevel(i, 0);
            if (isTAEnabledInCurrentLock)
            {
                playerTimeTrophyForLock = GameSaveManager.getPlayerTimeTrophyCountForLock(i);
                numOfPlayerTimeTrophies += playerTimeTrophyForLock;
            }

            foreach (Transform child in GameObject.Find("LockButton" + i).transform)
            {
                if (child.name.Equals("ButtonBg"))
                {
                    // The highlighted sprite is used only when the lock has all its stars, time
                    // attack is enabled in it, and its trophy count reaches its cog count (8
                    // trophies for 8 cogs).
                    child.GetComponent<UISprite>().spriteName = playerStarForLock < numOfStarsInCurrentWorld || !isTAEnabledInCurrentLock || playerTimeTrophyForLock < cNumOfCogsPerLock[i] ? "blueprintButton" : "blueprintButtonOver";
                    break;
                }
            }
        }

        UILabel starCountLabel = GameObject.Find("LockSelectStarCountLabel").GetComponent<UILabel>();
        starCountLabel.text = "*" + numOfPlayerStars + "/" + numOfTotalStars;

        UILabel taGlobalLabel = GameObject.Find("LockSelectTimeTrophyLabel").GetComponent<UILabel>();
        taGlobalLabel.enabled = isTAEnabled;

        if(isTAEnabled)
        {
            taGlobalLabel.text = "%time" + numOfPlayerTimeTrophies + "/" + numOfTotalCogsWithTA;
        }

        // ------------------------------------------
        // Locks
        // ------------------------------------------

        int totalStarCount = GameSaveManager.getTotalStarsObtained();

        // Starts true, so a locked lock 0 counts as the next lock to unlock. After each iteration
        // it holds whether the lock just handled was unlocked.
        bool hasPreviousLockBeenUnlocked = true;

        for (int i = 0; i < cNumOfWorlds; i++)
        {
            bool isCurrentLockUnlocked = GameSaveManager.isLockUnlocked(i);

            // Lock icons are looked up only for locks 1 and up.
            if (i > 0)
            {
                GameObject lockIcon = GameObject.Find("ButtonLockIcon" + i);
                lockIcon.GetComponent<UISprite>().enabled = !isCurrentLockUnlocked;
                if (!isCurrentLockUnlocked)
                    lockIcon.GetComponent<TweenScale>().Play(true);
            }

            UILabel lockInfoLabel = GameObject.Find("LockInfoLabel" + i).GetComponent<UILabel>();
            lockInfoLabel.GetComponent<TweenScale>().Play(true);

            foreach (Transform child in GameObject.Find("LockButton" + i).transform)
            {
                if (child.name.Equals("ButtonNum") || child.name.Equals("LayerLabel"))
                {
                    child.GetComponent<UILabel>().enabled = isCurrentLockUnlocked;
                }
            }

            // Set all the UI elements we want to be hidden if the lock is locked
            if (!isCurrentLockUnlocked && hasPreviousLockBeenUnlocked)
            {
                // Only the first locked lock after an unlocked one shows a requirement. For
                // example, 40 stars required with 25 collected gives "15 more", and a result of 0
                // or less hides the label. Any later locked lock falls to the else branch, where
                // its label is disabled.
                int starsRequired = (int)LevelInfoScript.levelInfo[i, 0, (int)LevelInfoScript.LevelInfoOrder.StarsRequiredToUnlock] - totalStarCount;
                lockInfoLabel.enabled = starsRequired > 0;
                lockInfoLabel.text = LocalisedString.loc("%i more * to unlock").Replace("%i", "" + starsRequired);
            }
            else
            {
                // An unlocked lock shows collected over total stars, for example *12/24 if
                // cNumOfStars were 3, plus a trophy line when time attack is on.
                lockInfoLabel.enabled = isCurrentLockUnlocked;

                string starStatus = "*" + GameSaveManager.getPlayerStarCountForLock(i) + "/" + cNumOfCogsPerLock[i] * CogInnerScript.cNumOfStars;
                bool isTAEnabledInCurrentLock = GameSaveManager.isTimeAttackEnabledForLevel(i, 0) && isCurrentLockUnlocked;
                if (isTAEnabledInCurrentLock)
                {
                    starStatus += "\n%time" + GameSaveManager.getPlayerTimeTrophyCountForLock(i) + "/" + cNumOfCogsPerLock[i];
                }

                lockInfoLabel.text = starStatus;
            }

            // ------------------------------------------
            // Safe (with special case behaviour)
            // ------------------------------------------
            if (i == cNumOfWorlds - 1)
            {
                UILabel safeLockInfoLabel = GameObject.Find("LockInfoLabelSafe").GetComponent<UILabel>();
                safeLockInfoLabel.GetComponent<TweenScale>().Play(true);

                // The safe is handled during the last lock's iteration, with a threshold that
                // differs between premium and freemium. For example, a threshold of 200 with 180
                // stars gives 20 more. Label and icon hide once the threshold is met or all locks
                // were instantly unlocked.
                int safeStarThreshold = PlatformCommunicator.getIsPremiumVersion() ? LevelInfoScript.safeStarsRequiredToUnlockPremium : LevelInfoScript.safeStarsRequiredToUnlockFreemium;
                int safeStarsRequired = safeStarThreshold - totalStarCount;
                bool showSafeLockStatus = safeStarsRequired > 0 && !GameSaveManager.areAllLocksInstantUnlocked();
                safeLockInfoLabel.enabled = showSafeLockStatus;
                safeLockInfoLabel.text = LocalisedString.loc("%i more * to unlock").Replace("%i", "" + safeStarsRequired);
                
                GameObject safeLockIcon = GameObject.Find("ButtonLockIconOpenSafe");
                safeLockIcon.GetComponent<UISprite>().enabled = showSafeLockStatus;
                if (showSafeLockStatus)
                    safeLockIcon.GetComponent<TweenScale>().Play(true);
            }

            hasPreviousLockBeenUnlocked = isCurrentLockUnlocked;
        }

        // Drops leftover scroll momentum and lets the blueprint follow scrolling again after
        // animateOut stopped it.
        scrollHorzVelocity = 0f;
        isScrollingEnabled = true;

        // ------------------------------------------

        if (GameSaveManager.hasLockSelectIntroAlreadyBeenShown()) 
        {
            GameObject.Find("BlueprintOuterContainer").GetComponent<TweenPosition>().Play(true);
            SFXControllerScript.instance.playSFX(AudioSFX.BlueprintUnfold, null, 1f);
        }

        // Header and footer tween in on every call.
        GameObject.Find("LockSelectHeaderContainer").GetComponent<TweenPosition>().Play(true);
        GameObject.Find("LockSelectFooterContainer").GetComponent<TweenPosition>().Play(true);
    }

    // ------------------------------------------------------------------------------------------------

    private IEnumerator showBlueprintIntroAnimation()
    {
        // Blocks Update's input and scroll handling until the intro has finished.
        isIntroAnimActive = true;

        CameraAnimationHelper cah = Camera.main.GetComponent<CameraAnimationHelper>();
        cah.faderTargetAlpha = 0.8f;

        // The inner blueprint starts at its left scroll end and stays there, because Update
        // returns early during the intro.
        blueprintContainer.transform.localPosition = blueprintLeftPosition;

        for (int i = 0; i < cNumOfWorlds; i++)
        {
            if (i > 0)
                GameObject.Find("ButtonLockIcon" + i).GetComponent<UISprite>().enabled = false;
            GameObject.Find("LockInfoLabel" + i).GetComponent<UILabel>().enabled = false;
        }
        GameObject.Find("LockInfoLabelSafe").GetComponent<UILabel>().enabled = false;
        GameObject.Find("ButtonLockIconOpenSafe").GetComponent<UISprite>().enabled = false;

        // Buttons stay disabled for the whole intro and are enabled again just before animateIn
        // runs.
        ToggleButtons(false);

        GameObject container = GameObject.Find("BlueprintOuterContainer");
        TweenPosition tp = container.GetComponent<TweenPosition>();

        // Cache the from, to and duration variables so we can update them in the intro anim
        Vector3 defaultFrom = tp.from;
        Vector3 defaultTo = tp.to;
        float defaultDuration = tp.duration;

        // The unfold plays with the outer container shifted to this x, which differs between the
        // premium and freemium layouts. From and to share the value, so this leg moves only along
        // y and z.
        float xTarget = PlatformCommunicator.getIsPremiumVersion() ? -2935f : -1750f;

        // Move the container into position to start the intro animation
        Vector3 pos = tp.from;
        pos.x = xTarget;
        tp.from = pos;
        pos = tp.to;
        pos.x = xTarget;
        tp.to = pos;
        // Reset before Play so the tween starts over from the changed from position.
        tp.Reset();
        tp.Play(true);

        // Play the blueprint opening sound
        SFXControllerScript.instance.playSFX(AudioSFX.BlueprintUnfold, null, 1f);

        // Wait for the container to be unfolded
        yield return new WaitForSeconds(defaultDuration + 0.75f);

        // Slow drag back to the start
        tp.from = tp.to;
        // Second leg: from the unfolded position back to the origin over 4 seconds, for example
        // from x -1750 in the freemium layout.
        tp.to = Vector3.zero;
        tp.duration = 4f;
        tp.Reset();
        tp.Play(true);

        // Wait for the slow drag to finish
        yield return new WaitForSeconds(tp.duration + 1f);

        // Reset default values
        tp.from = defaultFrom;
        tp.to = defaultTo;
        tp.duration = defaultDuration;

        // Stored before animateIn is called, so its first check passes and the intro does not
        // start again.
        GameSaveManager.setLockSelectIntroHasBeenShown();

        ToggleButtons(true);
        isIntroAnimActive = false;
        animateIn();
    }

    // ------------------------------------------------------------------------------------------------

    public void animateOut()
    {
        isScrollingEnabled = false;

        GameObject container = GameObject.Find("BlueprintOuterContainer");
        // Play(false) runs each tween backwards toward its from position.
        container.GetComponent<TweenPosition>().Play(false);

        GameObject.Find("LockSelectHeaderContainer").GetComponent<TweenPosition>().Play(false);
        GameObject.Find("LockSelectFooterContainer").GetComponent<TweenPosition>().Play(false);
    }

    // ------------------------------------------------------------------------------------------------

    public static void startZoomingIn()
    {
        // Static, so it needs no instance. It starts the music fade and the zoom toward cog
        // select, and clears the fader.
        SFXControllerScript.instance.playSFX(AudioSFX.Swell, null, 1f);
        MusicControllerScript.instance.startSlowFadeOut(0.999f);

        CameraAnimationHelper cah = Camera.main.GetComponent<CameraAnimationHelper>();
        cah.PlayCameraAnimation(CameraAnimationHelper.CameraAnimation.LockSelectToCogSelect, false);
        cah.faderTargetAlpha = 0f;
    }

    // ------------------------------------------------------------------------------------------------

    private void ToggleButtons(bool isEnabled)
    {
        // Names that Find cannot locate are skipped, which covers absent or inactive buttons. The
        // lock buttons are not checked and must exist.
        string[] buttonNames = new string[] { "LockSelectBackButton", "LockSelectUnlockEverythingButton", "LockButtonOpenSafe", "LevelPack1BuyNowButton", "LevelPack1ViewTrailerButton" };

        foreach (string buttonName in buttonNames)
        {
            GameObject button = GameObject.Find(buttonName);
            if (button)
                button.GetComponent<UIButton>().isEnabled = isEnabled;
        }

        for (int i = 0; i < cNumOfWorlds; i++)
        {
            GameObject.Find("LockButton" + i).GetComponent<UIButton>().isEnabled = isEnabled;
        }
    }

    // ------------------------------------------------------------------------------------------------

    void Update()
    {
        // Laser beams update every frame, even while the intro blocks input.
        TitleScreenCameraScript.instance.updateLaserBeams();

        if (isIntroAnimActive)
            return;

        if(UICamera.selectedObject == null)
        {
            // Any axis input with nothing selected gives focus to the first lock button, so
            // keyboard and controller navigation has a place to start.
            if (Input.GetAxis("Horizontal") != 0f || Input.GetAxis("Vertical") != 0f || Input.GetAxis("InGameHorizontal") != 0f)
            {
                UICamera.selectedObject = GameObject.Find("LockButton0");
            }
        }

        if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton7))
        {
            // Escape or the joystick button triggers Back only while the back button is enabled
            // and the main camera is not animating, so it cannot fire during a camera transition.
            if (GameObject.Find("LockSelectBackButton").GetComponent<UIButton>().isEnabled && !Camera.main.animation.isPlaying)
            {
                GUIButtonActionScript.ForceClick("LockSelectBack");
            }
        }



        // Scrolling Calulations
        // ------------------------------------------
        Vector2 currentPosition = Vector2.zero;
        // Only the first touch is read. With no touch the position stays at zero, which the checks
        // below treat as no contact.
        if (Input.touchCount > 0)
        {
            currentPosition = Input.touches[0].position;
        }

        // Checked before isTouching is set, so a drag can start only on the second frame of
        // contact. By then lastFrameMousePosition holds a real touch point instead of zero.
        if (isTouching && currentPosition != Vector2.zero && currentPosition != lastFrameMousePosition)
        {
            isDragging = true;
        }
        if (!isTouching && currentPosition != Vector2.zero)
        {
            isTouching = true;
        }

        float mouseScrollFarEdge = -80f;

        // Releasing all input ends the drag. While input is held, a drag sets the velocity
        // straight from the movement since the last frame.
        if (!Input.GetMouseButton(0) && Input.touchCount == 0)
        {
            isTouching = false;
            isDragging = false;
        }
        else
        {
            if (isDragging)
            {
                // Scales pixel movement to the 0 to -80 offset range. On a 1200 pixel wide screen
                // the ratio is 0.02, so a 50 pixel drag moves the offset by 1.
                float pixelsToScreenRatio = 24f / Screen.width;

                scrollHorzVelocity = (currentPosition.x - lastFrameMousePosition.x) * pixelsToScreenRatio;

                // Past either end, the drag moves the offset at only 30 percent of the normal
                // rate.
                if (scrollHorzOffset > 0f || scrollHorzOffset < mouseScrollFarEdge)
                    scrollHorzVelocity *= 0.3f;
            }
        }

        float mouseScrollNearEdge = 0f;

        // Once released, an overshoot is pulled 10 percent of the way back to the nearer end each
        // frame (+10 becomes +9), and momentum decays by 10 percent per frame.
        if (!isDragging)
        {
            if (scrollHorzOffset > mouseScrollNearEdge)
            {
                scrollHorzOffset = Mathf.Lerp(scrollHorzOffset, mouseScrollNearEdge, 0.1f);
            }
            else if (scrollHorzOffset < mouseScrollFarEdge)
            {
                scrollHorzOffset = Mathf.Lerp(scrollHorzOffset, mouseScrollFarEdge, 0.1f);
            }

            scrollHorzVelocity *= 0.9f;
        }

        // Velocity is applied every frame, dragging or not. The position is saved last so the next
        // frame's difference is measured from it.
        scrollHorzOffset += scrollHorzVelocity;
        updateBlueprintScrollPosition(mouseScrollNearEdge, mouseScrollFarEdge);
        lastFrameMousePosition = currentPosition;
    }

    // ------------------------------------------------------------------------------------------------

    void updateBlueprintScrollPosition(float nearEdge, float farEdge)
    {
        if (!isScrollingEnabled)
            return;

        // Maps the offset to a 0..1 factor between the two blueprint ends: 0 gives 0, -40 gives
        // 0.5 (x of -1781.5), and -80 gives 1. Vector3.Lerp clamps the factor, so an overshoot
        // does not push the blueprint past either end.
        float alpha = (scrollHorzOffset + nearEdge) / farEdge;

        blueprintContainer.transform.localPosition = Vector3.Lerp(blueprintLeftPosition, blueprintRightPosition, alpha);
    }

    // ------------------------------------------------------------------------------------------------

    public IEnumerator animateVaultDoor(bool isOpening)
    {
        // Slides the screen out and clears the fader before the door turns. Play(isOpening) runs
        // the rotation forward to open and backward to close.
        animateOut();

        Camera.main.GetComponent<CameraAnimationHelper>().faderTargetAlpha = 0f;

        GameObject vaultDoor = GameObject.Find("Vault");
        vaultDoor.GetComponent<TweenRotation>().Play(isOpening);

        SFXControllerScript.instance.playSFX(AudioSFX.VaultDoor, null, 1f);

        // After one second, opening switches to the inside-safe camera script, and closing brings
        // the lock screen back through animateIn.
        yield return new WaitForSeconds(1f);

        if (isOpening)
        {
            SceneLoader.changeCameraScript(SceneLoader.CameraScript.InsideSafe);
        }
        else
        {
            animateIn();
        }
    }

    // ------------------------------------------------------------------------------------------------
}
