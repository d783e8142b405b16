// The start: plays the Unity player's part for TOHORATEGY (the scene's object and values, Awake and Start, then frames of Update and OnGUI), driven by commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public class Player {
	public readonly TOHORATEGY Game;
	public int FrameCount;
	public bool Quit => StandIn.quit != null;
	readonly StringBuilder printed = new StringBuilder();	// what Execute has to return
	readonly HashSet<string> shown = new HashSet<string>();	// errors already printed once

	// A fresh stand-in (settings from the environment), then the scene: a GameObject with TOHORATEGY and its values; Awake, Start.
	public Player() {
		StandIn.Reset();
		GameObject go = new GameObject("GameManager");
		go.AddComponent<AudioSource>();
		go.AddComponent<GUITexture>();
		go.AddComponent<Renderer>();
		Game = go.AddComponent<TOHORATEGY>();
		Game.initGAMEMODE = eGAMEMODE.GM_LOGO;
		Game.font = new Font[] { new Font(), new Font(), new Font(), new Font() };
		Game.samp = new Texture2D(32, 32);
		Call("Awake");
		Call("Start");
		Report();
	}

	// Runs the commands in turn; returns what they printed.
	public string Run(params string[] lines) {
		return string.Concat(lines.Select(Execute));
	}

	// Runs one command (wait N, click NAME, click X Y, rclick X Y, drag X1 Y1 X2 Y2 [KEYCODE held], key KEYCODE [N], wheel D, screen, quit);
	// returns what it printed, with anything printed since the last call (e.g. errors while starting).
	public string Execute(string line) {
		string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length > 0 && !Quit) {
			try {
				switch (a[0]) {
				case "wait": for (int i = int.Parse(a[1]); i > 0; i--) Frame(); break;
				case "click" when a.Length == 2: ClickSprite(a[1]); break;
				case "click": Click(N(a[1]), N(a[2]), 0); break;
				case "rclick": Click(N(a[1]), N(a[2]), 1); break;
				case "drag":
					Mouse(N(a[1]), N(a[2]), 0, 1);
					if (a.Length > 5) Input.key.Add(Enum.Parse<KeyCode>(a[5], true));
					for (int i = 1; i < 4; i++) Mouse(N(a[1]) + (N(a[3]) - N(a[1])) * i / 4, N(a[2]) + (N(a[4]) - N(a[2])) * i / 4, 0, 0);
					Mouse(N(a[3]), N(a[4]), 0, -1);
					if (a.Length > 5) Input.key.Remove(Enum.Parse<KeyCode>(a[5], true));
					break;
				case "key":
					KeyCode k = Enum.Parse<KeyCode>(a[1], true);
					Input.key.Add(k);
					Input.keyDown.Add(k);
					for (int i = a.Length > 2 ? int.Parse(a[2]) : 1; i > 0; i--) Frame();
					Input.key.Remove(k);
					Input.keyUp.Add(k);
					Frame();
					break;
				case "wheel": Input.wheel = N(a[1]); Frame(); break;
				case "screen": printed.Append(ScreenText()); break;
				case "quit": StandIn.quit = "quit"; break;
				default: printed.Append("error: unknown command: " + line + "\n"); break;
				}
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
				printed.Append("error: bad command: " + line + "\n");
			}
		}
		string s = printed.ToString();
		printed.Clear();
		return s;
	}

	static float N(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	// One frame: time steps, due coroutines/invokes/destroys run, Update, then OnGUI drawing afresh; one-frame input ends.
	public void Frame() {
		if (Quit) return;
		FrameCount++;
		StandIn.Frame();
		Call("Update");
		StandIn.BeginGUI();
		Call("OnGUI");
		Array.Clear(Input.buttonDown);
		Array.Clear(Input.buttonUp);
		Input.keyDown.Clear();
		Input.keyUp.Clear();
		Input.wheel = 0;
		Report();
	}

	// As Unity does, an exception ends only the message it was thrown in; it is printed (once per kind and place).
	void Call(string method) {
		try { StandIn.Send(Game, method); } catch (Exception e) { StandIn.errors.Add(e); }
	}

	void Report() {
		foreach (Exception e in StandIn.errors) {
			string s = "error: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim();
			if (shown.Add(s)) printed.Append(s + "\n");
		}
		StandIn.errors.Clear();
		if (Quit && StandIn.quit != "quit") printed.Append("quit by " + StandIn.quit + "\n");
	}

	// A frame with the mouse at (x, y) from the top left; press 1: button b goes down, -1: goes up, 0: stays.
	void Mouse(float x, float y, int b, int press) {
		Input.mousePosition = new Vector3(x, Screen.height - y, 0);
		if (press != 0) Input.button[b] = press > 0;
		Input.buttonDown[b] = press > 0;
		Input.buttonUp[b] = press < 0;
		Frame();
	}

	void Click(float x, float y, int b) {
		Mouse(x, y, b, 1);
		Mouse(x, y, b, -1);
	}

	IEnumerable<Sprite> Sprites => Game.SM.sprOrder.Values.Cast<Sprite>();

	// Clicks the centre of the topmost visible sprite of that name.
	void ClickSprite(string name) {
		Sprite s = Sprites.LastOrDefault(p => p.Info.Visible && p.Info.getName() == name);
		if (s == null) printed.Append("error: no visible sprite " + name + "\n");
		else Click((s.Info.rx + s.Info.X + s.Info.Width / 2) * Game.rateW, (s.Info.ry + s.Info.Y + s.Info.Height / 2) * Game.rateH, 0);
	}

	// What the last frame drew (kind, texture and its sprite, text, rectangle from the top left, colour), the GUITexture, the sounds playing.
	public string ScreenText() {
		StringBuilder sb = new StringBuilder($"frame {FrameCount} time {F(Time.time)}\n");
		HashSet<Sprite> used = new HashSet<Sprite>();
		foreach (Drawn d in StandIn.drawn) {
			sb.Append(d.kind);
			if (d.image != null) {
				sb.Append(' ').Append(d.image.name ?? "-");
				Sprite s = Sprites.FirstOrDefault(p => p.Info.Visible && p.Texture == d.image && !used.Contains(p) && Covers(p, d.rect));
				if (s != null && used.Add(s)) sb.Append(" sprite ").Append(s.Info.getName());
			}
			if (d.text != null) sb.Append(" \"").Append(d.text.Replace("\n", "\\n")).Append('"');
			Rect r = d.rect;
			Color c = d.color;
			sb.Append($" at {F(r.x)},{F(r.y)} {F(r.width)}x{F(r.height)} color {F(c.r)},{F(c.g)},{F(c.b)} alpha {F(c.a)}\n");
		}
		if (Game.guiTexture.texture != null) sb.Append("guitexture ").Append(Game.guiTexture.texture.name).Append('\n');
		foreach (AudioSource a in StandIn.sounds) sb.Append("sound ").Append(a.clip.name).Append(" volume ").Append(F(a.volume)).Append('\n');
		return sb.ToString();
	}

	bool Covers(Sprite s, Rect r) {
		float x = (s.Info.rx + s.Info.X) * Game.rateW, y = (s.Info.ry + s.Info.Y) * Game.rateH;
		return x - 0.01f <= r.x && y - 0.01f <= r.y && r.x + r.width <= x + s.Info.Width * Game.rateW + 0.01f && r.y + r.height <= y + s.Info.Height * Game.rateH + 0.01f;
	}

	static string F(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
}
