// Stand-in for the Unity engine's services (Time, Screen, Input, GUI, Debug, PlayerPrefs, SystemInfo,
// Application, Resources): only the members the game's scripts call. Time is simulated by Player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime { get { return 0.02f; } }
		public static float time { get { return (float)Player.now; } }
		public static float timeSinceLevelLoad { get { return (float)(Player.now - Player.levelLoadTime); } }
		public static float realtimeSinceStartup { get { return (float)Player.now; } }
	}

	public static class Screen {
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public static class Input {
		public static bool GetKeyDown (KeyCode key) { return Player.down.Contains(key); }
	}

	public class GUIStyle {
		public TextAnchor alignment;
	}

	public class GUISkin {
		public GUIStyle GetStyle (string styleName) { return new GUIStyle(); }
	}

	// Draws nothing; a button takes the pending click that falls inside it.
	public static class GUI {
		public static GUISkin skin { get; } = new GUISkin();
		public static void DrawTexture (Rect position, Texture image, ScaleMode scaleMode = ScaleMode.ScaleAndCrop) { }
		public static bool Button (Rect position, Texture image, GUIStyle style) { return Take(position); }
		public static bool Button (Rect position, string text, GUIStyle style = null) { return Take(position); }
		static bool Take (Rect r) {
			if (Player.click == null || !r.Contains(Player.click[0], Player.click[1])) return false;
			Player.click = null;
			return true;
		}
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine(message); }
		public static void LogError (object message) { Console.Error.WriteLine(message); }
	}

	// Kept in memory for the life of the process.
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs = new Dictionary<string, object>();
		public static string GetString (string key, string defaultValue = "") { return prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static int GetInt (string key, int defaultValue = 0) { return prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetString (string key, string value) { prefs[key] = value; }
		public static void SetInt (string key, int value) { prefs[key] = value; }
		public static bool HasKey (string key) { return prefs.ContainsKey(key); }
		public static void DeleteAll () { prefs.Clear(); }
	}

	// This machine's values; there is no GPU, accelerometer or gyroscope.
	public static class SystemInfo {
		static readonly string deviceId = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
		public static string deviceUniqueIdentifier { get { return deviceId; } }
		public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + Environment.MachineName; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		public static int graphicsMemorySize { get { return 0; } }
		public static int maxTextureSize { get { return 0; } }
		public static bool supportsAccelerometer { get { return false; } }
		public static bool supportsGyroscope { get { return false; } }
	}

	public static class Application {
		public static int loadedLevel { get; internal set; }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string streamingAssetsPath { get { return AppContext.BaseDirectory + "StreamingAssets"; } }
		public static SystemLanguage systemLanguage {
			get { return Enum.TryParse(CultureInfo.CurrentCulture.EnglishName.Split(" (")[0], out SystemLanguage l) ? l : SystemLanguage.Unknown; }
		}
		// The level loads at the end of the frame, or at once outside a frame.
		public static void LoadLevel (int index) {
			Player.levelToLoad = index;
			if (!Player.inFrame) Player.Load();
		}
		public static void OpenURL (string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class Resources {
		public static Object Load (string path, Type systemTypeInstance) { return Player.resources.TryGetValue(path, out Object o) ? o : null; }
	}
}
