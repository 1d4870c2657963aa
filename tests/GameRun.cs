using System.Diagnostics;
using Xunit;

namespace Tests;

/// <summary>
/// Starts the built player as a child process with its own PlayerPrefs file, feeds it player
/// commands and returns what it printed.
/// </summary>
public class GameRun {
	public readonly string prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
	public readonly Dictionary<string, string> environment = new Dictionary<string, string>();

	/// <summary>
	/// Saves a value before the game starts, as an earlier session would have (an int, float or string).
	/// </summary>
	public GameRun Saved (string key, object value) {
		string kind = value is int ? "i" : value is float ? "f" : "s";
		File.AppendAllText(prefsPath, kind + "\t" + key + "\t" + Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) + "\n");
		return this;
	}

	/// <summary>Commands and lists of commands, in order.</summary>
	public static string[] Steps (params object[] parts) { return parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray(); }

	/// <summary>
	/// Every switch of level 1-1, then the ball into the lock door and 4 s, past the 3.5 s until the level-complete screen.
	/// </summary>
	public static readonly string[] FinishLevel1_1 = { "trigger enter Switch1A Ball0", "trigger enter Switch1B Ball0", "trigger enter StarSwitch1 Ball0",
		"trigger enter StarSwitch0 Ball0", "trigger enter StarSwitch2 Ball0", "trigger enter Switch2A Ball0", "wait 1", "trigger enter LockDoorTrig Ball0", "wait 4" };

	/// <summary>The command that asks whether a screen's camera script is enabled.</summary>
	public static string AskScreen (string name) { return "get ScriptContainer " + name + "CameraScript.enabled"; }

	/// <summary>The answer to AskScreen when the screen is shown, or not.</summary>
	public static string Screen (string name, bool isShown = true) { return "ScriptContainer " + name + "CameraScript.enabled=" + (isShown ? "true" : "false"); }

	public string Play (params string[] commands) {
		var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Game.dll")) {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			WorkingDirectory = AppContext.BaseDirectory
		};
		info.Environment["PLAYERPREFS_PATH"] = prefsPath;
		foreach (var pair in environment) info.Environment[pair.Key] = pair.Value;
		using var process = Process.Start(info);
		var error = process.StandardError.ReadToEndAsync();
		var output = process.StandardOutput.ReadToEndAsync();
		process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
		process.StandardInput.Close();
		Assert.True(process.WaitForExit(120000), "the player did not quit");
		string printed = output.Result + error.Result;
		Assert.DoesNotContain("[exception]", printed);
		return printed;
	}
}
