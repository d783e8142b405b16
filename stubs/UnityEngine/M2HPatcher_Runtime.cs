// Stand-in for M2H Patcher's runtime (an outside self-updater, not Unity): this build's version from version.txt, the online one from TOHO_PATCHER_ONLINE.
using System;
using System.IO;
using System.Net.Http;
using UnityEngine;

public static class M2HPatcher_Runtime {
	static int thisVersion, onlineVersion;
	static bool loaded;

	// Reads both versions; TOHO_PATCHER_ONLINE names a file or an http URL holding the online version (unset: nothing loaded).
	public static void Init() {
		thisVersion = int.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "version.txt")));
		onlineVersion = 0;
		loaded = false;
		string at = Environment.GetEnvironmentVariable("TOHO_PATCHER_ONLINE");
		if (string.IsNullOrEmpty(at)) return;
		try {
			using HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
			string v = at.StartsWith("http://") || at.StartsWith("https://") ? http.GetStringAsync(at).Result : File.ReadAllText(at);
			loaded = int.TryParse(v, out onlineVersion);
		} catch (Exception e) { Debug.Log("M2HPatcher: " + e.Message); }
	}

	public static int GetThisVersion() => thisVersion;
	public static int GetOnlineVersion() => onlineVersion;
	public static bool HasLoadedVersion() => loaded;
	public static bool NeedUpdate() => loaded && onlineVersion > thisVersion;

	// The patcher would take over from here: the player ends.
	public static void QuitAndStartPatcher() {
		StandIn.quit ??= "M2HPatcher_Runtime.QuitAndStartPatcher";
	}
}
