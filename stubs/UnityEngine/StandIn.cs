// Stand-in for the Unity player's hidden state, which stubs/Player resets, steps and reads: frames, what was drawn and heard, quitting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	// One thing OnGUI drew this frame: kind (texture, label, box, button, ...), where it appears on screen (from the top left), colour, texture, text.
	public struct Drawn {
		public string kind, text;
		public Rect rect;
		public Color color;
		public Texture image;
	}

	public static class StandIn {
		public const float step = 1f / 30;									// seconds per frame
		public static string quit;											// what ended the player (null: running)
		public static bool log;												// Debug.Log to stderr
		static int frames;
		public static readonly List<Drawn> drawn = new List<Drawn>();		// this frame's OnGUI
		public static readonly List<AudioSource> sounds = new List<AudioSource>();	// playing
		public static readonly List<Exception> errors = new List<Exception>();		// thrown by coroutines, invokes
		internal static readonly List<Func<bool>> tasks = new List<Func<bool>>();	// coroutines, invokes, destroys; true when done

		// A new player: time 0, no input, nothing drawn, heard or scheduled, settings from the environment, PlayerPrefs from their file.
		public static void Reset() {
			Time.time = Time.deltaTime = frames = 0;
			Input.mousePosition = Vector3.zero;
			Input.wheel = 0;
			Array.Clear(Input.button); Array.Clear(Input.buttonDown); Array.Clear(Input.buttonUp);
			Input.key.Clear(); Input.keyDown.Clear(); Input.keyUp.Clear();
			GUI.skin = new GUISkin();
			drawn.Clear(); sounds.Clear(); errors.Clear(); tasks.Clear();
			quit = null;
			log = Environment.GetEnvironmentVariable("TOHO_LOG") == "1";
			Application.persistentDataPath = Setting("TOHO_PERSISTENT_DATA_PATH", "PersistentData");
			Application.dataPath = Setting("TOHO_DATA_PATH", "Data");
			Directory.CreateDirectory(Application.persistentDataPath);
			Resources.files = null;
			PlayerPrefs.Load();
		}

		static string Setting(string name, string folder) {
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? Path.Combine(AppContext.BaseDirectory, folder) : v;
		}

		// Starts a frame: advances time, ends finished sounds, runs due coroutines, invokes and destroys.
		public static void Frame() {
			// deltaTime is always the fixed step here, unlike Unity, where it follows the real
			// time of each frame.
			Time.deltaTime = step;
			Time.time = ++frames * step;
			sounds.RemoveAll(a => a.clip == null || Time.time >= a.start + a.clip.length);
			foreach (Func<bool> t in tasks.ToArray()) {
				bool done;
				try { done = t(); } catch (Exception e) { errors.Add(e); done = true; }
				if (done) tasks.Remove(t);
			}
		}

		// Before OnGUI: nothing drawn yet, white, the whole screen as the group.
		public static void BeginGUI() {
			drawn.Clear();
			GUI.color = Color.white;
			GUI.groups.Clear();
			Rect s = new Rect(0, 0, Screen.width, Screen.height);
			GUI.groups.Push((s, s));
		}

		// Calls o's parameterless method of that name, whatever its visibility, as Unity's messages do.
		public static void Send(object o, string method) {
			for (Type t = o.GetType(); t != null; t = t.BaseType) {
				MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
				if (m != null) { m.Invoke(o, BindingFlags.DoNotWrapExceptions, null, null, null); return; }
			}
		}
	}
}
