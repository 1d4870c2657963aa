using System;
using UnityEngine;

/// <summary>
/// Saved progress, settings, shown-once flags and purchases, kept in PlayerPrefs. A lock is a
/// layer of cogs (levels); stars open them against LevelInfoScript's stars-required column.
/// </summary>
public static class GameSaveManager {
	/// <summary>
	/// Runs on the first call in a process: one session per launch, first-run date set once.
	/// </summary>
	static GameSaveManager () {
		if (!PlayerPrefs.HasKey("FirstRunDateTime")) {
			PlayerPrefs.SetString("FirstRunDateTime", DateTime.UtcNow.ToString("u"));
		}
		PlayerPrefs.SetInt("NumOfSessionsPlayed", getNumOfSessionsPlayed() + 1);
		PlayerPrefs.Save();
	}

	static bool flag (string key) { return PlayerPrefs.GetInt(key, 0) == 1; }
	static void setFlag (string key, bool isOn) { PlayerPrefs.SetInt(key, isOn ? 1 : 0); }
	static bool toggle (string key) { setFlag(key, !flag(key)); return flag(key); }
	static void own (string key) { setFlag(key, true); PlayerPrefs.Save(); }
	static string cog (int lockNum, int cogNum) { return lockNum + "_" + cogNum; }
	static int sumOverLocks (Func<int, int> count) {
		int total = 0;
		for (int i = 0; i < LockSelectCameraScript.cNumOfCogsPerLock.Length; i++) {
			total += count(i);
		}
		return total;
	}

	// Settings and shown-once flags
	public static bool isMusicMuted () { return flag("MusicMuted"); }
	public static bool toggleMusicMuted () { return toggle("MusicMuted"); }
	public static bool isSFXMuted () { return flag("SFXMuted"); }
	public static bool toggleSFXMuted () { return toggle("SFXMuted"); }
	public static bool isMultiballActive () { return flag("Multiball"); }
	public static bool toggleMultiball () { return toggle("Multiball"); }
	/// <summary>Buttons (0) by default, so a new player gets the hold-the-buttons tutorial.</summary>
	public static CogInnerScript.InputType getControlMethod () { return (CogInnerScript.InputType)PlayerPrefs.GetInt("ControlMethod", (int)CogInnerScript.InputType.Buttons); }
	public static void setControlMethod (CogInnerScript.InputType inputType) { PlayerPrefs.SetInt("ControlMethod", (int)inputType); }
	public static bool hasComicAlreadyBeenShown () { return flag("ComicShown"); }
	public static void setComicHasBeenShown () { setFlag("ComicShown", true); }
	public static bool hasTutorialAlreadyBeenShown () { return flag("TutorialShown"); }
	public static void setTutorialHasBeenShown () { setFlag("TutorialShown", true); }
	public static bool hasLockSelectIntroAlreadyBeenShown () { return flag("LockSelectIntroShown"); }
	public static void setLockSelectIntroHasBeenShown () { setFlag("LockSelectIntroShown", true); }
	public static bool hasRatingBeenAskedFor () { return flag("RatingAskedFor"); }
	public static void setHasRatingBeenAskedFor () { setFlag("RatingAskedFor", true); }
	public static bool hasUserAlreadyBeenAskedToPurchaseLevelPack (int packNum) { return flag("AskedToBuyLevelPack" + packNum); }
	public static void setUserHasBeenAskedToPurchaseLevelPack (int packNum) { setFlag("AskedToBuyLevelPack" + packNum, true); }
	public static string getFirstRunDateTime () { return PlayerPrefs.GetString("FirstRunDateTime", string.Empty); }
	public static int getNumOfSessionsPlayed () { return PlayerPrefs.GetInt("NumOfSessionsPlayed", 0); }

	// Purchases: owned only once handleIAPSuccess has saved them
	public static bool haveAdvertsBeenDisabled () { return flag("AdvertsDisabled"); }
	public static void setHaveAdvertsBeenDisabled () { own("AdvertsDisabled"); }
	public static bool hasStarTimerSlowdown () { return flag("StarTimerSlowdown"); }
	public static void setHasStarTimerSlowdown () { own("StarTimerSlowdown"); }
	/// <summary>On once bought, until switched off in the shop.</summary>
	public static bool isStarTimerSlowdownActive () { return hasStarTimerSlowdown() && PlayerPrefs.GetInt("StarTimerSlowdownActive", 1) == 1; }
	public static void setIsStarTimerSlowdownActive (bool isActive) { setFlag("StarTimerSlowdownActive", isActive); }
	public static bool isTimeAttackModeUnlocked () { return flag("TimeAttackMode"); }
	public static void setTimeAttackModeUnlocked () { own("TimeAttackMode"); }
	public static bool areAllLocksInstantUnlocked () { return flag("AllLocksUnlocked"); }
	public static void setAreAllLocksInstantUnlocked () { own("AllLocksUnlocked"); }
	/// <summary>lockNum is 0-based.</summary>
	public static bool isLockInstantUnlocked (int lockNum) { return areAllLocksInstantUnlocked() || flag("LockUnlocked" + lockNum); }
	public static void setIsLockInstantUnlocked (int lockNum) { own("LockUnlocked" + lockNum); }
	/// <summary>packNum is 1-based; pack 1 holds locks 8 to 15.</summary>
	public static bool isLevelPackUnlocked (int packNum) { return flag("LevelPackUnlocked" + packNum); }
	public static void setLevelPackUnlocked (int packNum) { own("LevelPackUnlocked" + packNum); }

	// Progress
	public static int getNumOfStarsUnlockedInCog (int lockNum, int cogNum) { return PlayerPrefs.GetInt("Stars" + cog(lockNum, cogNum), 0); }
	/// <summary>Keeps the best result.</summary>
	public static void setNumOfStarsUnlockedInCog (int lockNum, int cogNum, int stars) {
		PlayerPrefs.SetInt("Stars" + cog(lockNum, cogNum), Math.Max(stars, getNumOfStarsUnlockedInCog(lockNum, cogNum)));
	}
	/// <summary>LevelInfoScript.cDefaultTimeAttackTime until a time attack run is finished.</summary>
	public static float getCogBestTime (int lockNum, int cogNum) { return PlayerPrefs.GetFloat("BestTime" + cog(lockNum, cogNum), LevelInfoScript.cDefaultTimeAttackTime); }
	/// <summary>Keeps the fastest time.</summary>
	public static void setCogBestTime (int lockNum, int cogNum, float time) {
		PlayerPrefs.SetFloat("BestTime" + cog(lockNum, cogNum), Math.Min(time, getCogBestTime(lockNum, cogNum)));
	}
	public static int getPlayerStarCountForLock (int lockNum) {
		int stars = 0;
		for (int i = 0; i < LockSelectCameraScript.cNumOfCogsPerLock[lockNum]; i++) {
			stars += getNumOfStarsUnlockedInCog(lockNum, i);
		}
		return stars;
	}
	/// <summary>A time trophy is a best time within the level's target time.</summary>
	public static int getPlayerTimeTrophyCountForLock (int lockNum) {
		int trophies = 0;
		for (int i = 0; i < LockSelectCameraScript.cNumOfCogsPerLock[lockNum]; i++) {
			if (getCogBestTime(lockNum, i) <= LevelInfoScript.levelInfo[lockNum, i, (int)LevelInfoScript.LevelInfoOrder.TimeTargetTime]) { trophies++; }
		}
		return trophies;
	}
	public static int getTotalStarsObtained () { return sumOverLocks(getPlayerStarCountForLock); }
	public static int getTotalTimeTrophiesObtained () { return sumOverLocks(getPlayerTimeTrophyCountForLock); }
	public static int getTotalAvailableStars () { return getTotalAvailableTimeTrophies() * CogInnerScript.cNumOfStars; }
	public static int getTotalAvailableTimeTrophies () { return sumOverLocks(i => LockSelectCameraScript.cNumOfCogsPerLock[i]); }
	/// <summary>Time attack opens for a whole layer (lock) once all its cogs have 3 stars.</summary>
	public static bool isTimeAttackEnabledForLevel (int lockNum, int cogNum) {
		return getPlayerStarCountForLock(lockNum) >= LockSelectCameraScript.cNumOfCogsPerLock[lockNum] * CogInnerScript.cNumOfStars;
	}

	// Unlocking
	/// <summary>
	/// Open when bought, or when the total stars reach the level's requirement (the free edition's
	/// locks 8 to 15 also need level pack 1).
	/// </summary>
	public static bool isCogUnlocked (int lockNum, int cogNum) {
		bool isAvailable = lockNum < 8 || PlatformCommunicator.getIsPremiumVersion() || isLevelPackUnlocked(lockNum / 8);
		return isLockInstantUnlocked(lockNum) || (isAvailable && getTotalStarsObtained() >= (int)LevelInfoScript.levelInfo[lockNum, cogNum, (int)LevelInfoScript.LevelInfoOrder.StarsRequiredToUnlock]);
	}
	/// <summary>A lock opens with its first cog.</summary>
	public static bool isLockUnlocked (int lockNum) { return isCogUnlocked(lockNum, 0); }
	public static bool isVaultUnlocked () {
		int starsRequired = PlatformCommunicator.getIsPremiumVersion() ? LevelInfoScript.safeStarsRequiredToUnlockPremium : LevelInfoScript.safeStarsRequiredToUnlockFreemium;
		return areAllLocksInstantUnlocked() || getTotalStarsObtained() >= starsRequired;
	}

	public static void saveAll () { PlayerPrefs.Save(); }

	/// <summary>
	/// Clears stars, best times, multiball and the shown-once flags; settings, purchases, the
	/// rating and level pack prompts and the session data stay. With resetPurchases everything
	/// but the first-run date and session count goes.
	/// </summary>
	public static void resetSavedUserData (bool resetPurchases) {
		if (resetPurchases) {
			string firstRun = getFirstRunDateTime();
			int sessions = getNumOfSessionsPlayed();
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetString("FirstRunDateTime", firstRun);
			PlayerPrefs.SetInt("NumOfSessionsPlayed", sessions);
		}
		for (int i = 0; i < LockSelectCameraScript.cNumOfCogsPerLock.Length; i++) {
			for (int j = 0; j < LockSelectCameraScript.cNumOfCogsPerLock[i]; j++) {
				PlayerPrefs.DeleteKey("Stars" + cog(i, j));
				PlayerPrefs.DeleteKey("BestTime" + cog(i, j));
			}
		}
		foreach (string key in new string[] { "Multiball", "ComicShown", "TutorialShown", "LockSelectIntroShown" }) {
			PlayerPrefs.DeleteKey(key);
		}
		PlayerPrefs.Save();
	}
}
