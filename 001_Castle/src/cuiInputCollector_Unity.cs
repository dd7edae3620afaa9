using System;
using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

namespace Castle
{
	/// <summary>
	/// Reads the engine's Input once a frame (collect) and turns it into per-button and per-key
	/// PRESS, DOWN, RELEASE and UP states, the typed text, the mouse position and the touches.
	/// </summary>
	public class cuiInputCollector_Unity : cuiInputCollector
	{
		/// <summary>
		/// Every Keycode in enum order; a key's state sits at the index of its value.
		/// </summary>
		public static Defines.Keycode[] keyCodeValues = (Defines.Keycode[])Enum.GetValues(typeof(Defines.Keycode));

		public const int MOUSE_BUTTONS = 6;
		/// <summary>
		/// Buttons read from the engine; the others stay UP.
		/// </summary>
		public const int ENGINE_MOUSE_BUTTONS = 3;

		private List<cuiMouseEvent.MouseState> buttons = new List<cuiMouseEvent.MouseState>(MOUSE_BUTTONS);
		private List<cuiKeyEvent.KeyState> keys = new List<cuiKeyEvent.KeyState>();
		private KeyCode[] unityKeys;
		private string rawKeyStroke = string.Empty;
		private Vector2i mousePos = new Vector2i(0, 0);
		private Dictionary<int, cuiTouchEvent> touches = new Dictionary<int, cuiTouchEvent>();

		public cuiInputCollector_Unity()
		{
			for (int i = 0; i < MOUSE_BUTTONS; ++i) buttons.Add(cuiMouseEvent.MouseState.UP);
			int count = 0;
			foreach (Defines.Keycode code in keyCodeValues) count = Math.Max(count, (int)code + 1);
			unityKeys = new KeyCode[count];
			for (int i = 0; i < count; ++i) keys.Add(cuiKeyEvent.KeyState.UP);
			foreach (Defines.Keycode code in keyCodeValues) unityKeys[(int)code] = Defines.ToUnityKeyCode(code);
		}

		/// <summary>
		/// A state one frame on: a key or button held now is PRESS in its first frame and DOWN after;
		/// one let go is RELEASE in its first frame and UP after.
		/// </summary>
		private static T step<T>(bool down, T state, T up, T press, T held, T release) where T : struct
		{
			bool wasDown = state.Equals(press) || state.Equals(held);
			if (down) return wasDown ? held : press;
			return wasDown ? release : up;
		}

		public void collect()
		{
			for (int i = 0; i < MOUSE_BUTTONS; ++i)
			{
				bool down = i < ENGINE_MOUSE_BUTTONS && Input.GetMouseButton(i);
				buttons[i] = step(down, buttons[i], cuiMouseEvent.MouseState.UP, cuiMouseEvent.MouseState.PRESS, cuiMouseEvent.MouseState.DOWN, cuiMouseEvent.MouseState.RELEASE);
			}
			for (int i = 0; i < keys.Count; ++i)
			{
				bool down = unityKeys[i] != KeyCode.None && Input.GetKey(unityKeys[i]);
				keys[i] = step(down, keys[i], cuiKeyEvent.KeyState.UP, cuiKeyEvent.KeyState.PRESS, cuiKeyEvent.KeyState.DOWN, cuiKeyEvent.KeyState.RELEASE);
			}
			rawKeyStroke = Input.inputString != null ? Input.inputString : string.Empty;
			UnityEngine.Vector3 mouse = Input.mousePosition;
			mousePos = new Vector2i(mouse.x, mouse.y);

			touches = new Dictionary<int, cuiTouchEvent>();
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				touches[touch.fingerId] = new cuiTouchEvent(touch.fingerId, new Vector2f(touch.position.x, touch.position.y), toTouchState(touch.phase));
			}
		}

		private static cuiTouchEvent.TouchState toTouchState(TouchPhase phase)
		{
			switch (phase)
			{
				case TouchPhase.Began: return cuiTouchEvent.TouchState.BEGAN;
				case TouchPhase.Moved: return cuiTouchEvent.TouchState.MOVED;
				case TouchPhase.Stationary: return cuiTouchEvent.TouchState.STATIONARY;
				case TouchPhase.Ended: return cuiTouchEvent.TouchState.ENDED;
				case TouchPhase.Canceled: return cuiTouchEvent.TouchState.CANCELED;
				default: return cuiTouchEvent.TouchState.ERROR;
			}
		}

		public List<cuiKeyEvent.KeyState> getKeyEvents()
		{
			return new List<cuiKeyEvent.KeyState>(keys);
		}

		public List<cuiMouseEvent.MouseState> getMouseEvents()
		{
			return new List<cuiMouseEvent.MouseState>(buttons);
		}

		public string getRawKeyStroke()
		{
			return rawKeyStroke;
		}

		/// <summary>
		/// The mouse in the viewport's castle space (y down); engine pixels without a viewport.
		/// </summary>
		public Vector2i getMousePos(cuiViewport viewport)
		{
			if (viewport == null) return mousePos;
			return viewport.transformUnityInputToCastleSpace(mousePos);
		}

		/// <summary>
		/// The touches of the last collect, in castle space when a viewport is given.
		/// </summary>
		public cuiTouchGroupEvent getTouchEvents()
		{
			cuiViewport viewport = null;
			cuiWindowManager_Unity mgr = cuiWindowManager_Unity.get();
			if (mgr != null) viewport = mgr.Viewport;
			Dictionary<int, cuiTouchEvent> result = new Dictionary<int, cuiTouchEvent>();
			foreach (KeyValuePair<int, cuiTouchEvent> pair in touches)
			{
				cuiTouchEvent touch = new cuiTouchEvent(pair.Value);
				if (viewport != null)
				{
					Vector2i p = viewport.transformUnityInputToCastleSpace(new Vector2i(touch.Pos));
					touch.Pos = new Vector2f(p);
				}
				result[pair.Key] = touch;
			}
			return new cuiTouchGroupEvent(result);
		}
	}
}
