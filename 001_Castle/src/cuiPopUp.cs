/*
 * Provides a pop-up window that grows into view and shrinks away through two style animations: one
 * drives the box itself, the other drives the first label found inside its first sub-window.
 * Instances come only from the static makePopUp factories, which also create both animations that
 * the show and hide methods reuse. A name-keyed factory registration lets other code build pop-ups
 * through those factories. The SetShowEvent and SetHideEvent overloads look up a named event on
 * another object by reflection and attach a handler that runs the animation once and then detaches
 * itself, so a window, button, radio table or timer event can open or close the pop-up.
 */
using System.Collections.Generic;
using System.Reflection;

using Castle.Units;
using Castle.Utilities;

using UnityEngine;

namespace Castle
{
	public class cuiPopUp: cuiWindow_Unity3D
	{
		private enum eAnimationDir{ up, down, left, right, center }
		private eAnimationDir animationDir;
		
		/// <summary>
		/// Animates the pop-up's own position, size and visibility; every show and hide clears its
		/// keys before adding new ones, so earlier keys never mix in.
		/// </summary>
		private cuiStylerAnimation animBox;
		/// <summary>
		/// Animates the label inside SubWindows[0]; only the three-argument AnimateShow gives it
		/// keys, while AnimateHide just hides its target.
		/// </summary>
		private cuiStylerAnimation animText;
		
		/// <summary>
		/// Cached factory delegate, created once so repeated registrations hand the factory the
		/// same delegate instance.
		/// </summary>
		private static cuiFactory.MakeWindowType et = null;
		/// <summary>
		/// Protected, so instances come from makePopUp; the show and hide methods rely on the
		/// animations those factories create.
		/// </summary>
		protected cuiPopUp (cuiWindow parent, string name) : base (parent, name)
		{
		}
		
		/// <summary>
		/// Registers makePopUp with the factory under the type name "cuiPopUp".
		/// </summary>
		public static void registerFactoryMethod()
		{
			string s = "cuiPopUp";
			if(cuiPopUp.et == null)
			{
				cuiPopUp.et = new cuiFactory.MakeWindowType(cuiPopUp.makePopUp);
			}
			cuiFactory.addMakeTypeFunction(s, cuiPopUp.et);
		}
		
		/// <summary>
		/// Builds a pop-up from an attribute list and gives both animations speed 5; unlike the
		/// resource overload it does not set Show to false.
		/// </summary>
		public static cuiPopUp makePopUp(string name = "", List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
		{
			cuiPopUp cuiPopUp = new cuiPopUp(parent, name);
			cuiPopUp.setWindowDataAttributes (attributes);
			cuiPopUp.animBox = new cuiStylerAnimation ();
			cuiPopUp.animBox.Speed = 5f;
			cuiPopUp.animText = new cuiStylerAnimation();
			cuiPopUp.animText.Speed = 5f;
			return cuiPopUp;
		}
		
		/// <summary>
		/// Loads an XML layout from resourcePath and makes its top window a child of the new
		/// pop-up; AnimateShow and AnimateHide look for the label in SubWindows[0]. The pop-up
		/// starts hidden until an animation shows it.
		/// </summary>
		public static cuiPopUp makePopUp(string name = "", string resourcePath = "", List<cuiWindowDataType> children = null, cuiWindow parent = null)
		{
			cuiPopUp cuiPopUp = new cuiPopUp(parent, name);
			cuiLayoutReader_XML cuiLayoutReader_XML = new cuiLayoutReader_XML ();
			cuiLayoutReader_XML.loadFromResource(resourcePath, null);
			cuiLayoutReader_XML.getTopWindow().Parent = cuiPopUp;
			
			cuiPopUp.animBox = new cuiStylerAnimation ();
			cuiPopUp.animBox.Speed = 5f;
			cuiPopUp.animText = new cuiStylerAnimation();
			cuiPopUp.animText.Speed = 5f;
			cuiPopUp.Show = false;
			return cuiPopUp;
		}
		
		/// <summary>
		/// Replays the show animation at the current RelativePos and RelativeSize. Key 0 starts
		/// 0.188 further along x with size 0.01 by 0.01, and key 1 ends at the current place and
		/// size, so the box grows and slides into position.
		/// </summary>
		public void AnimateShow()
		{
			this.animBox.clearAllKeys();
			this.animBox.Target = this;
			this.animBox.Speed = 5f;
			this.animBox.addRelativeKey(0f, true, RelativePos + new Vector2f(0.188,0), new Vector2f(0.01,0.01), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			this.animBox.addRelativeKey(1f, true, RelativePos, RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			this.animBox.apply();
		}
		
		/// <summary>
		/// Assigns newPos and newSize before building keys, so both keys read the new values; e.g.
		/// newPos (0.125,0.225) gives a start key at (0.313,0.225). The label is then keyed to a
		/// fixed relative place (0.03,0.07) and size (0.95,1), with the second argument going from
		/// false to true, and its text is set last.
		/// </summary>
		public void AnimateShow(Vector2f newPos, Vector2f newSize, dtTextInterface text)
		{
			RelativePos = newPos;
			RelativeSize = newSize;
			this.animBox.clearAllKeys();
			this.animBox.Target = this;
			this.animBox.Speed = 5f;
			this.animBox.addRelativeKey(0f, true, RelativePos + new Vector2f(0.188,0), new Vector2f(0.01,0.01), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			this.animBox.addRelativeKey(1f, true, RelativePos, RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			this.animBox.apply();
			
			this.animText.clearAllKeys();
			this.animText.Target = SubWindows[0].getWindowByType(typeof(cuiLabel_Unity3D));
			this.animText.Speed = 5f;
			this.animText.addRelativeKey (0f, false, new Vector2f(0.03f,0.07f), new Vector2f(0.95f,1f), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			this.animText.addRelativeKey (1f, true, new Vector2f(0.03f,0.07f), new Vector2f(0.95f,1f), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			this.animText.apply();
			((cuiLabel_Unity3D)SubWindows[0].getWindowByType(typeof(cuiLabel_Unity3D))).Text = text;
		}

		/// <summary>
		/// Reverses the show animation: it starts from the current place, size and Show state and
		/// ends at the shrunk, shifted key with false. The label is hidden at once instead of
		/// animated, so its text disappears before the box finishes shrinking.
		/// </summary>
		public void AnimateHide()
		{
			this.animBox.clearAllKeys();
			this.animBox.Target = this;
			this.animBox.Speed = 5f;
			this.animBox.addRelativeKey(0f, Show, RelativePos, RelativeSize, cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			this.animBox.addRelativeKey(1f, false, RelativePos + new Vector2f(0.188,0), new Vector2f(0.01,0.01), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
			this.animBox.apply();

			this.animText.Target = SubWindows [0].getWindowByType (typeof(cuiLabel_Unity3D));
			this.animText.Target.Show = false;

		}

		/// <summary>
		/// Returns a position above the target, given as a fraction of the screen. Example: target
		/// at (100,300) with size (200,40), pop-up size (150,100), screen 1000x800. The center is
		/// (200,320), so x = (200-75)/1000 = 0.125 and y = (320-20-100-20)/800 = 0.225.
		/// </summary>
		Vector2f CalcPos(cuiWindow target, Vector2f newSize)
		{
			// Dividing by ScreenSize turns the integer screen coordinates below into the
			// fractional form that AnimateShow assigns to RelativePos.
			Vector2i screensize = WindowManager.Viewport.ScreenSize;

			Vector2i targetCenters = target.ScreenPos + target.Size/2;

			float up = 0;
			float down = 0;
			float left = 0;
			float right = 0;

			// Only up is ever assigned, so the above-placement branch runs whenever the target's
			// ScreenPos.y is greater than 0; a target at y 0 or less gets (0,0).
			up = target.ScreenPos.y;

			if(up > down && up > left && up > right)
			{
				float x = (targetCenters.x - Size.x/2f)/screensize.x;
				// Half the target height is subtracted from its center to reach its top edge, then
				// the pop-up height and a gap of one fifth of that height.
				float y = (targetCenters.y - target.Size.y/2f - Size.y - Size.y/5f)/screensize.y;
				return new Vector2f(x,y);
			}

			return new Vector2f (0, 0);
		}

		/// <summary>
		/// Waits for a named timer event, then places the pop-up above target via CalcPos and shows
		/// it with text. The handler is assigned to the OnWindowUpdate parameter before being
		/// added, and the delegate captures that variable, so its RemoveShowEvent call removes
		/// exactly this handler and it runs once. Any delegate passed in is overwritten. GetEvent
		/// returns null when the runtime type has no public event of that name, so nameOfEvent must
		/// name one of type Defines.OnWindowUpdate.
		/// </summary>
		public void SetShowEvent(cuiWindow target, dtTextInterface text, Vector2f newSize, SimpleMainThreadTimer objWithEvent, string nameOfEvent, Defines.OnWindowUpdate OnWindowUpdate)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);

			OnWindowUpdate = delegate() {	
				AnimateShow (CalcPos (target, newSize), newSize, text);
				RemoveShowEvent (objWithEvent, nameOfEvent, OnWindowUpdate);
			};
			
			info.AddEventHandler(objWithEvent, OnWindowUpdate);
		}
		/// <summary>
		/// Same one-shot pattern, with a fixed relative position instead of CalcPos.
		/// </summary>
		public void SetShowEvent(Vector2f relativePos, dtTextInterface text, Vector2f newSize, SimpleMainThreadTimer objWithEvent, string nameOfEvent, Defines.OnWindowUpdate OnWindowUpdate)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			
			OnWindowUpdate = delegate() {	
				AnimateShow (relativePos, newSize, text);
				RemoveShowEvent (objWithEvent, nameOfEvent, OnWindowUpdate);
			};
			
			info.AddEventHandler(objWithEvent, OnWindowUpdate);
		}
		/// <summary>
		/// Needs the same delegate instance that was added; a different delegate with the same body
		/// removes nothing.
		/// </summary>
		public void RemoveShowEvent(SimpleMainThreadTimer objWithEvent, string nameOfEvent, Defines.OnWindowUpdate OnWindowUpdate)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			info.RemoveEventHandler(objWithEvent, OnWindowUpdate);
		}
		/// <summary>
		/// One-shot show on a window event of type Defines.OnWindowShow; visSubject and visible are
		/// not read, so any raise shows the pop-up, including one reporting the target becoming
		/// hidden.
		/// </summary>
		public void SetShowEvent(Vector2f relativePos, dtTextInterface text, Vector2f newSize, cuiWindow objWithEvent, string nameOfEvent, Defines.OnWindowShow OnTargetShow)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			
			OnTargetShow = delegate(cuiWindow visSubject, bool visible) {	
				AnimateShow (relativePos, newSize, text);
				RemoveShowEvent (objWithEvent, nameOfEvent, OnTargetShow);
			};
			
			info.AddEventHandler(objWithEvent, OnTargetShow);
		}
		public void RemoveShowEvent(cuiWindow objWithEvent, string nameOfEvent, Defines.OnWindowShow OnTargetShow)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			info.RemoveEventHandler(objWithEvent, OnTargetShow);
		}

		/// <summary>
		/// Shows the pop-up on the first raise of a button event, then detaches; the button
		/// argument is not read.
		/// </summary>
		public void SetShowEvent(Vector2f relativePos, dtTextInterface text, Vector2f newSize, cuiButton objWithEvent, string nameOfEvent, Defines.OnButtonEvent OnButton)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			
			OnButton = delegate(cuiButton button) {	
				AnimateShow (relativePos, newSize, text);
				RemoveShowEvent (objWithEvent, nameOfEvent, OnButton);
			};
			
			info.AddEventHandler(objWithEvent, OnButton);
		}
		public void RemoveShowEvent(cuiButton objWithEvent, string nameOfEvent, Defines.OnButtonEvent OnButton)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			info.RemoveEventHandler(objWithEvent, OnButton);
		}

		/// <summary>
		/// Shows the pop-up on the first raise of a radio table event; group, button and index are
		/// not read.
		/// </summary>
		public void SetShowEvent(Vector2f relativePos, dtTextInterface text, Vector2f newSize, cuiRadioButtonTable objWithEvent, string nameOfEvent, Defines.OnRadioButtonEvent OnButton)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			
			OnButton = delegate(cuiRadioButtonGroupInterface group, cuiRadioButton button, int index) {	
				AnimateShow (relativePos, newSize, text);
				RemoveShowEvent (objWithEvent, nameOfEvent, OnButton);
			};
			
			info.AddEventHandler(objWithEvent, OnButton);
		}
		public void RemoveShowEvent(cuiRadioButtonTable objWithEvent, string nameOfEvent, Defines.OnRadioButtonEvent OnButton)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			info.RemoveEventHandler(objWithEvent, OnButton);
		}
		
		/// <summary>
		/// Accepts any object; the compiler picks this overload when no other overload matches both
		/// the static type of objWithEvent and the delegate type. The event must still be of type
		/// Defines.OnWindowUpdate. The object is logged first.
		/// </summary>
		public void SetShowEvent(Vector2f relativePos, dtTextInterface text, Vector2f newSize, object objWithEvent, string nameOfEvent, Defines.OnWindowUpdate OnUpdate)
		{
			Debug.Log (objWithEvent);
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			
			OnUpdate = delegate() {	
				AnimateShow (relativePos, newSize, text);
				RemoveShowEvent (objWithEvent, nameOfEvent, OnUpdate);
			};
			
			info.AddEventHandler(objWithEvent, OnUpdate);
		}
		public void RemoveShowEvent(object objWithEvent, string nameOfEvent, Defines.OnWindowUpdate OnUpdate)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			info.RemoveEventHandler(objWithEvent, OnUpdate);
		}

		/// <summary>
		/// Hides the pop-up on the first raise of a window's show-typed event, whatever visibility
		/// it reports, then detaches.
		/// </summary>
		public void SetHideEvent(cuiWindow objWithEvent, string nameOfEvent, Defines.OnWindowShow OnTargetShow)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			Debug.Log (info);
			
			OnTargetShow = delegate(cuiWindow visSubject, bool visible) {	
				AnimateHide ();
				RemoveHideEvent (objWithEvent, nameOfEvent, OnTargetShow);
			};
			
			info.AddEventHandler(objWithEvent, OnTargetShow);
		}
		public void RemoveHideEvent(cuiWindow objWithEvent, string nameOfEvent, Defines.OnWindowShow OnTargetShow)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			info.RemoveEventHandler(objWithEvent, OnTargetShow);
		}

		/// <summary>
		/// Hides the pop-up on the first raise of a button event, then detaches.
		/// </summary>
		public void SetHideEvent(cuiButton objWithEvent, string nameOfEvent, Defines.OnButtonEvent OnButton)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			Debug.Log (info);
			
			OnButton = delegate(cuiButton button) {	
				AnimateHide ();
				RemoveHideEvent (objWithEvent, nameOfEvent, OnButton);
			};
			
			info.AddEventHandler(objWithEvent, OnButton);
		}

		public void RemoveHideEvent(cuiButton objWithEvent, string nameOfEvent, Defines.OnButtonEvent OnButton)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			info.RemoveEventHandler(objWithEvent, OnButton);
		}

		/// <summary>
		/// Hides the pop-up on the first raise of a radio table event, then detaches.
		/// </summary>
		public void SetHideEvent(cuiRadioButtonTable objWithEvent, string nameOfEvent, Defines.OnRadioButtonEvent OnButton)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			Debug.Log (info);
			
			OnButton = delegate(cuiRadioButtonGroupInterface group, cuiRadioButton button, int index) {	
				AnimateHide ();
				RemoveHideEvent (objWithEvent, nameOfEvent, OnButton);
			};
			
			info.AddEventHandler(objWithEvent, OnButton);
		}
		public void RemoveHideEvent(cuiRadioButtonTable objWithEvent, string nameOfEvent, Defines.OnRadioButtonEvent OnButton)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			info.RemoveEventHandler(objWithEvent, OnButton);
		}
		
		/// <summary>
		/// Hides the pop-up on the first raise of a Defines.BasicWindowDelegate event; sender is
		/// not read.
		/// </summary>
		public void SetHideEvent(cuiWindow objWithEvent, string nameOfEvent, Defines.BasicWindowDelegate BasicWindowDelegate)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			Debug.Log (info);
			
			BasicWindowDelegate = delegate(cuiWindow sender) {	
				AnimateHide ();
				RemoveHideEvent (objWithEvent, nameOfEvent, BasicWindowDelegate);};
			
			info.AddEventHandler(objWithEvent, BasicWindowDelegate);
		}
		public void RemoveHideEvent(cuiWindow objWithEvent, string nameOfEvent, Defines.BasicWindowDelegate BasicWindowDelegate)
		{
			EventInfo info = objWithEvent.GetType().GetEvent(nameOfEvent);
			info.RemoveEventHandler(objWithEvent, BasicWindowDelegate);
		}

		/// <summary>
		/// Attaches one shared delegate to the same-named event on every table. Whichever table
		/// fires first hides the pop-up, and the handler is then removed from all tables, not just
		/// the sender. An empty array attaches nothing.
		/// </summary>
		public void SetHideEvents(cuiRadioButtonTable[] objsWithEvents, string nameOfEvent, Defines.OnRadioButtonEvent OnButton)
		{
			EventInfo [] infos = new EventInfo[objsWithEvents.Length];
			
			OnButton = delegate(cuiRadioButtonGroupInterface group, cuiRadioButton button, int index) {	
				AnimateHide ();
				RemoveHideEvents (objsWithEvents, nameOfEvent, OnButton);
			};
			
			for(int i=0; i<infos.Length; ++i)
			{
				infos [i] = objsWithEvents [i].GetType ().GetEvent (nameOfEvent);
				Debug.Log (infos [i]);
				
				infos [i].AddEventHandler (objsWithEvents [i], OnButton);
			}
		}
		/// <summary>
		/// Looks each event up again by name and removes the shared delegate from each table in
		/// turn.
		/// </summary>
		public void RemoveHideEvents(cuiRadioButtonTable[] objsWithEvents, string nameOfEvent, Defines.OnRadioButtonEvent OnButton)
		{
			EventInfo [] infos = new EventInfo[objsWithEvents.Length];

			for(int i=0; i<infos.Length; ++i)
			{
				infos[i] = objsWithEvents[i].GetType().GetEvent(nameOfEvent);
				infos[i].RemoveEventHandler(objsWithEvents[i], OnButton);
			}

		}
		
		/// <summary>
		/// Returns a new empty list on each call, so the pop-up reports no attributes of its own.
		/// </summary>
		public override List<cuiAttributePair> getWindowDataAttributes()
		{
			return new List<cuiAttributePair>();
		}
	}
}
