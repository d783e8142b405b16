// Stand-in for Unity's immediate mode GUI: records what each OnGUI draws in StandIn.drawn; Button answers the left button's release.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum TextAnchor { UpperLeft, UpperRight }

	public class GUIContent {
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyleState {
		public Texture2D background;
		public Color textColor;
		internal GUIStyleState Copy() => (GUIStyleState)MemberwiseClone();
	}

	public class RectOffset {
		public int left, right, top, bottom;
		internal RectOffset Copy() => (RectOffset)MemberwiseClone();
	}

	public sealed class GUIStyle {
		public int fontSize;
		public Font font;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), onHover = new GUIStyleState(),
			focused = new GUIStyleState(), onFocused = new GUIStyleState(), onNormal = new GUIStyleState();
		public RectOffset padding = new RectOffset();

		public GUIStyle() { }

		public GUIStyle(GUIStyle other) {
			fontSize = other.fontSize; font = other.font; alignment = other.alignment; padding = other.padding.Copy();
			normal = other.normal.Copy(); hover = other.hover.Copy(); onHover = other.onHover.Copy();
			focused = other.focused.Copy(); onFocused = other.onFocused.Copy(); onNormal = other.onNormal.Copy();
		}

		// A skin's style by name ("button", "box"): this skin's styles all start plain.
		public static implicit operator GUIStyle(string str) => new GUIStyle();
	}

	public sealed class GUISkin : Object {
		public Font font;
		public GUIStyle label = new GUIStyle();
	}

	public class GUI {
		public delegate void WindowFunction(int id);
		public static Color color = Color.white;
		public static GUISkin skin = new GUISkin();
		internal static readonly Stack<(Rect area, Rect clip)> groups = new Stack<(Rect, Rect)>();	// BeginGroup/BeginArea: on screen, and its visible part

		// Where position (inside the current group) is on screen, and the part of it that shows.
		static (Rect, Rect) Place(Rect position) {
			(Rect a, Rect c) = groups.Peek();
			Rect r = new Rect(a.x + position.x, a.y + position.y, position.width, position.height);
			float x = Math.Max(r.x, c.x), y = Math.Max(r.y, c.y);
			return (r, new Rect(x, y, Math.Min(r.x + r.width, c.x + c.width) - x, Math.Min(r.y + r.height, c.y + c.height) - y));
		}

		// Records a control by the part of it that shows, and returns that part.
		internal static Rect Record(string kind, Rect position, Texture image, string text) {
			Rect v = Place(position).Item2;
			if (v.width > 0 && v.height > 0) StandIn.drawn.Add(new Drawn { kind = kind, rect = v, color = color, image = image, text = text });
			return v;
		}

		public static void BeginGroup(Rect position) => groups.Push(Place(position));
		public static void EndGroup() => groups.Pop();
		public static void DrawTexture(Rect position, Texture image) => Record("texture", position, image, null);
		public static void Label(Rect position, string text) => Record("label", position, null, text);
		public static void Box(Rect position, string text) => Record("box", position, null, text);
		public static string TextField(Rect position, string text, GUIStyle style) { Record("textfield", position, null, text); return text; }
		public static bool Toggle(Rect position, bool value, string text) { Record("toggle", position, null, text); return value; }
		// While the left button is held (or let go) over its visible part, the value follows the mouse's x.
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
			Rect r = Place(position).Item1, v = Record("slider", position, null, value.ToString());
			float x = Input.mousePosition.x, y = Screen.height - Input.mousePosition.y;
			if ((Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) && v.x <= x && x < v.x + v.width && v.y <= y && y < v.y + v.height)
				value = leftValue + (rightValue - leftValue) * (x - r.x) / r.width;
			return value;
		}
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { Record("slider", position, null, value.ToString()); return value; }

		// True on the frame the left button is released over the button's visible part.
		public static bool Button(Rect position, string text) {
			Rect v = Record("button", position, null, text);
			float x = Input.mousePosition.x, y = Screen.height - Input.mousePosition.y;
			return Input.GetMouseButtonUp(0) && v.x <= x && x < v.x + v.width && v.y <= y && y < v.y + v.height;
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) {
			Record("window", clientRect, null, text);
			BeginGroup(clientRect);
			func(id);
			EndGroup();
			return clientRect;
		}
	}

	public class GUILayoutOption { }

	// Areas are groups; layout is not worked out: a label shows as the text of its whole area.
	public class GUILayout {
		public static void BeginArea(Rect screenRect) => GUI.BeginGroup(screenRect);
		public static void EndArea() => GUI.EndGroup();
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void FlexibleSpace() { }

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) {
			Rect a = GUI.groups.Peek().area;
			if (!string.IsNullOrEmpty(text)) GUI.Record("label", new Rect(0, 0, a.width, a.height), null, text);
		}
	}

	public class GUIUtility {
		// Turning is not recorded: Drawn keeps the unturned rectangle.
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
	}
}
