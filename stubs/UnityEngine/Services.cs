// Stand-in for Unity's engine: Application, Time, Input, Screen, SystemInfo, QualitySettings, Debug, PlayerPrefs, Social and AndroidJavaClass.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WiiPlayer, IPhonePlayer, XBOX360, PS3, Android, NaCl, LinuxPlayer, FlashPlayer }

	public enum SystemLanguage { Chinese, English, Unknown }

	public static class Application {
		public static int targetFrameRate { get; set; } = -1;
		public static RuntimePlatform platform {
			get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
		}
		public static SystemLanguage systemLanguage {
			get {
				CultureInfo c = CultureInfo.CurrentUICulture;
				SystemLanguage l;
				return Enum.TryParse(c.EnglishName.Split(' ', '(')[0], out l) ? l : SystemLanguage.Unknown;
			}
		}
		public static void LoadLevelAdditive (string name) { Engine.toLoad.Add(name); }
		/// <summary>
		/// This only sets a flag and prints once; unlike Unity's Quit, it does not end the process
		/// here.
		/// </summary>
		public static void Quit () {
			if (Engine.quitting) return;
			Engine.quitting = true;
			Engine.Print("[quit]");
		}
	}

	public static class Time {
		internal static double t, rt;
		internal static int frames;
		public static float timeScale { get; set; } = 1;
		/// <summary>
		/// This is a fixed 1/60 s per frame times timeScale, whereas Unity measures the real time
		/// since the last frame.
		/// </summary>
		public static float deltaTime { get { return timeScale / 60f; } }
		public static float time { get { return (float)t; } }
		/// <summary>
		/// This counts 1/60 s per Advance call rather than wall-clock time as Unity does.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)rt; } }
		internal static void Advance () { frames++; t += deltaTime; rt += 1 / 60.0; }
	}

	public enum KeyCode { Return, Escape, JoystickButton7 }

	public struct Touch {
		public Vector2 position { get; internal set; }
	}

	// Fed by the player's key, axis, touch and tilt commands.
	public static class Input {
		static HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Vector2? touch;
		internal static Vector3 lastMouse, tilt;

		internal static void Press (KeyCode k) { pending.Add(k); }
		/// <summary>
		/// Each call makes the presses since the last call the held keys and the previously held
		/// keys the released ones. One Press therefore reads as held for a single frame and as
		/// released on the next, while Unity's GetKey stays true as long as the key is down.
		/// </summary>
		internal static void NewFrame () { up = down; down = pending; pending = new HashSet<KeyCode>(); }
		public static bool GetKey (KeyCode k) { return down.Contains(k); }
		public static bool GetKeyUp (KeyCode k) { return up.Contains(k); }
		public static float GetAxis (string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }
		/// <summary>
		/// Only button 0, and only while a touch is set; Unity reports the real mouse buttons.
		/// </summary>
		public static bool GetMouseButton (int button) { return button == 0 && touch.HasValue; }
		public static Vector3 mousePosition { get { return lastMouse; } }
		public static int touchCount { get { return touch.HasValue ? 1 : 0; } }
		public static Touch[] touches { get { return touch.HasValue ? new Touch[] { new Touch { position = touch.Value } } : new Touch[0]; } }
		public static Vector3 acceleration { get { return tilt; } }
	}

	public static class Screen {
		/// <summary>
		/// This is fixed at 1280 by 720, unlike Unity, which reports the actual screen size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout { get; set; } = -2;
	}

	public static class SystemInfo {
		/// <summary>
		/// This is always true here, whereas Unity reports whether the device has an accelerometer.
		/// </summary>
		public static bool supportsAccelerometer { get { return true; } }
	}

	public static class QualitySettings {
		static int level = 2;
		public static int GetQualityLevel () { return level; }
		public static void SetQualityLevel (int index) { level = Math.Max(0, index); }
	}

	public static class Debug {
		public static void Log (object message) { Engine.Print("[log] " + message); }
		public static void LogWarning (object message) { Engine.Print("[warning] " + message); }
		/// <summary>
		/// The context object is dropped; Unity uses it to select that object in the editor.
		/// </summary>
		public static void LogWarning (object message, Object context) { LogWarning(message); }
		public static void LogError (object message) { Engine.Print("[error] " + message); }
	}

	// Kept in the file named by PLAYERPREFS_PATH (default PlayerPrefs.txt), written on every change.
	public static class PlayerPrefs {
		static Dictionary<string, object> values;

		static string Path {
			get { string p = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH"); return string.IsNullOrEmpty(p) ? "PlayerPrefs.txt" : p; }
		}
		static Dictionary<string, object> Values {
			get {
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (!File.Exists(Path)) return values;
				foreach (string line in File.ReadAllLines(Path)) {
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					string k = Unescape(p[1]), v = Unescape(p[2]);
					values[k] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
				}
				return values;
			}
		}
		static string Escape (string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape (string s) {
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}
		static void Set (string key, object v) { Values[key] = v; Save(); }

		public static int GetInt (string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static float GetFloat (string key, float defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
		public static string GetString (string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
		public static void SetInt (string key, int value) { Set(key, value); }
		public static void SetFloat (string key, float value) { Set(key, value); }
		public static void SetString (string key, string value) { Set(key, value); }
		public static bool HasKey (string key) { return Values.ContainsKey(key); }
		public static void DeleteKey (string key) { Values.Remove(key); Save(); }
		public static void DeleteAll () { Values.Clear(); Save(); }
		public static void Save () {
			File.WriteAllLines(Path, Values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t"
				+ Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
		}
		internal static IEnumerable<string> Dump () {
			return Values.Keys.OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + Engine.Format(Values[k]));
		}
	}

	public interface ILocalUser {
		void Authenticate (Action<bool> callback);
	}

	// No sign-in service here: the local user is never signed in and every report fails.
	public static class Social {
		class LocalUser : ILocalUser {
			public void Authenticate (Action<bool> callback) {
				Engine.Print("[social] Authenticate");
				if (callback != null) callback(false);
			}
		}
		public static ILocalUser localUser { get; } = new LocalUser();
		public static void ReportProgress (string achievementID, double progress, Action<bool> callback) {
			Engine.Print("[social] ReportProgress " + achievementID + " " + Engine.Format(progress));
			if (callback != null) callback(false);
		}
		public static void ReportScore (long score, string board, Action<bool> callback) {
			Engine.Print("[social] ReportScore " + score + " " + board);
			if (callback != null) callback(false);
		}
		public static void ShowAchievementsUI () { Engine.Print("[social] ShowAchievementsUI"); }
		public static void ShowLeaderboardUI () { Engine.Print("[social] ShowLeaderboardUI"); }
	}

	// The native plug-in: each call is printed.
	public class AndroidJavaClass {
		string className;
		public AndroidJavaClass (string className) { this.className = className; }
		public void CallStatic (string methodName, params object[] args) {
			Engine.Print("[native] " + className + "." + methodName + "(" + string.Join(", ", (args ?? new object[0]).Select(Engine.Format)) + ")");
		}
	}
}
