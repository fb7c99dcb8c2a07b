// Stand-in for UnityEngine (Unity engine): Input (keys and mouse pressed only when the host says so), KeyCode, Touch, Cursor.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	/// <summary>
	/// A key the host presses (PressKey) is down and held during the next frame and up during the one after;
	/// mouse buttons are the keys Mouse0..Mouse6. No touch screen: touchCount is 0.
	/// </summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> sPressed = new HashSet<KeyCode>(), sDown = new HashSet<KeyCode>(), sHeld = new HashSet<KeyCode>(), sUp = new HashSet<KeyCode>(), sHostHeld = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();

		#region Host API
		public static void PressKey(KeyCode key) { sPressed.Add(key); }
		/// <summary>Holds a mouse button down from the next frame until it is let go (then it is up during the frame after).</summary>
		public static void SetMouseButton(int button, bool down)
		{
			if (down) { sHostHeld.Add(KeyCode.Mouse0 + button); PressKey(KeyCode.Mouse0 + button); }
			else sHostHeld.Remove(KeyCode.Mouse0 + button);
		}
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		/// <summary>Holds an axis (e.g. "Mouse ScrollWheel") at a value during the next frame.</summary>
		public static void SetAxis(string axisName, float value) { sAxes[axisName] = value; }
		#endregion

		static void beginIfNeeded()
		{
			if (sPressed.Count == 0) return;
			sDown.UnionWith(sPressed);
			sHeld.UnionWith(sPressed);
			sPressed.Clear();
		}
		internal static void endFrame()
		{
			sUp.Clear();
			sUp.UnionWith(sHeld.Except(sPressed).Except(sHostHeld));
			sHeld.Clear();
			sHeld.UnionWith(sHostHeld);
			sDown.Clear();
			sAxes.Clear();
			beginIfNeeded();
		}
		internal static void reset()
		{
			sPressed.Clear(); sDown.Clear(); sHeld.Clear(); sUp.Clear(); sAxes.Clear(); sHostHeld.Clear();
			mousePosition = sOffScreen;
		}

		/// <summary>No pointer over the window until the host moves it (at a corner it would pan the map at its border).</summary>
		static readonly Vector3 sOffScreen = new Vector3(-1, -1, 0);
		public static Vector3 mousePosition { get; private set; } = sOffScreen;
		public static bool GetKey(KeyCode key) { beginIfNeeded(); return sHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { beginIfNeeded(); return sDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { beginIfNeeded(); return sUp.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool anyKey { get { beginIfNeeded(); return sHeld.Count > 0; } }
		public static bool anyKeyDown { get { beginIfNeeded(); return sDown.Count > 0; } }
		public static float GetAxis(string axisName) { return sAxes.TryGetValue(axisName, out float v) ? v : 0f; }
		/// <summary>The wheel's turn this frame, in notches: the "Mouse ScrollWheel" axis the host sets.</summary>
		public static Vector2 mouseScrollDelta { get { return new Vector2(0f, GetAxis("Mouse ScrollWheel")); } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
	}

	public enum CursorMode { Auto, ForceSoftware }

	/// <summary>No pointer is drawn: the cursor's image and state are kept.</summary>
	public static class Cursor
	{
		public static Texture2D texture { get; private set; }
		public static Vector2 hotspot { get; private set; }
		public static CursorMode mode { get; private set; }
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			Cursor.texture = texture;
			Cursor.hotspot = hotspot;
			mode = cursorMode;
		}
	}
}
