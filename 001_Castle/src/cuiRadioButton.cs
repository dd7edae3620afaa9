/*
 * A toggle button. Activation flips it from any state other than Depressed into Depressed, and a
 * second activation returns it to Normal. Every state change records the previous state so isDown
 * can treat Hover right after Depressed as still down. Each transition first asks
 * ValidateNextStateSource, which by default refuses whenever ReadOnly is set. The factories choose
 * a concrete subclass from Defines.UseCastleImpl. Mouse and touch handlers pick between clicked
 * and released. Hover hooks are emptied so hovering never changes state. ReadOnly, ShowValueLabel
 * and ActivationStyle round-trip through window attributes.
 */
using System;
using System.Collections.Generic;
using Castle.Generics;
using Castle.Units;
using UnityEngine;

namespace Castle
{
	/// <summary>
	/// Hint: this is a baseclass - do not use 
	/// </summary>
	public class cuiRadioButton:cuiButton
	{
		/// <summary>
		/// The <see cref="cuiRadioButtonGroup"/> to which this cuiRadioButton belongs.
		/// </summary>
		protected cuiRadioButtonGroupInterface radioButtonGroup = null;
		public cuiRadioButtonGroupInterface RadioButtonGroup { get { return radioButtonGroup; } set { radioButtonGroup = value; } }
		
		
		public override cuiButton.ButtonState State
		{
			get
			{ 
				return base.State;
			}
			set
			{
				// Setting the same state again leaves previousState alone, so it always holds the
				// last distinct state.
				if (State != value)
				{
					// only save state on an actual change
					previousState = State;
				}
				base.State = value;
			}
		}
		
		// allow to track previous Depressed state 
		protected cuiButton.ButtonState previousState = ButtonState.Normal;
		public cuiButton.ButtonState PreviousState { get { return previousState; } }
		
		
		public bool isDown()  // simple way to detect state
		{
			// For example, after Normal→Depressed→Hover, this still returns true because
			// PreviousState is Depressed.
			return (State == cuiButton.ButtonState.Depressed || (PreviousState == ButtonState.Depressed && State == ButtonState.Hover));
		}
		
		/// <summary>
		/// Left null, the ValidateNextStateSource getter falls back to autovalidate.
		/// </summary>
		protected Defines.ValidateRadioStateSource validateNextStateSource = null;
		
		// provides the ability to pass in an alternative to the autovalidate(), otherwise pass in nothing and it is used
		public Defines.ValidateRadioStateSource ValidateNextStateSource { get { if (validateNextStateSource == null) { return autovalidate; } else { return validateNextStateSource; } } set { validateNextStateSource = value; } }

		//
		// constructors
		//
		
		protected cuiRadioButton (cuiWindow parent, string name) : base(parent, name)
		{
		}
		
		protected cuiRadioButton(cuiWindow parent, string val, string name) : base(parent, val, name)
		{
		}
		
		protected cuiRadioButton(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
		{
		}
		
		//convenience factories
		
		public static cuiRadioButton makeRadioButton(cuiWindow parent, string val="", string name="")
		{
			cuiRadioButton radioButton = null;
			// Returns null when the configured implementation is neither UNITY_GUI nor UNITY3D.
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY_GUI)
			{
				radioButton = cuiRadioButton_Unity.makeRadioButton_Unity(parent, val, name);
			}
			else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{
				radioButton = cuiRadioButton_Unity3D.makeRadioButton_Unity3D(parent, val, name);
			}
			return radioButton;
		}
		
		public static cuiRadioButton makeRadioButton(cuiWindow parent, dtTextInterface text, string name="" )
		{
			cuiRadioButton radioButton = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY_GUI)
			{
				radioButton = cuiRadioButton_Unity.makeRadioButton_Unity(parent, text, name);
			}
			else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{
				radioButton = cuiRadioButton_Unity3D.makeRadioButton_Unity3D(parent, text, name);
			}
			return radioButton;
		}
		
		/// <summary>
		/// Filler for RadioButton subclasses.
		/// </summary>
		public new void release(bool throwEvent = false)
		{
			// Disabled buttons ignore this. With throwEvent true, the change goes through
			// released(), with validation, sounds, delegate and focus. Otherwise the state is just
			// set to Normal with none of those.
			if (State != cuiButton.ButtonState.Disabled)
			{
				if (throwEvent)
					released();
				else
					gotoNormal();
			}
		}
		
		/// <summary>
		/// Filler for RadioButton subclasses.
		/// </summary>
		public new void click(bool throwEvent = false)
		{
			if (State != cuiButton.ButtonState.Disabled)
			{
				if (throwEvent)
					clicked();
				else
					gotoDepressed();
			}
		}
		
		/// <summary>
		/// Hint: Overriden so as to get visual depressed state
		/// </summary>
		protected override void clicked()
		{
			// Ignored when read-only, already depressed, or refused by the validator.
			if (!ReadOnly && State != cuiButton.ButtonState.Depressed &&
				ValidateNextStateSource(this, cuiButton.ButtonState.Depressed))
			{
				cmManager.get().addEvent (
					cmEvent.makeEvent(textValue.getUID(), cmEvent.EventClass.USER_ACTION, cmEvent.EventPriority.VERBOSE,
					  cmEvent.EventInstance.INSTANCE, "cuiRadioButton.clicked", Value, cmEvent.EventAccess.PUBLIC)
					 );
				// The exit sound plays for the old state before the change, and the enter sound
				// plays for the new state after the delegate has run.
				playSound (State,cuiButton.ButtonStateTransition.Exit);
				gotoDepressed();
			    sendOnClickDelegate();
				playSound (State,cuiButton.ButtonStateTransition.Enter);
				if (WindowManager != null)
					WindowManager.setWindowFocus (this);
			}
		}
		
		
		
		/// <summary>
		/// Sets the state to normal
		/// </summary>
		protected override void released()
		{
			// Mirrors clicked, but only a Depressed button can be released.
			if(!ReadOnly && State == ButtonState.Depressed && ValidateNextStateSource(this, ButtonState.Normal))
			{
				playSound (State,cuiButton.ButtonStateTransition.Exit);
				gotoNormal();
				sendOnReleaseDelegate();
				playSound (State,cuiButton.ButtonStateTransition.Enter);
				if (WindowManager != null)
					WindowManager.setWindowFocus (this);
			}
		}
		
		protected new void gotoDepressed()
		{
			State = cuiButton.ButtonState.Depressed;
		}
		
		protected new void gotoNormal()
		{
			State = cuiButton.ButtonState.Normal;
		}
		
		/// <summary>
		/// Hides the current graphic, then shows the one mapped to the new state. If the state's
		/// entry holds null, the Normal graphic is shown instead. If the state has no entry at all,
		/// nothing is shown and currentBackground keeps its old, now hidden, reference.
		/// </summary>
		protected override void updateGraphicByState()
		{
			if (currentBackground != null) 
				currentBackground.Show = false;
			cuiGraphicControl graphic = null;
			if (graphics.TryGetValue(State, out graphic))
			{
				if (graphic == null)
					graphics.TryGetValue(ButtonState.Normal, out graphic);
				if (graphic != null)
					graphic.Show = true;
				currentBackground = graphic;
			}
		}
		

        public cuiMouseEvent.MouseState ActivationStyle
        {
            get { return activationStyle; }
            set { activationStyle = value; }
        }
        /// <summary>
        /// With the default RELEASE, a mouse toggle happens when the button is let go, not when it
        /// is pressed.
        /// </summary>
        private cuiMouseEvent.MouseState activationStyle = cuiMouseEvent.MouseState.RELEASE;

        /// <summary>
        /// Left empty so the radio button never switches into or out of a hover look.
        /// </summary>
        protected override void enterHover()
        {
        }

        protected override void exitHover()
        {
        }

		//
		// WinEvent handling
		//
		
		protected override void onWindowShow (cuiWindow sender, bool goShow)
		{
			if (!goShow && State == cuiButton.ButtonState.Hover)
				this.exitHover ();
		}
		
		/// <summary>
		/// Default validator: allows every transition unless the button is read-only.
		/// </summary>
		private bool autovalidate(cuiRadioButton sender, cuiButton.ButtonState state)
		{
			return !ReadOnly;
		}
		
		protected override void receiveMouseInput (cuiMouseEvent mouseEvent)
		{
			if (State != cuiButton.ButtonState.Disabled)
			{
				if (containsScreenPos(mouseEvent.Pos))
				{
					// Compares the state of DetectMouseButton in this event with ActivationStyle.
					// Other events inside the window only reach the hover hook.
					if (mouseEvent.button(DetectMouseButton) == ActivationStyle)
					{
						if (!mouseEvent.Used)
						{
							// Any state other than Depressed, Hover included, leads to clicked; in
							// practice the release branch is reached only from Depressed.
							if (State != ButtonState.Depressed || (State == ButtonState.Hover && PreviousState == ButtonState.Normal))
								clicked();
							else if ((State == ButtonState.Depressed || (State == ButtonState.Hover && PreviousState == ButtonState.Depressed)))
								released();
							mouseEvent.use();
						}
					}
					else if (State != cuiButton.ButtonState.Hover)
						enterHover();
				}
				else if (State == cuiButton.ButtonState.Hover)
					exitHover();
			}
			else
			{
				// A disabled button still swallows unused presses inside its bounds, so they do
				// not reach other windows.
				if ( containsScreenPos(mouseEvent.Pos) && mouseEvent.button(DetectMouseButton) == cuiMouseEvent.MouseState.PRESS
					&& !mouseEvent.Used )
				{
					mouseEvent.use();
				}
			}
			// Focus on a plain button-0 press is given only if the toggle branch left the event
			// unused; clicked and released set focus themselves.
			if (!mouseEvent.Used && containsScreenPos (mouseEvent.Pos) 
			    && mouseEvent.isButton (0, cuiMouseEvent.MouseState.PRESS)
			    )
			{
				if (windowManager != null)
					windowManager.setWindowFocus (this);
			}
		}
		
		/// <summary>
		/// Works like receiveMouseInput, but any touch-down activates, whatever ActivationStyle
		/// holds.
		/// </summary>
		protected override void receiveTouchInput(cuiTouchEvent touchEvent)
		{
			if (State != cuiButton.ButtonState.Disabled)
			{
				if (containsScreenPos(new Vector2i(touchEvent.Pos)))
				{
					if (touchEvent.touchDown())
					{
						if (!touchEvent.Used)
						{
							if (State != ButtonState.Depressed || (State == ButtonState.Hover && PreviousState == ButtonState.Normal))
								clicked();
							else if ((State == ButtonState.Depressed || (State == ButtonState.Hover && PreviousState == ButtonState.Depressed)))
								released();
							touchEvent.use();
						}
					}
					else if (State != cuiButton.ButtonState.Hover)
						enterHover();
				}
				else if (State == cuiButton.ButtonState.Hover)
					exitHover();
			}
			else
			{
				if ( containsScreenPos(new Vector2i(touchEvent.Pos)) 
					&& touchEvent.touchDown()
					&& !touchEvent.Used )
				{
					touchEvent.use();
				}
			}
			// A touch that begins inside the window and is still unused moves focus here.
			if (!touchEvent.Used && containsScreenPos (new Vector2i(touchEvent.Pos)) 
			    && touchEvent.State == cuiTouchEvent.TouchState.BEGAN
			    )
			{
				if (windowManager != null)
					windowManager.setWindowFocus (this);
			}
		}

     #region Attributes
        public override List<cuiAttributePair> getWindowDataAttributes ()
        {
            List<cuiAttributePair> attributes = base.getWindowDataAttributes ();
			attributes.Add(cuiFactory.makeReadOnlyAttr(ReadOnly));
			attributes.Add(cuiFactory.makeShowValueLabelAttr(ShowValueLabel));
			// Written as the enum name, which setWindowDataAttributes parses back.
			attributes.Add(cuiFactory.makeAttr("ActivationStyle", ActivationStyle.ToString()));
            return attributes;
        }
		
		public override void setWindowDataAttributes (List<cuiAttributePair> attributes)
        {
			base.setWindowDataAttributes (attributes);
			cuiAttributePair attr = null;
			for (int i = 0; i < attributes.Count; ++i)
			{
				attr = attributes[i];

				switch (attr.Key)
				{
				case "ReadOnly":
				{
					ReadOnly = cuiFactory.parseBool(attr.Value);
					break;
				}
				case "ShowValueLabel":
				{
					ShowValueLabel = cuiFactory.parseBool(attr.Value);
					break;
				}
				case "ActivationStyle":
				{
					try
					{
						// Upper-casing lets "release" parse as RELEASE. A value that does not
						// parse sets ERROR instead of throwing.
						ActivationStyle = (cuiMouseEvent.MouseState)Enum.Parse(typeof(cuiMouseEvent.MouseState), attr.Value.ToUpper());
					}
					catch (Exception)
					{
						ActivationStyle = cuiMouseEvent.MouseState.ERROR;
					}
					break;
				}
				}
			}
		}
		private bool readOnly = false;
		public bool ReadOnly { get { return readOnly; } set { readOnly = value; } }

		private bool showValueLabel = false;
		public virtual bool ShowValueLabel { get { return showValueLabel; } set { showValueLabel = value; } }

		
		#endregion
	}
}
