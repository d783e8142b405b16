// Stand-in for Unity's Application, Time, Screen, Input, Debug, SystemInfo and PlayerPrefs (state set by StandIn and stubs/Player).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, WindowsEditor, Android, LinuxPlayer }

	public sealed class Application {
		public static string persistentDataPath, dataPath;	// TOHO_PERSISTENT_DATA_PATH, TOHO_DATA_PATH (see StandIn.Reset)
		/// <summary>
		/// Always LinuxPlayer in this stub, whereas Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static bool isEditor => false;

		public static void Quit() {
			StandIn.quit ??= "Application.Quit";
		}

		// Writes a blank PNG of the screen's size; like Unity, a failure is only logged.
		public static void CaptureScreenshot(string filename, int superSize) {
			int n = Math.Max(superSize, 1);
			try { File.WriteAllBytes(filename, new Texture2D(Screen.width * n, Screen.height * n).EncodeToPNG()); }
			catch (IOException e) { Debug.Log(e.Message); }
		}
	}

	public sealed class Time {
		public static float time, deltaTime;
	}

	public sealed class Screen {
		/// <summary>
		/// Fixed at 1024 by 576 here, whereas Unity reports the current window size.
		/// </summary>
		public const int width = 1024, height = 576;
	}

	public enum KeyCode { A, D, R, W, X, Space, Escape, LeftArrow, RightArrow, UpArrow, DownArrow, LeftShift, LeftControl, RightControl, F1, F11, F12 }

	// Holds what the Player sets for the current frame; mousePosition counts from the bottom left.
	public sealed class Input {
		public static Vector3 mousePosition;
		public static float wheel;
		public static readonly bool[] button = new bool[3], buttonDown = new bool[3], buttonUp = new bool[3];
		public static readonly HashSet<KeyCode> key = new HashSet<KeyCode>(), keyDown = new HashSet<KeyCode>(), keyUp = new HashSet<KeyCode>();

		public static bool GetMouseButton(int button) => Input.button[button];
		public static bool GetMouseButtonDown(int button) => buttonDown[button];
		public static bool GetMouseButtonUp(int button) => buttonUp[button];
		public static bool GetKey(KeyCode key) => Input.key.Contains(key);
		public static bool GetKeyDown(KeyCode key) => keyDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => keyUp.Contains(key);
		/// <summary>
		/// Every axis but the scroll wheel gives 0 here, whereas Unity reads the axes set up in its
		/// input settings.
		/// </summary>
		public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? wheel : 0;
	}

	public sealed class Debug {
		public static void Log(object message) {
			// Written to standard error only when StandIn.log is set, whereas Unity always logs.
			if (StandIn.log) Console.Error.WriteLine(message);
		}
	}

	public sealed class SystemInfo {
		/// <summary>
		/// The machine name here, whereas Unity gives a device-specific identifier.
		/// </summary>
		public static string deviceUniqueIdentifier => Environment.MachineName;
	}

	// Key/value store kept in persistentDataPath/PlayerPrefs.json: written by Save, read back when a player starts.
	public sealed class PlayerPrefs {
		static Dictionary<string, string> prefs;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		internal static void Load() {
			prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
		}

		public static bool HasKey(string key) => prefs.ContainsKey(key);
		public static void DeleteAll() => prefs.Clear();
		public static void SetInt(string key, int value) => prefs[key] = value.ToString(CultureInfo.InvariantCulture);
		public static void SetFloat(string key, float value) => prefs[key] = value.ToString(CultureInfo.InvariantCulture);
		public static void SetString(string key, string value) => prefs[key] = value;
		public static int GetInt(string key) => int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;
		public static float GetFloat(string key) => float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0;
		public static string GetString(string key) => prefs.TryGetValue(key, out string v) && v != null ? v : "";
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
	}
}
