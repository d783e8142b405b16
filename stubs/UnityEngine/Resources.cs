// Stand-in for Unity's assets: Resources (files under the build output's Assets/Resources), textures, movies, fonts, text, audio, yields, WWW.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	/// <summary>
	/// Finds resource files once, on the first Load, under Assets/Resources in the program's
	/// folder, keyed by lowercased relative path without extension. It turns a match into a text,
	/// texture, sound or movie object, chosen by extension or a Movie/ prefix. Where two files
	/// share a key, the first one listed wins.
	/// </summary>
	public sealed class Resources {
		internal static Dictionary<string, string> files;	// "graph/title" -> its file, without regard to case

		// .xml/.txt: TextAsset, .png: Texture2D, .wav: AudioClip, anything under Movie/: MovieTexture (its .wav gives length and sound); missing: null.
		public static Object Load(string path) {
			if (files == null) {
				string root = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
				files = new Dictionary<string, string>();
				if (Directory.Exists(root))
					foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
						files.TryAdd(Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/').ToLowerInvariant(), f);
			}
			if (!files.TryGetValue(path.ToLowerInvariant(), out string file)) return null;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			Object o;
			if (path.ToLowerInvariant().StartsWith("movie/")) o = new MovieTexture { audioClip = AudioClip.FromWav(File.ReadAllBytes(file)) };
			else if (ext == ".png") { Texture2D t = new Texture2D(0, 0); t.LoadImage(File.ReadAllBytes(file)); o = t; }
			else if (ext == ".wav") o = AudioClip.FromWav(File.ReadAllBytes(file));
			else if (ext == ".xml" || ext == ".txt") o = new TextAsset { text = File.ReadAllText(file) };
			else return null;
			o.name = Path.GetFileNameWithoutExtension(file);
			if (o is MovieTexture m) m.audioClip.name = o.name;
			return o;
		}

		public static Object Load(string path, Type systemTypeInstance) {
			Object o = Load(path);
			return systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}

		/// <summary>
		/// Returns an operation that frees nothing, unlike Unity, which unloads unreferenced
		/// assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}

	public class Texture : Object {
		public int width, height;
	}

	// Pixels are blank: opaque white.
	public sealed class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Takes the size from a PNG's IHDR.
		public bool LoadImage(byte[] data) {
			if (data.Length < 24 || Encoding.ASCII.GetString(data, 1, 3) != "PNG") return false;
			width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
			height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
			return true;
		}

		/// <summary>
		/// Always gives white whatever the coordinates, unlike Unity, which returns the texture's
		/// stored pixel colour.
		/// </summary>
		public Color GetPixel(int x, int y) => Color.white;

		/// <summary>
		/// Encodes an all-white RGBA image of the current size, where Unity encodes the texture's
		/// actual pixels.
		/// </summary>
		public byte[] EncodeToPNG() {
			byte[] raw = new byte[(width * 4 + 1) * height];
			Array.Fill(raw, (byte)255);
			for (int y = 0; y < height; y++) raw[y * (width * 4 + 1)] = 0;	// filter: none
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal)) zs.Write(raw);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] ihdr = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(ihdr, width);
			BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), height);
			ihdr[8] = 8; ihdr[9] = 6;	// 8 bit RGBA
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data) {
			byte[] b = new byte[data.Length + 12];
			BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			data.CopyTo(b, 8);
			uint c = ~0u;
			for (int i = 4; i < b.Length - 4; i++) {
				c ^= b[i];
				for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320 & (0 - (c & 1)));
			}
			BinaryPrimitives.WriteUInt32BigEndian(b.AsSpan(b.Length - 4), ~c);
			s.Write(b);
		}
	}

	// A blank picture playing for its audioClip's length.
	public sealed class MovieTexture : Texture {
		public AudioClip audioClip;
		float start;
		bool playing;

		public void Play() { start = Time.time; playing = true; }
		public void Stop() { playing = false; }
		public bool isPlaying => playing && Time.time < start + audioClip.length;
	}

	public sealed class Font : Object { }

	public class TextAsset : Object {
		public string text;
	}

	public sealed class AudioClip : Object {
		public float length;

		// length = the data chunk's size / the fmt chunk's byte rate.
		internal static AudioClip FromWav(byte[] b) {
			int rate = 1, size = 0;
			for (int p = 12, n; p + 8 <= b.Length; p += 8 + n + (n & 1)) {
				n = BitConverter.ToInt32(b, p + 4);
				string id = Encoding.ASCII.GetString(b, p, 4);
				if (id == "fmt ") rate = BitConverter.ToInt32(b, p + 16);
				if (id == "data") size = n;
			}
			return new AudioClip { length = (float)size / rate };
		}
	}

	// Play/Stop keep StandIn.sounds: what plays, until its clip's length has passed.
	public sealed class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		internal float start;

		public void Play() {
			start = Time.time;
			if (!StandIn.sounds.Contains(this)) StandIn.sounds.Add(this);
		}

		public void Stop() => StandIn.sounds.Remove(this);
	}

	public class YieldInstruction { }

	public class AsyncOperation : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// A real HTTP POST of the form, url-encoded; text is the answer once it came ("" on failure).
	public sealed class WWW {
		static readonly HttpClient http = new HttpClient();
		readonly Task<string> answer;

		public WWW(string url, WWWForm form) { answer = Post(url, form); }

		static async Task<string> Post(string url, WWWForm form) {
			try { return await (await http.PostAsync(url, new FormUrlEncodedContent(form.fields))).Content.ReadAsStringAsync(); }
			catch (Exception e) { Debug.Log("WWW: " + e.Message); return ""; }
		}

		public bool isDone => answer.IsCompleted;
		public string text => isDone ? answer.Result : "";
	}

	public sealed class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
	}
}
