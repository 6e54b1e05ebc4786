// Stand-in for the Unity engine: Input (keys, mouse, axes, no touches), fed by the driver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		internal static readonly ButtonStates<KeyCode> s_keys = new ButtonStates<KeyCode>();
		internal static Vector3 s_mousePosition = Vector3.zero;
		internal static Vector2 s_scrollDelta = Vector2.zero;
		internal static Vector2 s_pendingScroll = Vector2.zero;
		internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		// the driver's drag: the mouse positions of the coming frames, the button held until the last one
		static readonly Queue<Vector3> s_dragPath = new Queue<Vector3>();
		static KeyCode s_dragButton;

		public static bool GetKey(KeyCode key) => s_keys.Get(key);

		public static bool GetKeyDown(KeyCode key) => s_keys.GetDown(key);

		public static bool GetKeyUp(KeyCode key) => s_keys.GetUp(key);

		public static bool GetKeyDown(string name) => s_keys.GetDown(KeyFromName(name));

		public static bool GetMouseButton(int button) => s_keys.Get(MouseKey(button));

		public static bool GetMouseButtonDown(int button) => s_keys.GetDown(MouseKey(button));

		public static bool GetMouseButtonUp(int button) => s_keys.GetUp(MouseKey(button));

		/// <summary>
		/// An axis name with no entry gives 0 in this stub, unlike Unity, which throws for an axis
		/// that is not set up in the input settings; here only the entries that BeginFrame writes,
		/// or any other code puts into s_axes, have a value.
		/// </summary>
		public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out float v) ? v : 0f;

		public static Vector3 mousePosition => s_mousePosition;

		public static Vector2 mouseScrollDelta => s_scrollDelta;

		/// <summary>
		/// Always 0 in this stub, so no touch ever arrives, unlike Unity, which gives the number of
		/// current touches.
		/// </summary>
		public static int touchCount => 0;

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		public static bool multiTouchEnabled { get; set; } = true;

		static KeyCode MouseKey(int button) => button >= 0 && button <= 6 ? KeyCode.Mouse0 + button : KeyCode.None;

		internal static KeyCode KeyFromName(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("Input Key named: " + name + " is unknown");
			string n = name.Trim().ToLowerInvariant();
			if (n.Length == 1)
			{
				char ch = n[0];
				if (ch >= 'a' && ch <= 'z')
					return KeyCode.A + (ch - 'a');
				if (ch >= '0' && ch <= '9')
					return KeyCode.Alpha0 + (ch - '0');
				return (KeyCode)ch;
			}
			if (n.StartsWith("[") && n.EndsWith("]") && n.Length == 3 && char.IsDigit(n[1]))
				return KeyCode.Keypad0 + (n[1] - '0');
			if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int mb))
				return MouseKey(mb);
			if (n.Length > 1 && n[0] == 'f' && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 15)
				return KeyCode.F1 + (f - 1);
			switch (n)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left alt": return KeyCode.LeftAlt;
				case "right alt": return KeyCode.RightAlt;
				case "left cmd": return KeyCode.LeftCommand;
				case "right cmd": return KeyCode.RightCommand;
				case "space": return KeyCode.Space;
				case "escape": return KeyCode.Escape;
				case "return": return KeyCode.Return;
				case "enter": return KeyCode.KeypadEnter;
				case "tab": return KeyCode.Tab;
				case "backspace": return KeyCode.Backspace;
				case "delete": return KeyCode.Delete;
				case "insert": return KeyCode.Insert;
				case "home": return KeyCode.Home;
				case "end": return KeyCode.End;
				case "page up": return KeyCode.PageUp;
				case "page down": return KeyCode.PageDown;
			}
			if (Enum.TryParse(name, true, out KeyCode k))
				return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		// the driver's `key`: a press and release, or a key held down (down) until released (up)
		internal static void DriverKey(KeyCode k, string state = null)
		{
			if (state == "down")
				s_keys.Press(k);
			else if (state == "up")
				s_keys.Release(k);
			else
				s_keys.Click(k);
		}

		// the driver's `scroll` (wheel notches; the axis moves by a tenth of a notch as in the engine)
		internal static void DriverScroll(float delta) => s_pendingScroll = new Vector2(0f, delta);

		// the driver's `drag`: pressed at from, moved to to over ten frames, released; returns the frames it takes
		internal static int DriverDrag(Vector2 from, Vector2 to, int button)
		{
			const int moves = 10;
			s_dragButton = MouseKey(button);
			s_mousePosition = from;
			s_keys.Press(s_dragButton);
			for (int i = 0; i <= moves; i++)
				s_dragPath.Enqueue(from + (to - from) * (i / (float)moves));
			return moves + 3;
		}

		// the driver's `mouse`
		// a click holds the button a tenth of a second, as a hand does
		internal const int ClickFrames = 6;

		internal static void DriverMouse(float x, float y, int button)
		{
			s_mousePosition = new Vector3(x, y, 0f);
			if (button >= 0)
				s_keys.Click(MouseKey(button), ClickFrames);
		}

		internal static void BeginFrame()
		{
			s_keys.BeginFrame();
			s_scrollDelta = s_pendingScroll;
			s_pendingScroll = Vector2.zero;
			s_axes["Mouse ScrollWheel"] = s_scrollDelta.y * 0.1f;
			Vector3 position = s_dragPath.Count > 0 ? s_dragPath.Dequeue() : s_mousePosition;
			s_axes["Mouse X"] = (position.x - s_mousePosition.x) * 0.1f;
			s_axes["Mouse Y"] = (position.y - s_mousePosition.y) * 0.1f;
			s_mousePosition = position;
			if (s_dragPath.Count == 0 && s_dragButton != KeyCode.None)
			{
				s_keys.Release(s_dragButton);
				s_dragButton = KeyCode.None;
			}
		}

		internal static void Reset()
		{
			s_keys.Clear();
			s_mousePosition = Vector3.zero;
			s_scrollDelta = Vector2.zero;
			s_pendingScroll = Vector2.zero;
			s_axes.Clear();
			s_dragPath.Clear();
			s_dragButton = KeyCode.None;
			multiTouchEnabled = true;
		}
	}
}
