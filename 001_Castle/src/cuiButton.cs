/*
 * A clickable UI control that tracks a ButtonState, shows a matching child graphic, plays
 * per-state enter and exit sounds and raises click, release and exit events. Mouse and touch input
 * arrive through receiveMouseInput and receiveTouchInput, which call clicked, released or exit.
 * Each of these plays the old state's exit sound, assigns State (which swaps the visible graphic
 * and raises OnStateChange), fires its delegates and then plays the new state's enter sound.
 * Instances come from makeButton, which picks a platform subclass from Defines.UseCastleImpl.
 * getWindowDataAttributes and setWindowDataAttributes write and read graphics, sounds, state,
 * message text and flags as key/value pairs.
 */
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Castle
{
	public class cuiButton : cuiTextControl, cuiGraphicControlInterface
	{
		private int detectMouseButton;
		private StateChangeDel stateChangeDel;
		/// <summary>
		/// Backing value for State; assign through State so the shown graphic and OnStateChange
		/// subscribers stay in step, though fontForState and enterFocused read the field directly.
		/// </summary>
		private ButtonState state;
		/// <summary>
		/// The one graphic currently shown; updateGraphicByState hides it before showing the next,
		/// so at most one state graphic is visible at a time.
		/// </summary>
		protected cuiGraphicControl currentBackground;
		/// <summary>
		/// Stored here and round-tripped as a lowercase "true"/"false" attribute by the
		/// serialization methods below.
		/// </summary>
		public bool textureAlphaIsClickable = true;
		/// <summary>
		/// init adds a null entry for every ButtonState, so the indexers in setGraphic and
		/// getBackgroundWindows find every key; a null value means no graphic for that state.
		/// </summary>
		protected Dictionary<ButtonState, cuiGraphicControl> graphics = new Dictionary<ButtonState, cuiGraphicControl> ();
		/// <summary>
		/// Starts empty, so getFont throws KeyNotFoundException for a state whose font was never
		/// set; fontForState falls back to base.Font instead.
		/// </summary>
		protected Dictionary<ButtonState, dtFontInterface> fonts = new Dictionary<ButtonState, dtFontInterface> ();
		/// <summary>
		/// Indexed by state and then transition; setSound creates the inner dictionary the first
		/// time a state gets a sound.
		/// </summary>
		protected Dictionary<ButtonState, Dictionary<ButtonStateTransition, casSound>> sounds = new Dictionary<ButtonState, Dictionary<ButtonStateTransition, casSound>> ();
		/// <summary>
		/// Records, per state, the path of the XML layout its graphic was loaded from, so
		/// makePathList writes that path back rather than the graphic's own ResourcePath.
		/// </summary>
		private Dictionary<ButtonState, string> isXml = new Dictionary<ButtonState, string> ();
		private dtTextInterface messageText;
		private Defines.SetDtTextDelegate onSetMessageDelegate;
		/// <summary>
		/// Static caches built on first read and shared by every button.
		/// </summary>
		private static List<ButtonState> _stateEnumList;
		private static List<string> _stateEnumStr;
		/// <summary>
		/// Filled on first read of SoundEnumList and kept afterwards, so sounds set later do not
		/// appear in it.
		/// </summary>
		private List<casSound> _soundEnumList;
		private List<string> _soundEnumStr;
		/// <summary>
		/// Defaults to false, while releaseSendsOnButtonAction defaults to true, so by default
		/// onButtonAction fires on release rather than on click.
		/// </summary>
		public bool clickSendsOnButtonAction;
		/// <summary>
		/// Static, so one subscription hears actions from every button instance.
		/// </summary>
		private static Defines.OnButtonActionEvent onButtonActionEvent;
		public ObservableEvent<cuiButton> onClickDelegate = new ObservableEvent<cuiButton> ();
		private ObservableEvent<cuiButton> _onReleaseDelegate = new ObservableEvent<cuiButton> ();
		private ObservableEvent<cuiButton> _onExitDelegate = new ObservableEvent<cuiButton> ();
		private ObservableEvent<cuiWindow> _onButtonReleaseEvent = new ObservableEvent<cuiWindow> ();
		public bool releaseSendsOnButtonAction = true;

		private Defines.OnButtonEvent onHoverEvent;
		private Defines.OnButtonEvent onFocusEvent;
		private Defines.OnButtonEvent onExitHoverEvent;

		#region Button States
		/// <summary>
		/// Each value is a key in graphics, fonts and sounds, and its name is the attribute key for
		/// that state's graphic path.
		/// </summary>
		public enum ButtonState
		{
			Normal,
			Hover,
			Depressed,
			Disabled,
			Focused,
			DetectionMask
		}
		/// <summary>
		/// Serialized together with a state as "State:Transition", for example "Hover:Enter".
		/// </summary>
		public enum ButtonStateTransition
		{
			Enter = 1,
			Exit
		}
		#endregion

		public delegate void StateChangeDel(cuiButton sender, ButtonState state);

		/// <summary>
		/// Every constructor runs init, so the graphics slots, the show handler and MessageText
		/// exist before any other member is used.
		/// </summary>
		protected cuiButton(cuiWindow parent, string name) : base(parent, name)
		{
			init ();
		}
		protected cuiButton(cuiWindow parent, string val, string name) : base(parent, val, name)
		{
			init ();
		}
		protected cuiButton(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
		{
			init ();
		}

		/// <summary>
		/// Returns null when UseCastleImpl is neither UNITY nor UNITY3D, so callers must check the
		/// result.
		/// </summary>
		public static cuiButton makeButton(cuiWindow parent)
		{
			cuiButton ret = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY) {
				ret = cuiButton_Unity.makeButton_Unity (parent, string.Empty);
			} else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				ret = cuiButton_Unity3D.makeButton_Unity3D (parent, string.Empty);
			}

			return ret;
		}

		public static cuiButton makeButton(cuiWindow parent, string val, string name = "")
		{
			cuiButton ret = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY) {
				ret = cuiButton_Unity.makeButton_Unity (parent, val, name);
			} else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				ret = cuiButton_Unity3D.makeButton_Unity3D (parent, val, name);
			}

			return ret;
		}

		public static cuiButton makeButton(cuiWindow parent, dtTextInterface text, string name = "")
		{
			cuiButton ret = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY) {
				ret = cuiButton_Unity.makeButton_Unity (parent, text, name);
			} else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				ret = cuiButton_Unity3D.makeButton_Unity3D (parent, text, name);
			}

			return ret;
		}

		#region Initialization
		/// <summary>
		/// Pre-filling graphics lets getGraphic and setGraphic treat a missing graphic as null, and
		/// the blank MessageText lets getWindowDataAttributes and the action events read
		/// MessageText.Value without a null check.
		/// </summary>
		private void init()
		{
			state = ButtonState.Normal;
			for (int i = 0; i < StateEnumList.Count; ++i) {
                graphics.Add (StateEnumList[i], null);
			}

			this.onWindowShowEvent += onWindowShow;
			
			MessageText = dtText.makeText (null, string.Empty, string.Empty, false);
		}

		/// <summary>
		/// The texture is drawn before the value so text appears over the background; both hooks
		/// are empty here for subclasses to fill.
		/// </summary>
		protected override void drawThis ()
		{
			drawTexture ();
			drawValue ();
		}

		protected virtual void drawTexture()
		{
		}

		protected virtual void drawValue()
		{
		}
		#endregion

		#region Input
		// which mouse button (left 0, right 1, middle 2) to detect events for 
		public int DetectMouseButton{
			get{
				return detectMouseButton;
			}
			set{
				detectMouseButton = value;
			}
		}

		/// <summary>
		/// Always reports true and ignores assignments.
		/// </summary>
		public bool ObstructInputEvents{
			get{
				return true;
			}
			set{
				;
			}
		}

		/// <summary>
		/// Ignored while already Depressed, so a held press does not refire. The exit sound is
		/// looked up before State changes so it belongs to the old state, and the enter sound
		/// after, so it belongs to Depressed; the cmEvent carries the text's UID and Value.
		/// </summary>
		protected virtual void clicked()
		{
			if (state != ButtonState.Depressed) {
				cmManager.get ().addEvent (cmEvent.makeEvent (textValue.getUID (), cmEvent.EventClass.USER_ACTION, EventPriority, cmEvent.EventInstance.INSTANCE, "cuiButton.clicked", Value));
				playSound (State, ButtonStateTransition.Exit);
				State = ButtonState.Depressed;
				sendOnClickDelegate ();
				playSound (State, ButtonStateTransition.Enter);
				if (WindowManager != null) {
					WindowManager.setWindowFocus (this);
				}
			}
		}

		/// <summary>
		/// Called by the input handlers for non-press input inside the button while State is not
		/// Hover; this version leaves State unchanged.
		/// </summary>
		protected virtual void enterHover()
		{
		}

		/// <summary>
		/// Only a Normal button becomes Focused; other states are left as they are, with no sound
		/// or focus event.
		/// </summary>
		protected virtual void enterFocused()
		{
			if (State == ButtonState.Normal) {
				playSound (state, ButtonStateTransition.Exit);
				State = ButtonState.Focused;
				if (onFocusEvent != null) {
					onFocusEvent(this);
				}
				playSound (State, ButtonStateTransition.Enter);
			}
		}

		protected virtual void exitHover()
		{
		}

		/// <summary>
		/// Acts only from Depressed: returns to Normal and fires the release delegates, which may
		/// also raise onButtonAction.
		/// </summary>
		protected virtual void released()
		{
			if (State == ButtonState.Depressed) {
				playSound (State, ButtonStateTransition.Exit);
				State = ButtonState.Normal;
				sendOnReleaseDelegate ();
				playSound (State, ButtonStateTransition.Enter);
			}
		}

		/// <summary>
		/// Used when a press ends outside the button: returns to Normal and fires only the exit
		/// delegates, with no sounds and no onButtonAction.
		/// </summary>
		protected virtual void exit()
		{
			if (State == ButtonState.Depressed) {
				State = ButtonState.Normal;
				sendOnExitDelegate ();
			}
		}

		/// <summary>
		/// Does nothing when no sound is registered for that state and transition.
		/// </summary>
		protected void playSound(ButtonState state, ButtonStateTransition transition)
		{
			casSound sound = getSound (state, transition);
			if (sound != null) {
				sound.play (); 
			}
		}
		#endregion

		#region State
		public event StateChangeDel OnStateChange{
			add { stateChangeDel += value; }
			remove { stateChangeDel -= value; }
		}

		/// <summary>
		/// Assigning the current value still refreshes the graphic, so setting State re-syncs
		/// visuals; OnStateChange fires only on a real change.
		/// </summary>
		public virtual ButtonState State{ 
			get { 
				return state;
			}

			set { 
				if(state != value)
				{
					state = value; 
					updateGraphicByState ();
				
					if (stateChangeDel != null) {
						stateChangeDel (this, state);
					}
				}
				else 
				{
					updateGraphicByState ();		
				}
			}
		}

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, the test is (hiding while Depressed) or Hover.
		/// Hiding a pressed button calls released, returning it to Normal and firing release
		/// delegates; any other case refreshes the graphic.
		/// </summary>
		protected virtual void onWindowShow(cuiWindow sender, bool goShow)
		{
			if ((!goShow && State == ButtonState.Depressed) || State == ButtonState.Hover) {
				released ();
			} else {
				updateGraphicByState();
			}
		}

		#region Textures
		public cuiGraphicControl getTexture (ButtonState state)
		{
			return getGraphic(state);
		}
		/// <summary>
		/// Logs only for a value outside ButtonState, since init filled every enum value; a null
		/// return otherwise means no graphic is set.
		/// </summary>
		public cuiGraphicControl getGraphic (ButtonState state)
		{
			cuiGraphicControl ret = null;
			if (graphics.TryGetValue (state, out ret)) {
				return ret;
			}
			Debug.Log ("no state : " + state.ToString () + " found");
			return ret;
		}

		public void setTexture(ButtonState state, cuiGraphicControl graphic)
		{
			setGraphic (state, graphic);
		}

		/// <summary>
		/// The old graphic is detached before the slot is replaced. The new one becomes a hidden
		/// child named Name plus the state, for example "okHover" for a button named "ok", and
		/// updateGraphicByState then shows whichever graphic fits the current state. Passing null
		/// empties the slot.
		/// </summary>
		public void setGraphic(ButtonState state, cuiGraphicControl graphic)
		{
			if (graphics [state] != null) {
				graphics [state].Parent = null;	
			}

			graphics [state] = graphic;
			if (graphic != null) {
				graphics [state].Parent = this;
				graphics [state].Name = Name + state.ToString ();
				graphics [state].Show = false;
			}

			updateGraphicByState ();
		}

		/// <summary>
		/// Returns the current state's slot as is, possibly null, without the Normal fallback that
		/// updateGraphicByState uses.
		/// </summary>
		public virtual object Resource{
			get{
				if (graphics.ContainsKey (State)) {
					return graphics [State];
				}
				return null;
			}
		}

		/// <summary>
		/// Falls back to the Normal graphic when the current state's slot is null, so a Hover
		/// button without a hover graphic shows its Normal one. If both are null, currentBackground
		/// becomes null and nothing is shown.
		/// </summary>
		protected virtual void updateGraphicByState()
		{
			if (currentBackground != null) {
				currentBackground.Show = false;
			}

			cuiGraphicControl newState = null;

			if (graphics.TryGetValue (State, out newState)) {
				if (newState == null) {
					graphics.TryGetValue (ButtonState.Normal, out newState);
				}
				if (newState != null) {
					newState.Show = true;
				}
				currentBackground = newState;
			}
		}

		/// <summary>
		/// True when the window is one of this button's state graphics or when the base class
		/// counts it as background.
		/// </summary>
		public override bool isBackground (cuiWindow window)
		{
			bool ret = false;
			if (window is cuiGraphicControl) {
				ret = graphics.ContainsValue ((cuiGraphicControl)window);
			}
			ret |= base.isBackground (window);
			return ret;
		}

		/// <summary>
		/// Creates the list when the base returns null, then appends each non-null state graphic.
		/// </summary>
		protected override List<cuiWindow> getBackgroundWindows ()
		{
			List<cuiWindow> ret = base.getBackgroundWindows ();

			if (ret == null) {
				ret = new List<cuiWindow> ();
			}

			cuiWindow temp = graphics [ButtonState.Depressed];
			if (temp != null) {
				ret.Add (temp);
			}
			temp = graphics [ButtonState.DetectionMask];
			if (temp != null) {
				ret.Add (temp);
			}
			temp = graphics [ButtonState.Disabled];
			if (temp != null) {
				ret.Add (temp);
			}
			temp = graphics [ButtonState.Focused];
			if (temp != null) {
				ret.Add (temp);
			}
			temp = graphics [ButtonState.Hover];
			if (temp != null) {
				ret.Add (temp);
			}
			temp = graphics [ButtonState.Normal];
			if (temp != null) {
				ret.Add (temp);
			}

			return ret;
		}
		#endregion

		#region Fonts
		public dtFontInterface getFont (ButtonState state)
		{
			return fonts [state];
		}

		public void setFont(ButtonState state, dtFontInterface font)
		{
			fonts [state] = font;
		}

		/// <summary>
		/// Uses the field rather than State, and falls back to the base font when no font was set
		/// for this state.
		/// </summary>
		protected dtFontInterface fontForState()
		{
			dtFontInterface ret = null;
			if (fonts.TryGetValue (this.state, out ret)) {
				return ret;
			}
			return base.Font;
		}
		#endregion

		#region Sizing
		/// <summary>
		/// The defaults of 1.0 make every existing graphic fill the whole button.
		/// </summary>
		public void sizeAllTexturesRelativeToButton(float percentX = 1.0f, float percentY = 1.0f)
		{
			foreach (cuiGraphicControl temp in graphics.Values) {
				if (temp != null) {
					temp.sizeRelativeToParent (percentX, percentY);
				}
			}
		}
		#endregion
		#endregion

		#region Sound
		/// <summary>
		/// Returns null when either the state or the transition has no entry.
		/// </summary>
		public casSound getSound(ButtonState state, ButtonStateTransition transition)
		{
			casSound ret = null;
			Dictionary<ButtonStateTransition, casSound> transitionSounds = null;
			if (sounds.TryGetValue (state, out transitionSounds)) {
				transitionSounds.TryGetValue (transition, out ret);
			}
			return ret;
		}

		/// <summary>
		/// Replaces any sound already set for that pair; a null sound is stored and playSound then
		/// skips it.
		/// </summary>
		public void setSound(ButtonState state, ButtonStateTransition transition, casSound sound)
		{
			Dictionary<ButtonStateTransition, casSound> transitionSounds = null;
			if (!sounds.TryGetValue (state, out transitionSounds)) {
				transitionSounds = new Dictionary<ButtonStateTransition, casSound> ();
				sounds [state] = transitionSounds;
			}
			transitionSounds [transition] = sound;
		}
		#endregion

		#region onSetMessageDelegate
		/// <summary>
		/// Subscribers are notified on every assignment, even when the same text is assigned again.
		/// </summary>
		public virtual dtTextInterface MessageText
		{
			get {
				return messageText;
			}
			set {
				messageText = value;
				if (onSetMessageDelegate != null){
					onSetMessageDelegate (messageText);
				}
			}
		}
		
		public event Defines.SetDtTextDelegate onSetMessageText{
			add { onSetMessageDelegate += value; }
			remove { onSetMessageDelegate -= value; }
		}
		#endregion
		
		/// <summary>
		/// Uses the current state's graphic only, with no Normal fallback, and otherwise returns
		/// the button's own Size.
		/// </summary>
		public virtual Vector2i getNativeSize ()
		{
			if (graphics.ContainsKey(State) && graphics[state] != null) {
				return graphics [State].getNativeSize ();
			}

			return Size;
		}

		#region Input
		/// <summary>
		/// A Disabled button changes no state but still consumes presses inside its bounds.
		/// Otherwise an unused press inside, while not Depressed, calls clicked, and other unused
		/// input inside calls enterHover. The release check runs after that in the same call, so a
		/// press event that just set Depressed does not release it at once; RELEASE or UP inside
		/// calls released, outside calls exit. The event always reaches the base class afterwards.
		/// </summary>
		protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
		{
			if (State != ButtonState.Disabled) {
				if (containsScreenPos (mouseEvent.Pos)) {
					if (State != ButtonState.Depressed && mouseEvent.button (DetectMouseButton) == cuiMouseEvent.MouseState.PRESS) {
						if (!mouseEvent.Used) {
							mouseEvent.use ();
							clicked ();
						}
					} else if (State != ButtonState.Hover && !mouseEvent.Used) {
						mouseEvent.use ();
						enterHover ();
					}
				} else if (State == ButtonState.Hover) {
					exitHover ();
				}
				if (State == ButtonState.Depressed && (mouseEvent.button (DetectMouseButton) == cuiMouseEvent.MouseState.RELEASE || mouseEvent.button (DetectMouseButton) == cuiMouseEvent.MouseState.UP)) {
					if (containsScreenPos (mouseEvent.Pos)) {
						released ();
					} else {
						exit ();
					}
				}
			} else if (containsScreenPos (mouseEvent.Pos)) {
				if (mouseEvent.button (DetectMouseButton) == cuiMouseEvent.MouseState.PRESS) {
					if (!mouseEvent.Used) {
						mouseEvent.use ();
					}
				}
			}
			base.receiveMouseInput (mouseEvent);
		}

		/// <summary>
		/// Mirrors the mouse handling with touch-down as the press and ENDED as the release; a
		/// Disabled button consumes only unused touch-downs inside its bounds.
		/// </summary>
		protected override void receiveTouchInput(cuiTouchEvent touchEvent)
		{
			if (State != ButtonState.Disabled) {
				if (containsScreenPos(new Vector2i(touchEvent.Pos))) {
					if (State != ButtonState.Depressed && touchEvent.touchDown ()) {
						if(!touchEvent.Used) {
							touchEvent.use();
							clicked ();
						}
					} else if (State != ButtonState.Hover && !touchEvent.Used) {
						touchEvent.use();
						enterHover();
					}
				} else if (State == ButtonState.Hover) {
					exitHover ();
				}
				if (State == ButtonState.Depressed && touchEvent.State == cuiTouchEvent.TouchState.ENDED) {
					if (containsScreenPos(new Vector2i(touchEvent.Pos))) {
						released ();
					} else {
						exit ();
					}
				}
			}
			else if(containsScreenPos(new Vector2i(touchEvent.Pos)) && touchEvent.touchDown()) {
				if(!touchEvent.Used) {
					touchEvent.use();
				}
			}
			base.receiveTouchInput (touchEvent);
		}
		#endregion

		#region xml
		/// <summary>
		/// Emits one pair per state that has a graphic, keyed by the state name, so
		/// setWindowDataAttributes can recognise it through stateEnumStr.
		/// </summary>
		private List<cuiAttributePair> makePathList()
		{
			List<cuiAttributePair> ret = new List<cuiAttributePair>();
			foreach (ButtonState state in StateEnumList) {
				if (getTexture (state) != null) {
					if (isXml.ContainsKey (state)) {
						ret.Add (new cuiAttributePair (state.ToString (), dtManager.getDTManager ().getTextValue (isXml [state]))); 
					} else {
						ret.Add(new cuiAttributePair(state.ToString (), getTexture(state).ResourcePath));
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Keys take the form "Depressed:Enter", matching the entries SoundEnumStr uses to
		/// recognise them when reading back.
		/// </summary>
		private List<cuiAttributePair> makeSoundList()
		{
			List<cuiAttributePair> ret = new List<cuiAttributePair>();
			foreach (ButtonState state in Enum.GetValues(typeof(ButtonState))) {
				foreach (ButtonStateTransition transition in Enum.GetValues(typeof(ButtonStateTransition))) {
					if (getSound(state, transition) != null) {
						ret.Add (new cuiAttributePair (state.ToString () + ":" + transition.ToString (), getSound (state, transition).FilePath));
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Flags are written lowercase to match the lowercase comparisons in
		/// setWindowDataAttributes. A local message writes its literal value as MessageText;
		/// otherwise its raw key is written as MessageDtText.
		/// </summary>
		public override List<cuiAttributePair> getWindowDataAttributes ()
		{
			List<cuiAttributePair> ret = base.getWindowDataAttributes ();
			ret.AddRange (makePathList ());
			ret.AddRange (makeSoundList ());
			ret.Add (cuiFactory.makeButtonStateAttr (State));
			if (MessageText.isLocal ()) {
				ret.Add (cuiFactory.makeAttr ("MessageText", MessageText.Value));
			} else {
				ret.Add (cuiFactory.makeAttr ("MessageDtText", MessageText.RawValue));
			}
            ret.Add (cuiFactory.makeAttr ("TextureAlphaIsClickable", textureAlphaIsClickable.ToString().ToLower()));
			ret.Add (cuiFactory.makeAttr ("DetectMouseButton", DetectMouseButton.ToString ()));
			ret.Add (cuiFactory.makeAttr ("clickSendsOnButtonAction", clickSendsOnButtonAction.ToString().ToLower()));
            ret.Add (cuiFactory.makeAttr ("releaseSendsOnButtonAction", releaseSendsOnButtonAction.ToString().ToLower()));
			return ret;
		}
		
		/// <summary>
		/// Built once in enum value order; init relies on it to create one graphics slot per state.
		/// </summary>
		public static List<ButtonState> StateEnumList {
			get {
				if (_stateEnumList == null) {
					_stateEnumList = new List<ButtonState>();
					foreach (ButtonState state in Enum.GetValues(typeof(ButtonState))){
						_stateEnumList.Add(state);
					}
				}
				return _stateEnumList;
			}
		}
		
		protected static List<string> stateEnumStr {
			get {
				if (_stateEnumStr == null) {
					_stateEnumStr = new List<string>(Enum.GetNames(typeof(ButtonState)));
				}
				
				return _stateEnumStr;
			}
		}

		public List<casSound> SoundEnumList {
			get {
				if (_soundEnumList == null) {
					_soundEnumList = new List<casSound>();
					foreach(KeyValuePair<ButtonState, Dictionary<ButtonStateTransition, casSound>> pair1 in sounds) {
						foreach(KeyValuePair<ButtonStateTransition, casSound> pair2 in pair1.Value) {
							_soundEnumList.Add(pair2.Value);
						}
					}
				}
				return _soundEnumList;
			}
		}

		/// <summary>
		/// Holds every combination, 6 states times 2 transitions, giving 12 keys such as
		/// "Normal:Enter" and "Normal:Exit".
		/// </summary>
		public List<string> SoundEnumStr {
			get {
				if (_soundEnumStr == null) {
					_soundEnumStr = new List<string>();
					foreach (ButtonState state in Enum.GetValues(typeof(ButtonState))) {
						foreach (ButtonStateTransition transition in Enum.GetValues(typeof(ButtonStateTransition))) {
							_soundEnumStr.Add(state + ":" + transition);
						}
					}
				}
				return _soundEnumStr;
			}
		}

		/// <summary>
		/// The base class reads its attributes first; keys not handled here are ignored, and the
		/// final updateGraphicByState shows the graphic for whatever state and graphics were set.
		/// </summary>
		public override void setWindowDataAttributes (List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes (attributes);
			cuiAttributePair pair = null;
			for (int i = 0; i < attributes.Count; ++i) {
				pair = attributes [i];
				if (stateEnumStr.Contains (pair.Key)) {

					ButtonState key = (ButtonState)Enum.Parse (typeof(ButtonState), pair.Key);
					// With no graphic yet, the value is first resolved as a text key through
					// dtManager, falling back to the raw value when that lookup returns an empty
					// string. An existing graphic only gets pair.Value as its new resource path,
					// unresolved.
					if (getGraphic (key) == null) {
						string path = pair.Value;
						{
							string val = dtManager.getDTManager ().getTextValue (path);
							if (val == string.Empty) {
								val = path;
							}
							path = val;
						}

						// The layout's top window must be a cuiGraphicControl, because the next
						// call uses it through getGraphic.
						if (path.EndsWith (".xml")) {
							cuiLayoutReader_XML xmlReader = new cuiLayoutReader_XML ();
							xmlReader.loadFromPath (path);
							setGraphic(key, xmlReader.getTopWindow() as cuiGraphicControl);
							getGraphic (key).sizeRelativeToParent (1.0f, 1.0f);
							isXml.Add (key, path);
						} else {
							setGraphic (key, cuiGraphicControl.makeGraphicControl (null, path, Name + "_" + key.ToString ()));
							getGraphic (key).sizeRelativeToParent (1.0f, 1.0f);
						}

					} else {
						getGraphic (key).setResourcePath (pair.Value);
					}

				} else if (SoundEnumStr.Contains(pair.Key)) {
					// The key is split at ':' into state and transition names, so
					// "Depressed:Enter" yields Depressed and Enter.
					ButtonState key = (ButtonState)Enum.Parse (typeof(ButtonState), pair.Key.Split(new char[] {':'})[0]);
					ButtonStateTransition transition = (ButtonStateTransition)Enum.Parse(typeof(ButtonStateTransition), pair.Key.Split(new char[] {':'})[1]);
					
					Debug.Log(pair.Value);
					setSound(key, transition, casSound.makeSound(casSoundManager_Unity.getSoundManager(), string.Empty, pair.value, "SFX"));
				} else if (pair.Key == "State") {
					// Enum.Parse throws for a value that is not a ButtonState name.
					State = (ButtonState)Enum.Parse (typeof(ButtonState), pair.Value);	
				} else if (pair.Key == "MessageDtText") {
					// An empty value leaves MessageText as it is; otherwise an existing text with
					// that key is reused, or one is created through the manager.
					if (pair.Value != string.Empty) {
						dtTextInterface temp = dtManager.getDTManager ().getText (pair.Value);
						if (temp == null) {
							temp = dtText.makeText (dtManager.getDTManager (), pair.Value);
						}
						MessageText = temp;
					}
				} else if (pair.Key == "MessageText") {
					MessageText = dtText.makeText (null, string.Empty, pair.Value);
				} else if (pair.Key == "DetectMouseButton") {
					// int.Parse throws for a non-numeric value.
					DetectMouseButton = int.Parse (pair.Value);
                } else if (pair.Key == "TextureAlphaIsClickable") {
                    // Any value other than a case-insensitive "true" sets false.
                    textureAlphaIsClickable = (pair.Value.ToLower()=="true");
				} else if (pair.Key == "clickSendsOnButtonAction") {
					clickSendsOnButtonAction = (pair.Value.ToLower()=="true");
                } else if (pair.Key == "releaseSendsOnButtonAction") {
                    releaseSendsOnButtonAction = (pair.Value.ToLower()=="true");
                }
			}
			updateGraphicByState ();
		}
		#endregion

		#region ButtonAction
		/// <summary>
		/// Being static, the event keeps each handler referenced until it is removed.
		/// </summary>
		public static event Defines.OnButtonActionEvent onButtonAction
		{
			add { onButtonActionEvent += value; }
			remove { onButtonActionEvent -= value; }
		}

		#region Button events
		public ObservableEvent<cuiButton> OnClickDelegate // click event, called once then not again until button state is released
		{
			get { return onClickDelegate; }
			set { onClickDelegate = value; }
		}
		/// <summary>
		/// Click observers run first; onButtonAction then gets the message text only when
		/// clickSendsOnButtonAction is set.
		/// </summary>
		protected void sendOnClickDelegate()
		{
			onClickDelegate.fire (this);

			if (clickSendsOnButtonAction) {
				if (onButtonActionEvent != null) {
					onButtonActionEvent (this, MessageText.Value);
				}
			}
		}

		public ObservableEvent<cuiButton> onReleaseDelegate
		{
			get{
				return _onReleaseDelegate;
			}
			set{
				_onReleaseDelegate = value;
			}
		}
		public ObservableEvent<cuiButton> onExitDelegate
		{
			get{
				return _onExitDelegate;
			}
			set{
				_onExitDelegate = value;
			}
		}
		public ObservableEvent<cuiWindow> onButtonReleaseEvent
		{
			get{
				return _onButtonReleaseEvent;
			}
			set{
				_onButtonReleaseEvent = value;
			}
		}
		/// <summary>
		/// Reads and writes the same field as onReleaseDelegate.
		/// </summary>
		public ObservableEvent<cuiButton> OnReleaseDelegate
		{
			get { return onReleaseDelegate; }
			set { onReleaseDelegate = value; }
		}
		/// <summary>
		/// Order: release observers, then the window release event, then onButtonAction when
		/// releaseSendsOnButtonAction is set, as it is by default.
		/// </summary>
		protected void sendOnReleaseDelegate()
		{
			onReleaseDelegate.fire (this);

            if (onButtonReleaseEvent != null) {
                onButtonReleaseEvent.fire(this);
            }

            if (releaseSendsOnButtonAction) {
                if (onButtonActionEvent != null) {
                    onButtonActionEvent (this, MessageText.Value);
                }
            }
		}
		protected void sendOnExitDelegate()
		{
			onExitDelegate.fire (this);
		}

		public event Defines.OnButtonEvent onHoverDelegate // hover event, called once on entering hover
		{
			add { onHoverEvent += value; }
			remove { onHoverEvent -= value; }
		}
		/// <summary>
		/// Assigning adds a handler instead of replacing one, so assigning twice subscribes twice;
		/// there is no getter.
		/// </summary>
		public Defines.OnButtonEvent OnHoverDelegate
		{
			set{
				onHoverDelegate += value;
			}
		}
		protected void sendOnHoverDelegate()
		{
			if (onHoverEvent != null) {
				onHoverEvent (this);
			}
		}

		public event Defines.OnButtonEvent onFocusDelegate // focus event, called once on gaining focus
		{
			add { onFocusEvent += value; }
			remove { onFocusEvent -= value; }
		}
		/// <summary>
		/// Like OnHoverDelegate, assigning subscribes another handler to onFocusEvent, which
		/// enterFocused raises.
		/// </summary>
		public Defines.OnButtonEvent OnFocusDelegate
		{
			set{
				onFocusDelegate += value;
			}
		}

		public event Defines.OnButtonEvent onExitHoverDelegate // exithover event, called once on losing hover focus
		{
			add { onExitHoverEvent += value; }
			remove { onExitHoverEvent -= value; }
		}
		/// <summary>
		/// Assigning subscribes another handler to onExitHoverEvent, which sendOnExitHoverDelegate
		/// raises.
		/// </summary>
		public Defines.OnButtonEvent OnExitHoverDelegate
		{
			set{
				onExitHoverDelegate += value;
			}
		}
		protected void sendOnExitHoverDelegate()
		{
			if (onExitHoverEvent != null) {
				onExitHoverEvent (this);
			}
		}
		#endregion
		#endregion
	}
}
