using System;
using System.Linq;
using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

namespace Castle
{
	/// <summary>
	/// Buffers editor GUI events and turns them, once per update, into per-key and per-button
	/// PRESS, DOWN, RELEASE and UP states.
	/// </summary>
	public class cuiInputCollector_UnityEditor : cuiInputCollector
	{
		List<Event> unityMouseEvent = new List<Event>();
		List<Event> unityKeyEvent = new List<Event>();

		/// <summary>
		/// Capacity 6 sets the number of mouse buttons tracked; the constructor fills that many UP
		/// states.
		/// </summary>
		List<cuiMouseEvent.MouseState> buttons = new List<cuiMouseEvent.MouseState>(6);
		List<cuiKeyEvent.KeyState> keys = new List<cuiKeyEvent.KeyState>();

		/**
		 * The input out of cuiMouseEvent might be smaller than buttons or keys. default value is UP
		 */
		cuiKeyEvent keyEvent;
		cuiMouseEvent_Editor mouseEvent;

		cuiViewport viewport;

		public cuiInputCollector_UnityEditor(cuiViewport viewport)
		{
			this.viewport = viewport;
			// Uses Capacity, not Count, because the list starts empty; this yields six UP entries.
			for(int i=0; i<buttons.Capacity; i++)buttons.Add(cuiMouseEvent.MouseState.UP);

			var enums = System.Enum.GetValues(typeof(Defines.Keycode));
			keyCodeValues = new Defines.Keycode[enums.Length];
			System.Array.Copy(enums,keyCodeValues,enums.Length);
			// Key state index follows enum order, and updateKey indexes keys by the enum's int
			// value, so the two agree only while the enum values run 0, 1, 2... in order.
			foreach(var val in keyCodeValues)
			{
				keys.Add(cuiKeyEvent.KeyState.UP);
				// keyMap and keyCodeValues are static, so every instance rewrites the same shared
				// table.
				keyMap[Defines.ToUnityKeyCode(val)] = val;
			}
			keyEvent = new cuiKeyEvent(keys, string.Empty);
			mouseEvent = new cuiMouseEvent_Editor(buttons, new Vector2i(0,0));

		}

		public void addUnityEvent(Event ev)
		{
			// Events are copied, because the GUI event is reused between calls.
			if(ev.isKey)unityKeyEvent.Add(new Event(ev));
			if(ev.isMouse)unityMouseEvent.Add(new Event(ev));
		}

		static Dictionary<KeyCode, Defines.Keycode> keyMap = new Dictionary<KeyCode, Defines.Keycode>();
		static Defines.Keycode[] keyCodeValues;

		public void collect()
		{
		}

		public void collectOnGUIEvent(cuiViewport viewport)
		{
			// Key events are always kept; mouse events only when their y lies inside the viewport
			// region.
			if(Event.current.isKey)unityKeyEvent.Add(new Event(Event.current));

			// mouse position is range checked for now, could check in the cuiMouseEvents, or better design is to
			// send an opengl stencil away right here, and check bounds to see if at any rate an opengl fragment had
			// touched this window.
			if(Event.current.isMouse)
			{
				// checking the castle w*h from gui w*h is a valid check, we are not in a secondary frustum etc...
				if(viewport.ViewportRegion.y <= Event.current.mousePosition.y && Event.current.mousePosition.y <= viewport.ViewportRegion.y + viewport.ViewportRegion.height)
					unityMouseEvent.Add(new Event(Event.current));
			}
		}

		// mouse events need to have their location compared
		// against the viewport offset, since they are in
		// screen coordinate space. Key events are just held.
		private Event handleMouseEventViewportOffset(Event unmodifiedEvent, cuiViewport viewport)
		{
			var modifiedEvent = new Event(unmodifiedEvent);
			// Turns a screen-space editor position into coordinates relative to the viewport.
			Vector2i v = viewport.transformUnityWindowToCastleSpace(new Vector2i(unmodifiedEvent.mousePosition.x, unmodifiedEvent.mousePosition.y));
			modifiedEvent.mousePosition = new Vector2(v.x , v.y);
			return modifiedEvent;
		}
		
		public void update()
		{
			// Each buffer is emptied right after conversion, so an event counts in one update
			// only.
			this.keyEvent = makeKeyEvent(unityKeyEvent,this.keyEvent);
			unityKeyEvent.Clear();
			this.mouseEvent = makeMouseEvent(unityMouseEvent,this.mouseEvent);
			unityMouseEvent.Clear();
		}

		public void clearUnityEvents()
		{
			unityKeyEvent.Clear();
			unityMouseEvent.Clear();
		}
		
		/** Getters for UI */
		public List<cuiKeyEvent.KeyState> getKeyEvents()
		{
			if(keyEvent != null) return keyEvent.getKeyStates();
			// Falls back to the live key list when no key event has been made.
			return keys;
		}
		
		public string getRawKeyStroke()
		{
			if(keyEvent != null) return keyEvent.ToString();
			return string.Empty;
		}
		
		public List<cuiMouseEvent.MouseState> getMouseEvents()
		{
			if(mouseEvent != null) return mouseEvent.getButtonState();
			return buttons; //generic array of UPs.
		}
		
		public Vector2i getMousePos(cuiViewport viewport)
		{
			if(mouseEvent != null) return mouseEvent.Pos;
			return new Vector2i(0,0);	//defaults to 0,0
		}
		
		public cuiTouchGroupEvent getTouchEvents()
		{
			return new cuiTouchGroupEvent((Dictionary<int, cuiTouchEvent>)null);
		}
		
		// Make Events
		private cuiMouseEvent_Editor makeMouseEvent(List<Event> eves, cuiMouseEvent_Editor prev = null)
		{			
			// Begin Mouse Events
			var button = new List<cuiMouseEvent.MouseState>(6);
			
			// initialize mouse buttons
			for(int k = 0; k < 6; k++)
			{
				// PRESS and RELEASE last only one update: they settle to DOWN and UP before new
				// events apply.
				if(prev != null)
				{
					button.Add(prev.button(k));
					if(prev.isButton(k, cuiMouseEvent.MouseState.RELEASE)) button[k] = cuiMouseEvent.MouseState.UP;
					if(prev.isButton(k, cuiMouseEvent.MouseState.PRESS)) button[k] = cuiMouseEvent.MouseState.DOWN;
				}
				else
				{
					button.Add(cuiMouseEvent.MouseState.UP);
				}
			}
			
			Vector2i xyCast = prev.Pos;
			Vector2i rawXyCast = prev.RawPos;
			// Adjust for each event
			foreach(var ev in eves)
			{
				var modifiedMouseEvent = handleMouseEventViewportOffset(ev,viewport);

				// these are now viewport relative box locations
				if(modifiedMouseEvent.isMouse)
				{
					var oldState = button[modifiedMouseEvent.button];
					if(modifiedMouseEvent.type == EventType.MouseUp)
					{
						if(prev != null && (oldState == cuiMouseEvent.MouseState.DOWN || oldState == cuiMouseEvent.MouseState.PRESS)) button[modifiedMouseEvent.button] = cuiMouseEvent.MouseState.RELEASE;
						else button[modifiedMouseEvent.button] = cuiMouseEvent.MouseState.UP;
					}
					else if(modifiedMouseEvent.type == EventType.MouseDown)
					{
						if(prev != null && (oldState == cuiMouseEvent.MouseState.UP || oldState == cuiMouseEvent.MouseState.RELEASE)) button[modifiedMouseEvent.button] = cuiMouseEvent.MouseState.PRESS;
						else button[modifiedMouseEvent.button] = cuiMouseEvent.MouseState.DOWN;
					}
					
					// update mouse
					xyCast = new Vector2i(modifiedMouseEvent.mousePosition.x, modifiedMouseEvent.mousePosition.y);
					{
						var knd = ev.mousePosition;
						// Raw position keeps the unconverted editor coordinates next to the
						// viewport-relative one.
						rawXyCast = new Vector2i(knd.x,ev.mousePosition.y);
					}
				}
			}
			
			return new cuiMouseEvent_Editor(button, xyCast, rawXyCast);
			
		}

		private cuiKeyEvent makeKeyEvent(List<Event> eves, cuiKeyEvent prev = null)
		{
			// Key Events
			for(int k = 0; k < keys.Count; k++)
			{
				// Key transitions from the last update settle first, so a key held with no new
				// event reads DOWN, not PRESS.
				if(keys[k] == cuiKeyEvent.KeyState.PRESS) keys[k] = cuiKeyEvent.KeyState.DOWN;
				if(keys[k] == cuiKeyEvent.KeyState.RELEASE) keys[k] = cuiKeyEvent.KeyState.UP;
			}
			
			string keyStr = string.Empty;
			
			bool shiftOn = false;
			foreach(var m in eves)
			{
				if(m.isKey && keyMap.ContainsKey(m.keyCode))
				{
					updateKey(keyMap[m.keyCode], m.type == EventType.KeyDown);
					// Shift is taken from the modifier flags of this update's key events; with no
					// key events it reads as released.
					shiftOn |= m.shift;
					keyStr += m.character.ToString();
				}
			}
			
			// both shift keys are one event
			if(shiftOn) Debug.Log("shift down");
			// Both shift entries are set from one flag, since the event gives no left or right
			// side.
			updateKey(Defines.Keycode.SHIFT_LEFT, shiftOn);
			updateKey(Defines.Keycode.SHIFT_RIGHT, shiftOn);
			

			return new cuiKeyEvent(keys, keyStr);
		}

		protected void updateKey(Defines.Keycode code, bool down)
		{
			int j = (int)code;

			try
			{

				// An enum value past the end of keys throws here and is logged, leaving the key
				// state untouched.
				cuiKeyEvent.KeyState state = keys[j];

				// if key is not down.
				if(!down)
				{             
					if(state == cuiKeyEvent.KeyState.DOWN)
					{
						keys[j] = cuiKeyEvent.KeyState.RELEASE;
					}
					else if(state == cuiKeyEvent.KeyState.PRESS)
					{
						keys[j] = cuiKeyEvent.KeyState.RELEASE;
					}
					else if(state == cuiKeyEvent.KeyState.RELEASE)
					{
						keys[j] = cuiKeyEvent.KeyState.UP;
					}
				}
				// if key is down
				else if(down)
				{
					// if key was pressed and is down, then state is down
					if(state == cuiKeyEvent.KeyState.PRESS)
					{
						keys[j] = cuiKeyEvent.KeyState.DOWN;
					}
						// if state was released, change to press
					else if(state == cuiKeyEvent.KeyState.RELEASE)
					{
						keys[j] = cuiKeyEvent.KeyState.PRESS;
					}
						// if state was up, change to press
					else if(state == cuiKeyEvent.KeyState.UP)
					{
						keys[j] = cuiKeyEvent.KeyState.PRESS;
					}
				}
			}
			catch(Exception e)
			{
				Debug.Log("keys.count: " + keys.Count + " index: " + j + " " + e.Message);
			}
		}
	}


}
