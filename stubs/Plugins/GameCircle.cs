// Stand-in for Amazon's GameCircle plug-in (AGS*): the service never becomes ready (not signed in); calls are printed.
using System;
using System.Globalization;

public class AGSClient {
	public static void Init (bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync) {
		Console.WriteLine("[social] AGSClient.Init(" + supportsLeaderboards + ", " + supportsAchievements + ", " + supportsWhispersync + ")");
	}

	/// <summary>
	/// Always false in this stub; GameCircle reports true once the service has initialised and
	/// signed in.
	/// </summary>
	public static bool IsServiceReady () { return false; }
}

public class AGSLeaderboardsClient {
	public static void SubmitScore (string leaderboardId, long score) {
		Console.WriteLine("[social] AGSLeaderboardsClient.SubmitScore(" + leaderboardId + ", " + score + ")");
	}

	public static void ShowLeaderboardsOverlay () { Console.WriteLine("[social] AGSLeaderboardsClient.ShowLeaderboardsOverlay()"); }
}

public class AGSAchievementsClient {
	public static void UpdateAchievementProgress (string achievementId, float progress) {
		Console.WriteLine("[social] AGSAchievementsClient.UpdateAchievementProgress(" + achievementId + ", " + progress.ToString(CultureInfo.InvariantCulture) + ")");
	}

	public static void ShowAchievementsOverlay () { Console.WriteLine("[social] AGSAchievementsClient.ShowAchievementsOverlay()"); }
}
