// Stands in for the Unity engine: input state that EngineHost is fed by the start program and tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static Vector3 s_MousePosition;
		internal static string s_InputString = "";
		static readonly bool[] s_Mouse = new bool[7];
		static readonly bool[] s_MouseDown = new bool[7];
		static readonly bool[] s_MouseUp = new bool[7];
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_ReleaseAfterFrame = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

		public static bool multiTouchEnabled { get; set; }
		/// <summary>
		/// Touch, composition and accelerometer input are fixed to nothing: no touches, an empty
		/// composition string, zero acceleration, and GetTouch throws for every index, unlike Unity
		/// on a device that has these inputs.
		/// </summary>
		public static string compositionString { get { return ""; } }
		public static IMECompositionMode imeCompositionMode { get; set; }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static string inputString
		{
			get { return s_InputString; }
		}

		public static bool anyKey
		{
			get
			{
				if (s_Held.Count > 0)
				{
					return true;
				}
				foreach (bool b in s_Mouse)
				{
					if (b)
					{
						return true;
					}
				}
				return false;
			}
		}

		public static bool anyKeyDown
		{
			get
			{
				if (s_Down.Count > 0)
				{
					return true;
				}
				foreach (bool b in s_MouseDown)
				{
					if (b)
					{
						return true;
					}
				}
				return false;
			}
		}

		public static bool GetKey(KeyCode key)
		{
			int button = MouseIndex(key);
			return button >= 0 ? s_Mouse[button] : s_Held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			int button = MouseIndex(key);
			return button >= 0 ? s_MouseDown[button] : s_Down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			int button = MouseIndex(key);
			return button >= 0 ? s_MouseUp[button] : s_Up.Contains(key);
		}

		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

		public static bool GetMouseButton(int button) { return InRange(button) && s_Mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return InRange(button) && s_MouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return InRange(button) && s_MouseUp[button]; }

		/// <summary>
		/// Unity throws an ArgumentException for an axis that is not set up in the input settings;
		/// this stub returns 0 for any name it has not been given through SetAxis.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			float v;
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		static bool InRange(int button)
		{
			return button >= 0 && button < s_Mouse.Length;
		}

		static int MouseIndex(KeyCode key)
		{
			if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)
			{
				return key - KeyCode.Mouse0;
			}
			return -1;
		}

		static KeyCode KeyFromName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return KeyCode.None;
			}
			string n = name.Trim().ToLowerInvariant();
			if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z')
			{
				return KeyCode.A + (n[0] - 'a');
			}
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9')
			{
				return KeyCode.Alpha0 + (n[0] - '0');
			}
			if (n.StartsWith("[") && n.EndsWith("]") && n.Length == 3 && char.IsDigit(n[1]))
			{
				return KeyCode.Keypad0 + (n[1] - '0');
			}
			switch (n)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "enter": return KeyCode.KeypadEnter;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left alt": return KeyCode.LeftAlt;
				case "right alt": return KeyCode.RightAlt;
				case "left cmd": return KeyCode.LeftCommand;
				case "right cmd": return KeyCode.RightCommand;
				case "page up": return KeyCode.PageUp;
				case "page down": return KeyCode.PageDown;
			}
			if (n.StartsWith("mouse "))
			{
				int index;
				if (int.TryParse(n.Substring(6), out index))
				{
					return KeyCode.Mouse0 + index;
				}
			}
			KeyCode parsed;
			if (Enum.TryParse(n.Replace(" ", ""), true, out parsed))
			{
				return parsed;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		internal static void SetMouseButton(int button, bool down)
		{
			if (!InRange(button) || s_Mouse[button] == down)
			{
				return;
			}
			s_Mouse[button] = down;
			if (down)
			{
				s_MouseDown[button] = true;
			}
			else
			{
				s_MouseUp[button] = true;
			}
		}

		internal static void SetKey(KeyCode key, bool down)
		{
			int button = MouseIndex(key);
			if (button >= 0)
			{
				SetMouseButton(button, down);
				return;
			}
			if (down)
			{
				if (s_Held.Add(key))
				{
					s_Down.Add(key);
				}
			}
			else if (s_Held.Remove(key))
			{
				s_Up.Add(key);
			}
		}

		internal static void PressKey(KeyCode key)
		{
			SetKey(key, true);
			int button = MouseIndex(key);
			if (button >= 0)
			{
				s_MouseDown[button] = true;
			}
			else
			{
				s_Down.Add(key);
			}
			s_ReleaseAfterFrame.Add(key);
			string typed = TypedCharacter(key);
			if (typed != null)
			{
				s_InputString += typed;
			}
		}

		static string TypedCharacter(KeyCode key)
		{
			switch (key)
			{
				case KeyCode.Backspace: return "\b";
				case KeyCode.Return:
				case KeyCode.KeypadEnter: return "\n";
				default: return null;
			}
		}

		internal static void SetAxis(string axisName, float value)
		{
			s_Axes[axisName] = value;
		}

		// Called by EngineHost after each frame: edges last one frame, pressed keys come up.
		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			for (int i = 0; i < s_Mouse.Length; i++)
			{
				s_MouseDown[i] = false;
				s_MouseUp[i] = false;
			}
			TouchScreenKeyboard.Type(s_InputString);
			s_InputString = "";
			foreach (KeyCode key in s_ReleaseAfterFrame)
			{
				SetKey(key, false);
			}
			s_ReleaseAfterFrame.Clear();
		}

		internal static void ResetState()
		{
			s_MousePosition = Vector3.zero;
			s_InputString = "";
			TouchScreenKeyboard.s_Open = null;
			s_Held.Clear();
			s_Down.Clear();
			s_Up.Clear();
			s_ReleaseAfterFrame.Clear();
			s_Axes.Clear();
			for (int i = 0; i < s_Mouse.Length; i++)
			{
				s_Mouse[i] = false;
				s_MouseDown[i] = false;
				s_MouseUp[i] = false;
			}
		}
	}

	public enum IMECompositionMode
	{
		Auto = 0,
		On = 1,
		Off = 2
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}
}
