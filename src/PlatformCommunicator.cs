/*
 * Connects the Unity game to the Android platform layer: a Java helper class for analytics, popups
 * and rating prompts; OpenIAB for in-app purchases; Google Play Games or Amazon GameCircle for
 * achievements and leaderboards; and MoPub or RevMob for adverts. Awake must run first, because it
 * creates the Java class handle, chooses keys and IDs from the fixed store and premium flags, maps
 * every product SKU and starts billing. OnEnable then subscribes to the billing events and queries
 * the inventory after a delay. Purchase, restore and inventory results all pass through
 * handleIAPSuccess, which writes the unlocks through GameSaveManager. Nearly everything else is
 * static and reads the shared static fields that Awake fills in.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using GooglePlayGames;
using OnePF;

/// <summary>
/// Only Awake, OnEnable, OnDisable and OnDestroy, the billing event handlers and the IAP result
/// methods use the component instance; every other member is static and works on the static fields.
/// </summary>
public class PlatformCommunicator : MonoBehaviour {
	/// <summary>
	/// The name of the Java class whose static methods are called through ajc; every ajc.CallStatic
	/// method name in this file must exist on that class.
	/// </summary>
	const string androidClassPath = "org.calnelia.platformcommunicator.PlatformCommunicator";
	
	public enum AndroidAppStore {Google, Amazon, Samsung, TStore, Yandex};
	
	/// <summary>
	/// The only assignment to this private field is here, so the store is fixed at build time and
	/// decides every store branch below.
	/// </summary>
	private static AndroidAppStore activeAndroidStore = AndroidAppStore.Google;
	
	public static PlatformCommunicator instance = null;
	/// <summary>
	/// Makes sure the thank-you popup appears only once per purchase or restore flow when several
	/// SKUs are reported; PurchaseProduct and RestorePreviousPurchases set it back to false.
	/// </summary>
	private static bool hasShownThankYouMsg = false;
	private static RevMob revmob;
	/// <summary>
	/// Stays null until the first successful inventory query, so GetProductPrice returns an empty
	/// string until then.
	/// </summary>
	private static Inventory iapProductInventory;
	/// <summary>
	/// When true, IsIAPAvailable returns false, and every purchase, price and advert method returns
	/// early.
	/// </summary>
	private static bool isPremiumVersion = true;
	/// <summary>
	/// Created once in Awake and kept in a static field, so the static logging and popup methods
	/// throw if they are called before the first Awake.
	/// </summary>
	private static AndroidJavaClass ajc;
	
	/// <summary>
	/// Set only by the Authenticate callback, which can arrive after Awake returns; until then
	/// IsGameStatsLoggedIn reports false on the Google store.
	/// </summary>
	private static bool isAndroidGamesStatsSignedIn = false;
	/// <summary>
	/// Filled only on the Google store, keyed by achievement identifiers without the shared
	/// identifier prefix; AddAchievementStat looks up keys here.
	/// </summary>
	private static Dictionary<string, string> googlePlayGamesAchievementMapping = null;
	/// <summary>
	/// Same scheme for leaderboards; a category missing from this dictionary makes
	/// AddLeaderboardStat throw KeyNotFoundException.
	/// </summary>
	private static Dictionary<string, string> googlePlayGamesLeaderboardMapping = null;

	public static AndroidAppStore getActiveAndroidStore() {
		return activeAndroidStore;
	}
	
	public static bool getIsPremiumVersion() {
		return isPremiumVersion;
	}
	
	void Awake() {
		instance = this;	
		
		// The device counts as a tablet when width divided by height is at least 0.75. For
		// example, 768x1024 gives 0.75 (tablet) and 1080x1920 gives 0.5625 (phone). Any landscape
		// size gives more than 1, so it always counts as a tablet.
		bool isScreenTablet = (float)Screen.width / (float)Screen.height >= 0.75f;
			
		// The null check lets a second Awake, for example after a scene reload, reuse the existing
		// static handle.
		if (ajc == null) {
			ajc = new AndroidJavaClass(androidClassPath);
		}
			
		// Each of the five store values has a branch below, so apiKey is always replaced before it
		// is sent.
		string apiKey = String.Empty;
		
		if (activeAndroidStore == AndroidAppStore.Google) {
			apiKey = "YOUR_ANALYTICS_API_KEY_GOOGLE";	
		} else if (activeAndroidStore == AndroidAppStore.Amazon) {
			apiKey = "YOUR_ANALYTICS_API_KEY_AMAZON";	
		} else if (activeAndroidStore == AndroidAppStore.Samsung) {
			apiKey = "YOUR_ANALYTICS_API_KEY_SAMSUNG";	
		} else if (activeAndroidStore == AndroidAppStore.TStore) {
			apiKey = "YOUR_ANALYTICS_API_KEY_TSTORE";	
		}  else if (activeAndroidStore == AndroidAppStore.Yandex) {
			apiKey = "YOUR_ANALYTICS_API_KEY_YANDEX";	
		}
		
		// Analytics starts here, before LogSessionStart at the end of Awake sends the session data
		// through the same Java class.
		ajc.CallStatic("startAnalytics", new object[]{apiKey});
				
		if (activeAndroidStore == AndroidAppStore.Google) {
			if (!isPremiumVersion) {
				// The interstitial is requested only on the Google store and only in the
				// non-premium build; ShowInterstitialAdvert later shows whatever was loaded.
				string adUnitId = (isScreenTablet == true) ? "YOUR_MOPUB_TABLET_AD_UNIT_ID" : "YOUR_MOPUB_PHONE_AD_UNIT_ID";
				MoPubAndroid.reportApplicationOpen();
				MoPubAndroid.requestInterstitalAd(adUnitId);
			}			
			
			// Activate the Google Play Games platform for Social.ReportProgress and Social.ShowAchievementsUI
			GooglePlayGames.PlayGamesPlatform.Activate();
	      	// Authenticate and register a ProcessAuthentication callback
	      	// This call needs to be made before we can proceed to other calls in the Social API
	      	Social.localUser.Authenticate((bool success) => {
	        	// This runs asynchronously; AddLeaderboardStat, AddAchievementStat and the Show
	        	// methods check the stored result through IsGameStatsLoggedIn.
	        	isAndroidGamesStatsSignedIn = success;
	      	});
		
			// Map the Google Play Games achievement IDs
			googlePlayGamesAchievementMapping = new Dictionary<string, string>();
			// Each key is what AddAchievementStat gets after it removes the identifier prefix, and
			// each value is the Play Games ID passed to Social.ReportProgress.
			googlePlayGamesAchievementMapping["triplestar"] = "CgkIzOTmytgcEAIQAQ";
			googlePlayGamesAchievementMapping["timetrophy"] = "CgkIzOTmytgcEAIQAg";
			googlePlayGamesAchievementMapping["starmaster1"] = "CgkIzOTmytgcEAIQAw";
			googlePlayGamesAchievementMapping["starmaster2"] = "CgkIzOTmytgcEAIQBA";
			googlePlayGamesAchievementMapping["starmaster3"] = "CgkIzOTmytgcEAIQBQ";
			googlePlayGamesAchievementMapping["starmaster4"] = "CgkIzOTmytgcEAIQBg";
			googlePlayGamesAchievementMapping["starmaster5"] = "CgkIzOTmytgcEAIQBw";
			googlePlayGamesAchievementMapping["starmaster6"] = "CgkIzOTmytgcEAIQCA";
			googlePlayGamesAchievementMapping["starmaster7"] = "CgkIzOTmytgcEAIQCQ";
			googlePlayGamesAchievementMapping["starmaster8"] = "CgkIzOTmytgcEAIQCg";
			googlePlayGamesAchievementMapping["timechamp1"] = "CgkIzOTmytgcEAIQCw";
			googlePlayGamesAchievementMapping["timechamp2"] = "CgkIzOTmytgcEAIQDA";
			googlePlayGamesAchievementMapping["timechamp3"] = "CgkIzOTmytgcEAIQDQ";
			googlePlayGamesAchievementMapping["timechamp4"] = "CgkIzOTmytgcEAIQDg";
			googlePlayGamesAchievementMapping["timechamp5"] = "CgkIzOTmytgcEAIQDw";
			googlePlayGamesAchievementMapping["timechamp6"] = "CgkIzOTmytgcEAIQEA";
			googlePlayGamesAchievementMapping["timechamp7"] = "CgkIzOTmytgcEAIQEQ";
			googlePlayGamesAchievementMapping["timechamp8"] = "CgkIzOTmytgcEAIQEg";
			googlePlayGamesAchievementMapping["safecracker"] = "CgkIzOTmytgcEAIQEw";
			googlePlayGamesAchievementMapping["completionist"] = "CgkIzOTmytgcEAIQFA";
			googlePlayGamesAchievementMapping["starmaster9"] = "CgkIzOTmytgcEAIQFQ";
			googlePlayGamesAchievementMapping["starmaster10"] = "CgkIzOTmytgcEAIQFg";
			googlePlayGamesAchievementMapping["starmaster11"] = "CgkIzOTmytgcEAIQFw";
			googlePlayGamesAchievementMapping["starmaster12"] = "CgkIzOTmytgcEAIQGA";
			googlePlayGamesAchievementMapping["starmaster13"] = "CgkIzOTmytgcEAIQGQ";
			googlePlayGamesAchievementMapping["starmaster14"] = "CgkIzOTmytgcEAIQGg";
			googlePlayGamesAchievementMapping["starmaster15"] = "CgkIzOTmytgcEAIQGw";
			googlePlayGamesAchievementMapping["starmaster16"] = "CgkIzOTmytgcEAIQHA";
			googlePlayGamesAchievementMapping["timechamp9"] = "CgkIzOTmytgcEAIQHQ";
			googlePlayGamesAchievementMapping["timechamp10"] = "CgkIzOTmytgcEAIQHg";
			googlePlayGamesAchievementMapping["timechamp11"] = "CgkIzOTmytgcEAIQHw";
			googlePlayGamesAchievementMapping["timechamp12"] = "CgkIzOTmytgcEAIQIA";
			googlePlayGamesAchievementMapping["timechamp13"] = "CgkIzOTmytgcEAIQIQ";
			googlePlayGamesAchievementMapping["timechamp14"] = "CgkIzOTmytgcEAIQIg";
			googlePlayGamesAchievementMapping["timechamp15"] = "CgkIzOTmytgcEAIQIw";
			googlePlayGamesAchievementMapping["timechamp16"] = "CgkIzOTmytgcEAIQJA";						
			
			// Map the Google Play Games leaderboard IDs
			googlePlayGamesLeaderboardMapping = new Dictionary<string, string>();
			// Looked up by AddLeaderboardStat the same way: a category with the prefix followed by
			// "besttime2_3" resolves through the key "besttime2_3".
			googlePlayGamesLeaderboardMapping["totalstarsearned"] = "CgkIzOTmytgcEAIQJQ";
			googlePlayGamesLeaderboardMapping["totaltargettimesbeaten"] = "CgkIzOTmytgcEAIQJg";
			googlePlayGamesLeaderboardMapping["besttime1_1"] = "CgkIzOTmytgcEAIQJw";
			googlePlayGamesLeaderboardMapping["besttime1_2"] = "CgkIzOTmytgcEAIQKA";
			googlePlayGamesLeaderboardMapping["besttime1_3"] = "CgkIzOTmytgcEAIQKQ";
			googlePlayGamesLeaderboardMapping["besttime1_4"] = "CgkIzOTmytgcEAIQKg";
			googlePlayGamesLeaderboardMapping["besttime1_5"] = "CgkIzOTmytgcEAIQKw";
			googlePlayGamesLeaderboardMapping["besttime1_6"] = "CgkIzOTmytgcEAIQLA";
			googlePlayGamesLeaderboardMapping["besttime1_7"] = "CgkIzOTmytgcEAIQLQ";
			googlePlayGamesLeaderboardMapping["besttime1_8"] = "CgkIzOTmytgcEAIQLg";
			googlePlayGamesLeaderboardMapping["besttime2_1"] = "CgkIzOTmytgcEAIQMA";
			googlePlayGamesLeaderboardMapping["besttime2_2"] = "CgkIzOTmytgcEAIQLw";
			googlePlayGamesLeaderboardMapping["besttime2_3"] = "CgkIzOTmytgcEAIQMQ";
			googlePlayGamesLeaderboardMapping["besttime2_4"] = "CgkIzOTmytgcEAIQMg";
			googlePlayGamesLeaderboardMapping["besttime2_5"] = "CgkIzOTmytgcEAIQMw";
			googlePlayGamesLeaderboardMapping["besttime2_6"] = "CgkIzOTmytgcEAIQNA";
			googlePlayGamesLeaderboardMapping["besttime2_7"] = "CgkIzOTmytgcEAIQNQ";
			googlePlayGamesLeaderboardMapping["besttime2_8"] = "CgkIzOTmytgcEAIQNg";
			googlePlayGamesLeaderboardMapping["besttime3_1"] = "CgkIzOTmytgcEAIQNw";
			googlePlayGamesLeaderboardMapping["besttime3_2"] = "CgkIzOTmytgcEAIQOA";
			googlePlayGamesLeaderboardMapping["besttime3_3"] = "CgkIzOTmytgcEAIQOQ";
			googlePlayGamesLeaderboardMapping["besttime3_4"] = "CgkIzOTmytgcEAIQOg";
			googlePlayGamesLeaderboardMapping["besttime3_5"] = "CgkIzOTmytgcEAIQOw";
			googlePlayGamesLeaderboardMapping["besttime3_6"] = "CgkIzOTmytgcEAIQPA";
			googlePlayGamesLeaderboardMapping["besttime3_7"] = "CgkIzOTmytgcEAIQPQ";
			googlePlayGamesLeaderboardMapping["besttime3_8"] = "CgkIzOTmytgcEAIQPg";
			googlePlayGamesLeaderboardMapping["besttime4_1"] = "CgkIzOTmytgcEAIQPw";
			googlePlayGamesLeaderboardMapping["besttime4_2"] = "CgkIzOTmytgcEAIQQA";
			googlePlayGamesLeaderboardMapping["besttime4_3"] = "CgkIzOTmytgcEAIQQQ";
			googlePlayGamesLeaderboardMapping["besttime4_4"] = "CgkIzOTmytgcEAIQQg";
			googlePlayGamesLeaderboardMapping["besttime4_5"] = "CgkIzOTmytgcEAIQQw";
			googlePlayGamesLeaderboardMapping["besttime4_6"] = "CgkIzOTmytgcEAIQRA";
			googlePlayGamesLeaderboardMapping["besttime4_7"] = "CgkIzOTmytgcEAIQRQ";
			googlePlayGamesLeaderboardMapping["besttime4_8"] = "CgkIzOTmytgcEAIQRg";
			googlePlayGamesLeaderboardMapping["besttime5_1"] = "CgkIzOTmytgcEAIQRw";
			googlePlayGamesLeaderboardMapping["besttime5_2"] = "CgkIzOTmytgcEAIQSA";
			googlePlayGamesLeaderboardMapping["besttime5_3"] = "CgkIzOTmytgcEAIQSQ";
			googlePlayGamesLeaderboardMapping["besttime5_4"] = "CgkIzOTmytgcEAIQSg";
			googlePlayGamesLeaderboardMapping["besttime5_5"] = "CgkIzOTmytgcEAIQSw";
			googlePlayGamesLeaderboardMapping["besttime5_6"] = "CgkIzOTmytgcEAIQTA";
			googlePlayGamesLeaderboardMapping["besttime5_7"] = "CgkIzOTmytgcEAIQTQ";
			googlePlayGamesLeaderboardMapping["besttime5_8"] = "CgkIzOTmytgcEAIQTg";
			googlePlayGamesLeaderboardMapping["besttime6_1"] = "CgkIzOTmytgcEAIQTw";
			googlePlayGamesLeaderboardMapping["besttime6_2"] = "CgkIzOTmytgcEAIQUA";
			googlePlayGamesLeaderboardMapping["besttime6_3"] = "CgkIzOTmytgcEAIQUQ";
			googlePlayGamesLeaderboardMapping["besttime6_4"] = "CgkIzOTmytgcEAIQUg";
			googlePlayGamesLeaderboardMapping["besttime6_5"] = "CgkIzOTmytgcEAIQUw";
			googlePlayGamesLeaderboardMapping["besttime6_6"] = "CgkIzOTmytgcEAIQVA";
			googlePlayGamesLeaderboardMapping["besttime6_7"] = "CgkIzOTmytgcEAIQVQ";
			googlePlayGamesLeaderboardMapping["besttime6_8"] = "CgkIzOTmytgcEAIQVg";
			googlePlayGamesLeaderboardMapping["besttime7_1"] = "CgkIzOTmytgcEAIQVw";
			googlePlayGamesLeaderboardMapping["besttime7_2"] = "CgkIzOTmytgcEAIQWA";
			googlePlayGamesLeaderboardMapping["besttime7_3"] = "CgkIzOTmytgcEAIQWQ";
			googlePlayGamesLeaderboardMapping["besttime7_4"] = "CgkIzOTmytgcEAIQWg";
			googlePlayGamesLeaderboardMapping["besttime7_5"] = "CgkIzOTmytgcEAIQWw";
			googlePlayGamesLeaderboardMapping["besttime7_6"] = "CgkIzOTmytgcEAIQXA";
			googlePlayGamesLeaderboardMapping["besttime7_7"] = "CgkIzOTmytgcEAIQXQ";
			googlePlayGamesLeaderboardMapping["besttime7_8"] = "CgkIzOTmytgcEAIQXg";
			googlePlayGamesLeaderboardMapping["besttime8_1"] = "CgkIzOTmytgcEAIQXw";
			googlePlayGamesLeaderboardMapping["besttime8_2"] = "CgkIzOTmytgcEAIQYA";
			googlePlayGamesLeaderboardMapping["besttime8_3"] = "CgkIzOTmytgcEAIQYQ";
			googlePlayGamesLeaderboardMapping["besttime8_4"] = "CgkIzOTmytgcEAIQYg";
			googlePlayGamesLeaderboardMapping["besttime8_5"] = "CgkIzOTmytgcEAIQYw";
			googlePlayGamesLeaderboardMapping["besttime8_6"] = "CgkIzOTmytgcEAIQZA";
			googlePlayGamesLeaderboardMapping["besttime8_7"] = "CgkIzOTmytgcEAIQZQ";
			googlePlayGamesLeaderboardMapping["besttime8_8"] = "CgkIzOTmytgcEAIQZg";
		} else if (activeAndroidStore == AndroidAppStore.Amazon) {
			// Amazon starts GameCircle here instead; IsGameStatsLoggedIn asks
			// AGSClient.IsServiceReady on that store.
			AGSClient.Init(true, true, false);
		}
		
		// Activate or deactivate the Amazon Game Circle gameobject accordingly
		GameObject.Find("AmazonGameCircleManager").SetActive(activeAndroidStore == AndroidAppStore.Amazon);

		if (!isPremiumVersion) {
			// RevMob gets the Amazon app ID on the Amazon store and the Google app ID on every
			// other store; the popup and fullscreen adverts use the revmob instance.
			Dictionary<string, string> revMobApiKeys = new Dictionary<string, string> { {"Android", activeAndroidStore == AndroidAppStore.Amazon ? "YOUR_REVMOB_AMAZON_APP_ID" : "YOUR_REVMOB_GOOGLE_APP_ID"}};
			// Stays null in the premium build, which is why both advert methods return on
			// isPremiumVersion before they touch revmob.
			revmob = RevMob.Start(revMobApiKeys, gameObject.name);
		}
				
		// Maps SKUs and starts billing only in the non-premium build; OnEnable, OnDisable and
		// OnDestroy check the same condition, so they subscribe, unsubscribe and unbind only when
		// billing was set up.
		if (IsIAPAvailable()) {
			// Setup keys for the different IAPs on the different app stores
			OpenIAB.mapSku("org.calnelia.safecracker.unlockall", OpenIAB_iOS.STORE, "org.calnelia.safecracker.unlockall");
			OpenIAB.mapSku("org.calnelia.safecracker.unlockall", OpenIAB_Android.STORE_GOOGLE, "org.calnelia.safecracker.unlockall");		
			OpenIAB.mapSku("org.calnelia.safecracker.unlockall", OpenIAB_Android.STORE_AMAZON, "org.calnelia.safecracker.unlockall");
			OpenIAB.mapSku("org.calnelia.safecracker.unlockall", OpenIAB_Android.STORE_TSTORE, "0910010371");
			OpenIAB.mapSku("org.calnelia.safecracker.unlockall", OpenIAB_Android.STORE_SAMSUNG, "100000102850/000001014118");			
			// Maps lock products 1 to 16 for every store. The TStore ID is 910010371 plus i
			// written as a plain number, so i = 3 gives "910010374".
			for (int i = 1; i <= 16; i++) {
				OpenIAB.mapSku("org.calnelia.safecracker.unlocklock" + i, OpenIAB_iOS.STORE, "org.calnelia.safecracker.unlocklock" + i);
				OpenIAB.mapSku("org.calnelia.safecracker.unlocklock" + i, OpenIAB_Android.STORE_GOOGLE, "org.calnelia.safecracker.unlocklock" + i);			
				OpenIAB.mapSku("org.calnelia.safecracker.unlocklock" + i, OpenIAB_Android.STORE_AMAZON, "org.calnelia.safecracker.unlocklock" + i);
				OpenIAB.mapSku("org.calnelia.safecracker.unlocklock" + i, OpenIAB_Android.STORE_TSTORE, "" + (910010371 + i));
				// Samsung IDs for locks 2 to 16 are computed: i = 2 gives "100000102850/" followed
				// by 1014143. Lock 1 does not follow that formula and is mapped after the loop.
				if (i > 1) OpenIAB.mapSku("org.calnelia.safecracker.unlocklock" + i, OpenIAB_Android.STORE_SAMSUNG, "100000102850/" + (1014141 + i));
			}
			OpenIAB.mapSku("org.calnelia.safecracker.unlocklock1", OpenIAB_Android.STORE_SAMSUNG, "100000102850/000001014119");
			OpenIAB.mapSku("org.calnelia.safecracker.levelpack1", OpenIAB_iOS.STORE, "org.calnelia.safecracker.levelpack1");
			OpenIAB.mapSku("org.calnelia.safecracker.levelpack1", OpenIAB_Android.STORE_GOOGLE, "org.calnelia.safecracker.levelpack1");		
			OpenIAB.mapSku("org.calnelia.safecracker.levelpack1", OpenIAB_Android.STORE_AMAZON, "org.calnelia.safecracker.levelpack1");
			OpenIAB.mapSku("org.calnelia.safecracker.levelpack1", OpenIAB_Android.STORE_TSTORE, "0910010388");
			OpenIAB.mapSku("org.calnelia.safecracker.levelpack1", OpenIAB_Android.STORE_SAMSUNG, "100000102850/000001014158");
			OpenIAB.mapSku("org.calnelia.safecracker.removeads", OpenIAB_iOS.STORE, "org.calnelia.safecracker.removeads");
			OpenIAB.mapSku("org.calnelia.safecracker.removeads", OpenIAB_Android.STORE_GOOGLE, "org.calnelia.safecracker.removeads");		
			OpenIAB.mapSku("org.calnelia.safecracker.removeads", OpenIAB_Android.STORE_AMAZON, "org.calnelia.safecracker.removeads");
			OpenIAB.mapSku("org.calnelia.safecracker.removeads", OpenIAB_Android.STORE_TSTORE, "0910010389");
			OpenIAB.mapSku("org.calnelia.safecracker.removeads", OpenIAB_Android.STORE_SAMSUNG, "100000102850/000001014159");
			OpenIAB.mapSku("org.calnelia.safecracker.startimerslowdown", OpenIAB_iOS.STORE, "org.calnelia.safecracker.startimerslowdown");
			OpenIAB.mapSku("org.calnelia.safecracker.startimerslowdown", OpenIAB_Android.STORE_GOOGLE, "org.calnelia.safecracker.startimerslowdown");		
			OpenIAB.mapSku("org.calnelia.safecracker.startimerslowdown", OpenIAB_Android.STORE_AMAZON, "org.calnelia.safecracker.startimerslowdown");
			OpenIAB.mapSku("org.calnelia.safecracker.startimerslowdown", OpenIAB_Android.STORE_TSTORE, "0910010390");
			OpenIAB.mapSku("org.calnelia.safecracker.startimerslowdown", OpenIAB_Android.STORE_SAMSUNG, "100000102850/000001014160");
			OpenIAB.mapSku("org.calnelia.safecracker.timeattackmode", OpenIAB_iOS.STORE, "org.calnelia.safecracker.timeattackmode");
			OpenIAB.mapSku("org.calnelia.safecracker.timeattackmode", OpenIAB_Android.STORE_GOOGLE, "org.calnelia.safecracker.timeattackmode");		
			OpenIAB.mapSku("org.calnelia.safecracker.timeattackmode", OpenIAB_Android.STORE_AMAZON, "org.calnelia.safecracker.timeattackmode");
			OpenIAB.mapSku("org.calnelia.safecracker.timeattackmode", OpenIAB_Android.STORE_TSTORE, "0910010391");
			OpenIAB.mapSku("org.calnelia.safecracker.timeattackmode", OpenIAB_Android.STORE_SAMSUNG, "100000102850/000001014161");
			
			// Initialise billing with the Google Play Store public key, assembled from its parts
			string s0 = "GOOGLE_PLAY_PUBLIC_KEY_PART_3";
            string s1 = "GOOGLE_PLAY_PUBLIC_KEY_PART_1";
            string s2 = "GOOGLE_PLAY_PUBLIC_KEY_PART_6";
			string s3 = "GOOGLE_PLAY_PUBLIC_KEY_PART_5";
            string s4 = "GOOGLE_PLAY_PUBLIC_KEY_PART_4";
            string s5 = "GOOGLE_PLAY_PUBLIC_KEY_PART_2";
            // VERIFY_EVERYTHING is set with a key given only for the Google store.
            var options = new Options { verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING, storeKeys = new Dictionary<string, string> { { OpenIAB_Android.STORE_GOOGLE, s1 + s5 + s0 + s4 + s3 + s2 } } };
			OpenIAB.init(options);
		}
		
		// Logs the start of the session on the native side
		LogSessionStart(GameSaveManager.getFirstRunDateTime(), GameSaveManager.getNumOfSessionsPlayed());
	}
	
	/// <summary>
	/// Unity calls OnEnable after Awake on the same object, so the SKU mappings and OpenIAB.init
	/// are in place before the handlers are added and the inventory query is scheduled.
	/// </summary>
	void OnEnable() {
		// Listens to all the PurchaseSucceeded,PurchaseFailed and RestoreSucceded events. 
		if (IsIAPAvailable()) {
			OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
			OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
			OpenIABEventManager.transactionRestoredEvent += transactionRestoredEvent;
			OpenIABEventManager.restoreFailedEvent += restoreFailedEvent;
			OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
			// Each time the object is enabled, another query is scheduled, and every result
			// replays the owned SKUs.
			StartCoroutine(startQueryInventory());
		}
	}
	
	private IEnumerator startQueryInventory() {
		// The inventory query starts two seconds after the coroutine begins.
		yield return new WaitForSeconds(2f);
		OpenIAB.queryInventory();
	}
	
	/// <summary>
	/// Removes exactly the handlers OnEnable added, so disabling and enabling the object again does
	/// not leave duplicate subscriptions.
	/// </summary>
	void OnDisable() {
		// Remove all event handlers
		if (IsIAPAvailable()) {
			OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
			OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
			OpenIABEventManager.transactionRestoredEvent -= transactionRestoredEvent;
			OpenIABEventManager.restoreFailedEvent -= restoreFailedEvent;
			OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		}
	}
	
	/// <summary>
	/// Ends analytics on every destroy. Unbinding the billing service happens only in the
	/// non-premium build, the only build where Awake initialised it.
	/// </summary>
	void OnDestroy() {		
		ajc.CallStatic("endAnalytics");
		if (IsIAPAvailable()) {
			OpenIAB.unbindService();
		}
	}
	
	public static void ShowOkPopup(string title, string message, string okButtonLabel) {
		ajc.CallStatic("showOkPopup", new object[]{title, message, okButtonLabel});
	}
	
	public static void OpenURLInBrowser(string url) {
		ajc.CallStatic("openURLInBrowser", new object[]{url});	
	}
	
	/// <summary>
	/// Builds the store page URL for the current store and build type. TStore and Yandex have no
	/// branch and leave it null, so no prompt is shown there.
	/// </summary>
	public static void AskUserForRating() {
		string appStoreUrl = null;
		
		if (activeAndroidStore == AndroidAppStore.Google) {
			if (isPremiumVersion) {
				appStoreUrl = "market://details?id=org.calnelia.safecrackerpremium";
			} else {
				appStoreUrl = "market://details?id=org.calnelia.safecracker";
			}			
		} else if (activeAndroidStore == AndroidAppStore.Amazon) {
			if (isPremiumVersion) {
				appStoreUrl = "amzn://apps/android?p=org.calnelia.safecrackerpremium";
			} else {
				appStoreUrl = "amzn://apps/android?p=org.calnelia.safecracker";
			}
		} else if (activeAndroidStore == AndroidAppStore.Samsung) {
			if (isPremiumVersion) {
				appStoreUrl = "http://www.samsungapps.com/venus/topApps/topAppsDetail.as?productId=";
			} else {
				appStoreUrl = "http://www.samsungapps.com/venus/topApps/topAppsDetail.as?productId=";
			}	
		}
		
		if (appStoreUrl == null) return;
		// Passes title, message, positive label, negative label and URL in that order; they are
		// matched by position with the Java method's parameters.
		ajc.CallStatic("askUserForRating", new object[]{LocalisedString.loc("Thanks for playing!"), LocalisedString.loc("If you like this game, please rate it with 5 stars!"), LocalisedString.loc("Ok"), LocalisedString.loc("No"), appStoreUrl});
	}
	
	/// <summary>
	/// The arguments are boxed into an object array in order, so reordering them here changes what
	/// the Java side gets.
	/// </summary>
	public static void LogEndOfLevel(int lockNum, int cogNum, int starsAchieved, bool isTimeAttackUnlocked, float completionTime, bool didBeatTargetTime) {
		ajc.CallStatic("logEndOfLevel", new object[]{lockNum, cogNum, starsAchieved, isTimeAttackUnlocked, completionTime, didBeatTargetTime});
	}
	
	public static void LogSessionStart(string firstRunDateTime, int numOfSessionsPlayed) {
		ajc.CallStatic("logSessionStart", new object[]{firstRunDateTime, numOfSessionsPlayed});
	}
	
	public static void LogIAPPurchase(string productId) {
		ajc.CallStatic("logIAPPurchase", new object[]{productId});
	}
	
	public static void LogAchievementUnlock(string achievementId) {
		ajc.CallStatic("logAchievementUnlock", new object[]{achievementId});
	}
	
	public static void LogLeaderboardScore(string leaderboardId, int score) {
		ajc.CallStatic("logLeaderboardScore", new object[]{leaderboardId, score});
	}
	
	/// <summary>
	/// The billing event handlers only forward to the public IAP result methods; the error strings
	/// from failures are not used.
	/// </summary>
	void purchaseSucceededEvent(Purchase purchase) {
        IAPPurchaseSuccessful(purchase.Sku);
    }

	void purchaseFailedEvent(string error) {
        IAPPurchaseFailed();
    }

    void transactionRestoredEvent(string sku) {
        IAPPurchaseRestored(sku);
    }

    void restoreFailedEvent(string error) {
        IAPRestoreFailed();
    }
	
	/// <summary>
	/// Keeps the inventory for price lookups and sends every owned SKU through handleIAPSuccess, so
	/// unlocks return on each start. This path shows no thank-you popup, because it skips
	/// IAPPurchaseSuccessful.
	/// </summary>
	void queryInventorySucceededEvent(Inventory inventory) {
		iapProductInventory = inventory;
		foreach (string sku in iapProductInventory.GetAllOwnedSkus()) {
			handleIAPSuccess(sku);
		}
	}
	
	public static bool IsIAPAvailable() {			
		if (isPremiumVersion) return false;
		return true;
	}
	
	public static bool IsRestoreIAPAvailable() {
		return false;
	}
		
	public static void RestorePreviousPurchases() {
		if (isPremiumVersion) return;
		hasShownThankYouMsg = false;
	}
	
	/// <summary>
	/// Clears the flag so that a success from this purchase shows the popup;
	/// OpenIAB.purchaseProduct gets an empty string as its second argument.
	/// </summary>
	public static void PurchaseProduct(string productId) {
		if (isPremiumVersion) return;
		hasShownThankYouMsg = false;
		OpenIAB.purchaseProduct(productId, String.Empty);
	}
	
	/// <summary>
	/// Returns an empty string in the premium build, before any inventory has arrived, or for an
	/// unknown product; otherwise it returns the price text from the store's SKU details.
	/// </summary>
	public static string GetProductPrice(string productId) {
		if (isPremiumVersion) return String.Empty;
		if (iapProductInventory == null) return String.Empty;
		SkuDetails productDetails = iapProductInventory.GetSkuDetails(productId);
		if(productDetails == null) return String.Empty;
		return productDetails.Price;
	}
	
	/// <summary>
	/// Applies the unlock, shows the popup at most once until the flag is cleared again, and logs
	/// each successful purchase to analytics.
	/// </summary>
	public void IAPPurchaseSuccessful(string productId) {
		handleIAPSuccess(productId);
		if (!hasShownThankYouMsg) {
			hasShownThankYouMsg = true;
			PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Purchase successful"), LocalisedString.loc("Thank you for your support!"), LocalisedString.loc("Ok"));	
		}
		
		PlatformCommunicator.LogIAPPurchase(productId);
	}
	
	/// <summary>
	/// Works like a purchase success but with restore wording, and it does not call LogIAPPurchase.
	/// </summary>
	public void IAPPurchaseRestored(string productId) {
		handleIAPSuccess(productId);		
		if (!hasShownThankYouMsg) {
			hasShownThankYouMsg = true;
			PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Restore successful"), LocalisedString.loc("All of your previously purchased products have now been restored.") + " " + LocalisedString.loc("Thank you for your support!"), LocalisedString.loc("Ok"));	
		}
	}
	
	/// <summary>
	/// The error popup appears only while the loading screen component is enabled; the loading
	/// screen is finished either way.
	/// </summary>
	public void IAPRestoreFailed() {
		if (SceneLoader.scriptContainer.GetComponent<LoadingScreenCameraScript>().enabled) {
			PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Error"), LocalisedString.loc("Upgrade error. Please try again."), LocalisedString.loc("Ok"));	
		}
		LoadingScreenCameraScript.doFinishedLoading();
	}
	
	/// <summary>
	/// Handles failures the same way as a failed restore, and finishes the loading screen every
	/// time.
	/// </summary>
	public void IAPPurchaseFailed() {
		if (SceneLoader.scriptContainer.GetComponent<LoadingScreenCameraScript>().enabled) {
			PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Error"), LocalisedString.loc("Upgrade error. Please try again."), LocalisedString.loc("Ok"));	
		}
		LoadingScreenCameraScript.doFinishedLoading();
	}
	
	public void IAPPurchaseCancelled(string productId) {		
		LoadingScreenCameraScript.doFinishedLoading();
	}
	
	/// <summary>
	/// Exact matches are checked before the Contains prefix checks. "unlockall" does not contain
	/// the "unlocklock" prefix, so it reaches its own Equals branch.
	/// </summary>
	private void handleIAPSuccess(string productId) {
		if (isPremiumVersion) return;
		if(productId.Equals("org.calnelia.safecracker.removeads")) {
			GameSaveManager.setHaveAdvertsBeenDisabled();
		} else if (productId.Equals("org.calnelia.safecracker.startimerslowdown")) {
			GameSaveManager.setHasStarTimerSlowdown();
		} else if (productId.Equals("org.calnelia.safecracker.timeattackmode")) {
			GameSaveManager.setTimeAttackModeUnlocked();
		} else if (productId.Contains("org.calnelia.safecracker.unlocklock")) {
			// The text after the prefix must parse as an integer, so
			// "org.calnelia.safecracker.unlocklock5" gives lockNum 5. The save index is
			// zero-based, so lock 5 is stored at index 4.
			int lockNum = int.Parse(productId.Replace("org.calnelia.safecracker.unlocklock", String.Empty));
			GameSaveManager.setIsLockInstantUnlocked(lockNum-1);
		} else if (productId.Contains("org.calnelia.safecracker.levelpack")) {
			// The pack number is passed on unchanged, so "levelpack1" gives 1, unlike lock
			// numbers, which are reduced by one.
			int packNum = int.Parse(productId.Replace("org.calnelia.safecracker.levelpack", String.Empty));
			GameSaveManager.setLevelPackUnlocked(packNum);
		} else if(productId.Equals("org.calnelia.safecracker.unlockall")) {
      		GameSaveManager.setAreAllLocksInstantUnlocked();
      		if (!IsAchievementUnlocked("grp.org.calnelia.safecracker.safecracker")) {
				// Reports the achievement at 100 percent. On Google this gets through only while
				// signed in; on Amazon it is always sent.
				AddAchievementStat("grp.org.calnelia.safecracker.safecracker", 100.0f);
			}
		}
		// Runs for every product, including SKUs that match no branch, so each success or replayed
		// inventory SKU ends the loading screen.
		LoadingScreenCameraScript.doFinishedLoading();
	}
	
	public static bool AreAchievementsAvailable() {
		return activeAndroidStore == AndroidAppStore.Google || activeAndroidStore == AndroidAppStore.Amazon;
	}
	
	public static bool AreLeaderboardsAvailable() {
		return activeAndroidStore == AndroidAppStore.Google || activeAndroidStore == AndroidAppStore.Amazon;
	}
	
	/// <summary>
	/// Google uses the flag cached from the Authenticate callback, Amazon asks the service
	/// directly, and every other store reports false.
	/// </summary>
	public static bool IsGameStatsLoggedIn() {
		if (activeAndroidStore == AndroidAppStore.Google) {
			return isAndroidGamesStatsSignedIn;
		} else if (activeAndroidStore == AndroidAppStore.Amazon) {
			return AGSClient.IsServiceReady();
		} else {
			return false;	
		}
	}
	
	/// <summary>
	/// Google scores are sent only while signed in, through the mapping dictionary. Amazon gets the
	/// category without its prefix as the leaderboard ID, with no sign-in check.
	/// </summary>
	public static void AddLeaderboardStat(string category, int value) {
		if (activeAndroidStore == AndroidAppStore.Google && IsGameStatsLoggedIn()) {
			string googlePlayGamesLeaderboardId = googlePlayGamesLeaderboardMapping[category.Replace("grp.org.calnelia.safecracker.", String.Empty)];
			Social.ReportScore(value, googlePlayGamesLeaderboardId, null);
		} else if (activeAndroidStore == AndroidAppStore.Amazon) {
			string amazonGamesCircleLeaderboardId = category.Replace("grp.org.calnelia.safecracker.", String.Empty);
			AGSLeaderboardsClient.SubmitScore(amazonGamesCircleLeaderboardId, value);
		}
	}
	
	public static void AddAchievementStat(string identifier, float percentComplete) {
		// For Google, only a full 100 percent is reported; lower values match neither branch and
		// are dropped. Amazon receives every progress value.
		if (activeAndroidStore == AndroidAppStore.Google && IsGameStatsLoggedIn() && percentComplete >= 100.0f) {
			string googlePlayGamesAchievementId = googlePlayGamesAchievementMapping[identifier.Replace("grp.org.calnelia.safecracker.", String.Empty)];
			Social.ReportProgress(googlePlayGamesAchievementId, percentComplete, null);
		} else if (activeAndroidStore == AndroidAppStore.Amazon) {
			string amazonGamesCircleAchievementId = identifier.Replace("grp.org.calnelia.safecracker.", String.Empty);
			AGSAchievementsClient.UpdateAchievementProgress(amazonGamesCircleAchievementId, percentComplete);
		}
	}
	
	/// <summary>
	/// Shows a localised error popup instead of the UI when the player is not signed in; other
	/// stores do nothing.
	/// </summary>
	public static void ShowLeaderboard(string category = null) {
		if (activeAndroidStore == AndroidAppStore.Google) {
			if (IsGameStatsLoggedIn()) {
				Social.ShowLeaderboardUI();
			} else {
				PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Error"), LocalisedString.loc("Play Games is not available, or you are not logged in."), LocalisedString.loc("Ok"));
			}
		} else if (activeAndroidStore == AndroidAppStore.Amazon) {
			if (IsGameStatsLoggedIn()) {
				AGSLeaderboardsClient.ShowLeaderboardsOverlay();
			} else {
				PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Error"), LocalisedString.loc("Game Circle is not available, or you are not logged in."), LocalisedString.loc("Ok"));
			}
		}
	}
	
	/// <summary>
	/// Same pattern as ShowLeaderboard, but for the achievements UI or overlay.
	/// </summary>
	public static void ShowAchievements() {
		if (activeAndroidStore == AndroidAppStore.Google) {
			if (IsGameStatsLoggedIn()) {
				Social.ShowAchievementsUI();
			} else {
				PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Error"), LocalisedString.loc("Play Games is not available, or you are not logged in."), LocalisedString.loc("Ok"));
			}
		} else if (activeAndroidStore == AndroidAppStore.Amazon) {
			if (IsGameStatsLoggedIn()) {
				AGSAchievementsClient.ShowAchievementsOverlay();
			} else {
				PlatformCommunicator.ShowOkPopup(LocalisedString.loc("Error"), LocalisedString.loc("Game Circle is not available, or you are not logged in."), LocalisedString.loc("Ok"));
			}
		}
	}

	public static void ResetAchievements() {
		
	}
	
	public static bool IsAchievementUnlocked(string identifier) {
		return false;
	}

	/// <summary>
	/// Skipped in the premium build and after ads have been bought off. Amazon shows a RevMob
	/// fullscreen ad; every other store uses the MoPub interstitial that Awake requested.
	/// </summary>
	public static void ShowInterstitialAdvert() {
		if (isPremiumVersion || GameSaveManager.haveAdvertsBeenDisabled()) return;
		if (activeAndroidStore == AndroidAppStore.Amazon) {
			revmob.ShowFullscreen();
		} else {
			MoPubAndroid.showInterstitalAd();
		}
	}
	
	public static void ShowPopupAdvert() {
		// Also skipped when the current localisation language is "Chinese"; otherwise a RevMob
		// popup is shown on every store.
		if (isPremiumVersion || GameSaveManager.haveAdvertsBeenDisabled() || Localization.instance.currentLanguage.Equals("Chinese")) return;
		revmob.ShowPopup();
	}
}
