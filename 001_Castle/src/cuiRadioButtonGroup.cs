/*
 * Collects the radio buttons nested under this window into one group. It hooks each button's click
 * and release callbacks to handleButtonClick and its state validator to validateClick. Selected
 * buttons are kept in an ordered list whose last entry is the current selection. SelectionOption
 * decides whether pressing one button releases the others, whether releasing is refused, or
 * whether every change is blocked. The current selection's message text is mirrored into
 * CurrentSelectionMessage, and that message, the mode and the read-only flag round-trip through
 * window attribute pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Castle
{
    public class cuiRadioButtonGroup : cuiWindow, cuiRadioButtonGroupInterface
    {
		/// <summary>
		/// MutuallyExclusive releases the other buttons on a press. The PreventRelease variant also
		/// refuses a move back to Normal. Checkbox leaves the other buttons alone, so several can
		/// be selected. Locked refuses every validated change, and handleButtonClick ignores clicks
		/// while Locked.
		/// </summary>
		public enum SelectionOptions
		{
			MutuallyExclusive,
			MutuallyExclusive_PreventRelease,
			Checkbox,
			Locked
		}

		private bool readOnly = false;
		private SelectionOptions selectionOption = SelectionOptions.MutuallyExclusive;

		/// <summary>
		/// Fired after each handled click or release with the group, the sender and the sender's
		/// index in radioButtonWindows.
		/// </summary>
		private Castle.Generics.ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int> _onButtonEvent = new Castle.Generics.ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int>();

		/// <summary>
		/// Ordered by when each button was selected, and the last entry counts as the current
		/// selection. The CurrentSelection setter removes a button before appending it, so a button
		/// never appears twice.
		/// </summary>
		protected List<cuiRadioButton> currentSelectionList = new List<cuiRadioButton>();
		protected dtTextInterface currentSelectionMessage;

		/// <summary>
		/// Registration order gives each button its number, which getButton, getButtonNumber and
		/// onButtonEvent all use.
		/// </summary>
		private List<cuiRadioButton> radioButtonWindows = new List<cuiRadioButton>();
		/// <summary>
		/// Set to the button that handleButtonClick is releasing right now. When that button's own
		/// release callback re-enters handleButtonClick, the call returns at once instead of
		/// recursing.
		/// </summary>
		private cuiRadioButton ignoreButton;
		/// <summary>
		/// True only while handleButtonClick releases the other buttons. This lets validateClick
		/// accept those moves to Normal even in MutuallyExclusive_PreventRelease mode.
		/// </summary>
		private bool allowRelease_handleButtonClick = false;

		/// <summary>
		/// An empty uid gives a message text with no manager. Otherwise the text is bound to the
		/// manager under that uid. Showing the window triggers button discovery.
		/// </summary>
		protected cuiRadioButtonGroup(cuiWindow parent, string uid, string name) : base(parent, name)
		{
			if (uid == String.Empty) {
				this.CurrentSelectionMessage = dtText.makeText(null, String.Empty, String.Empty);
			} else {
				this.CurrentSelectionMessage =
					dtText.makeText(dtManager.getDTManager(), uid, String.Empty);
			}
			onWindowShowEvent += onThisWindowShow;
		}
		
		/// <summary>
		/// The CUI backend builds this class directly, and every other backend goes through the
		/// Unity3D factory.
		/// </summary>
		public static cuiRadioButtonGroup makeRadioButtonGroup(cuiWindow parent, string uid = "",string name = "")
		{
			cuiRadioButtonGroup newGroup = null;
			switch (Defines.UseCastleImpl) {
				case Defines.CastleImplementation.CUI:
					newGroup = new cuiRadioButtonGroup(parent, uid, name);
					break;
				default:
					newGroup = cuiRadioButtonGroup_Unity3D.makeRadioButtonGroup_Unity3D(parent, uid, name);
					break;
			}
			return newGroup;
		}
		
		/// <summary>
		/// Scans the added window and its descendants. It claims only buttons that have no group
		/// yet, so a button already owned by another group stays with that group.
		/// </summary>
		public override bool addSubWindow(cuiWindow window)
		{
			if (base.addSubWindow(window)) {
				List<cuiRadioButton> buttons = window.getAllSubWindowsByType<cuiRadioButton>();
				foreach (cuiRadioButton rb in buttons) {
					if (rb.RadioButtonGroup == null) {
						rb.RadioButtonGroup = this;
						radioButtonWindows.Add(rb);
						rb.onClickDelegate += handleButtonClick;
						rb.onReleaseDelegate += handleButtonClick;
						rb.ValidateNextStateSource = validateClick;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Detaches only the buttons this group owns, reversing what addSubWindow and
		/// findRadioButtonWindows attach.
		/// </summary>
		public override bool removeSubWindow(cuiWindow window)
		{
			if (base.removeSubWindow(window)) {
				List<cuiRadioButton> buttons = window.getAllSubWindowsByType<cuiRadioButton>();
				foreach (cuiRadioButton rb in buttons) {
					if (rb.RadioButtonGroup == this) {
						rb.RadioButtonGroup = null;
						radioButtonWindows.Remove(rb);
						rb.onClickDelegate -= handleButtonClick;
						rb.onReleaseDelegate -= handleButtonClick;
						rb.ValidateNextStateSource -= validateClick;
					}
				}
				return true;
			}
			return false;
		}

		protected void onThisWindowShow(cuiWindow win, bool show)
		{
			if (show) {
				findRadioButtonWindows();
			}
		}

		/// <summary>
		/// The Contains and null-group checks keep callbacks from being subscribed twice when this
		/// runs again on each show and each RadioButtonWindows read. New buttons also receive the
		/// group's ReadOnly flag.
		/// </summary>
		public void findRadioButtonWindows()
		{
			List<cuiRadioButton> buttons = this.getAllSubWindowsByType<cuiRadioButton>();
			foreach (cuiRadioButton rb in buttons) {
				if (!radioButtonWindows.Contains(rb)) {
					if (rb.RadioButtonGroup == null) {
						rb.RadioButtonGroup = this;
						radioButtonWindows.Add(rb);
						rb.onClickDelegate += handleButtonClick;
						rb.onReleaseDelegate += handleButtonClick;
						rb.ValidateNextStateSource = validateClick;
						rb.ReadOnly = this.ReadOnly;
					}
				}
			}
		}

		public Castle.Generics.ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int> onButtonEvent
		{
			get { return _onButtonEvent; }
			set { _onButtonEvent = value; }
		}

		public void release()
		{
			cuiRadioButton rb = null;
			for (int i = 0; i < radioButtonWindows.Count; i++)
			{
				rb = radioButtonWindows[i];
				rb.release(false);
			}
		}

		/// <summary>
		/// An index outside 0..Count-1 returns null instead of throwing.
		/// </summary>
		public cuiRadioButton getButton(int button)
		{
			if (button >= 0 && button < radioButtonWindows.Count)
			{
				return radioButtonWindows[button];
			}
			return null;
		}

		/// <summary>
		/// Returns -1 for a button that is not registered in this group.
		/// </summary>
		public int getButtonNumber(cuiRadioButton sender)
		{
			return radioButtonWindows.IndexOf(sender);
		}

		public bool ReadOnly
		{
			get { return readOnly; }
			set {
				readOnly = value;
				for (int i = 0; i < radioButtonWindows.Count; i++) {
					radioButtonWindows[i].ReadOnly = readOnly;
				}
			}
		}

		/// <summary>
		/// Assigning the current mode does nothing. Switching to MutuallyExclusive releases every
		/// button except the last selected one; for example, a Checkbox selection of [A, B] leaves
		/// only B pressed. Switching to Locked disables every button, and the other modes change no
		/// button state.
		/// </summary>
		public SelectionOptions SelectionOption
		{
			get { return selectionOption; }
			set {
				if (selectionOption != value) {
					selectionOption = value;
					if (selectionOption == SelectionOptions.MutuallyExclusive) {
						foreach (cuiRadioButton rb in radioButtonWindows) {
							if (CurrentSelection != rb) {
								rb.release(true);
							}
						}
					} else if (selectionOption == SelectionOptions.Locked) {
						for (int i = 0; i < radioButtonWindows.Count; i++) {
							radioButtonWindows[i].State = Castle.cuiButton.ButtonState.Disabled;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty string when no message text is set.
		/// </summary>
		public string CurrentMessage
		{
			get {
				if (CurrentSelectionMessage != null) {
					return CurrentSelectionMessage.Value;
				}
				return String.Empty;
			}
		}

		public cuiRadioButton CurrentSelection
		{
			get  {
				if (currentSelectionList.Count > 0) {
					//Represents the last radio selected.
					return currentSelectionList.Last();
				} else {
					return null;
				}
			}
			// A registered button is pressed if needed, moved to the end of the list, and its
			// message text is copied into CurrentSelectionMessage. Null releases and clears every
			// selected button and empties the message. An unregistered non-null button is ignored.
			set  {
				if (radioButtonWindows.Contains(value)) {
					if (value.State != cuiButton.ButtonState.Depressed) {
						value.click(false);
					}

					currentSelectionList.Remove(value);
					currentSelectionList.Add(value);

					if (CurrentSelectionMessage != null && currentSelectionList.Count > 0) {
						// A local text is copied by value; any other text is stored as an alias
						// made from the button's text.
						if (currentSelectionList.Last().MessageText.isLocal()) {
							CurrentSelectionMessage.RawValue = currentSelectionList.Last().MessageText.Value;
						} else {
							CurrentSelectionMessage.RawValue = dtTextAlias.makeAlias(currentSelectionList.Last().MessageText);
						}
					}
				} else if (value == null) {
					for (int i = 0; i < currentSelectionList.Count; i++) {
						currentSelectionList[i].release(false);
					}
					currentSelectionList.Clear();
					
					if (CurrentSelectionMessage != null) {
						CurrentSelectionMessage.RawValue = String.Empty;
					}
				}
			}
		}

		/// <summary>
		/// Releases the button only when it is not already Normal, then drops it from the list. The
		/// message is refreshed from the new last entry, and it is left unchanged when the list
		/// becomes empty.
		/// </summary>
		protected void removeFromCurrentSelection(cuiRadioButton button) {
			if (radioButtonWindows.Contains(button)) {
				if (button.State != cuiButton.ButtonState.Normal) {
					button.release(false);
				}

				currentSelectionList.Remove(button);
				if (CurrentSelectionMessage != null && currentSelectionList.Count > 0) {
					if (currentSelectionList.Last().MessageText.isLocal()) {
						CurrentSelectionMessage.RawValue = currentSelectionList.Last().MessageText.Value;
					} else {
						CurrentSelectionMessage.RawValue = dtTextAlias.makeAlias(currentSelectionList.Last().MessageText);
					}
				}
			}
		}

		/// <summary>
		/// Returns the live list, so a caller that changes it changes the group's selection state.
		/// </summary>
		public List<cuiRadioButton> CurrentSelectionList 
		{
			get {
				return currentSelectionList;
			}
		}

		/// <summary>
		/// Assigning a message immediately fills it from the current selection, if there is one.
		/// </summary>
		public dtTextInterface CurrentSelectionMessage
		{
			get { return currentSelectionMessage; }
			set { 
				currentSelectionMessage = value;
				if(currentSelectionMessage != null && CurrentSelection != null)
				{
					if(CurrentSelection.Text.isLocal())
						currentSelectionMessage.RawValue = CurrentSelection.MessageText.Value;
					else
						currentSelectionMessage.RawValue = dtTextAlias.makeAlias(CurrentSelection.MessageText);
				}
			}
		}

		/// <summary>
		/// Runs discovery on every read, so buttons nested after creation are picked up.
		/// </summary>
		public List<cuiRadioButton> RadioButtonWindows
		{
			get
			{
				findRadioButtonWindows();
				return radioButtonWindows;
			}
		}

		/// <summary>
		/// Handles both click and release for every registered button. buttonNum is taken before
		/// any list changes so that the event reports the sender's registration index.
		/// </summary>
		private void handleButtonClick(cuiButton buttonSender)
		{
			if (buttonSender == ignoreButton)
				return;

			cuiRadioButton sender = (cuiRadioButton)buttonSender;
			List<cuiRadioButton> buttons = radioButtonWindows;
			int buttonNum = buttons.IndexOf(sender);
			
			// In either mutually exclusive mode, a press releases every other button and drops it
			// from the selection. Each failure is logged so the loop reaches the remaining
			// buttons. For example, with A, B and C registered and A selected, pressing C releases
			// A and B and leaves the list as [C].
			if (SelectionOption == SelectionOptions.MutuallyExclusive
			    || SelectionOption == SelectionOptions.MutuallyExclusive_PreventRelease) {
				if (sender.State == cuiButton.ButtonState.Depressed) {
				    cuiRadioButton other = null;
					allowRelease_handleButtonClick = true;
					for (int i = 0; i < buttons.Count; i++) {
						other = buttons[i];
						if (sender != other) {
							ignoreButton = other;
							try {
								if (other.State == cuiButton.ButtonState.Depressed) {
									other.release(true);
								} else {
									other.release(false);
								}
								currentSelectionList.Remove(other);
							} catch (Exception ex) {
								UnityEngine.Debug.LogException(ex);
							}
							ignoreButton = null;
						}
					}
					allowRelease_handleButtonClick = false;
				}
			}
			
			// A pressed sender becomes the current selection, and a released sender that was
			// selected is removed. The event fires with the index taken earlier, which is 2 for C
			// in the example above.
			if (SelectionOption != SelectionOptions.Locked) {
				if (sender.State == cuiButton.ButtonState.Depressed) {
					CurrentSelection = sender;
				} else if(currentSelectionList.Contains(sender)) {
					removeFromCurrentSelection(sender);
				}
				
				if(onButtonEvent != null)
				{
					onButtonEvent.fire(this, sender, buttonNum);
				}
			}
		}
		
		/// <summary>
		/// Returning false refuses the state change. Because &amp;&amp; binds tighter than ||, the
		/// test reads (Normal and PreventRelease) or Locked. So PreventRelease refuses only
		/// releases, Locked refuses everything, and Checkbox or MutuallyExclusive accept any state.
		/// </summary>
		private bool validateClick(cuiRadioButton sender, cuiButton.ButtonState state)
		{
			if (allowRelease_handleButtonClick) {
				return true;
			}

			return !(
				state == cuiButton.ButtonState.Normal
			    && SelectionOption == SelectionOptions.MutuallyExclusive_PreventRelease
				|| SelectionOption == SelectionOptions.Locked
			);
		}
		
		#region cuiWindow overrides

        /// <summary>
        /// Reports the runtime type, so a subclass reports itself.
        /// </summary>
        public override Type getUnityType()
        {
			return this.GetType();
		}

        /// <summary>
        /// Adds the message, written as its value when local and as a text reference otherwise,
        /// followed by the mode name and the ReadOnly flag.
        /// </summary>
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> attrs = base.getWindowDataAttributes();
			if (CurrentSelectionMessage != null) {
				if (CurrentSelectionMessage.isLocal()) {
					attrs.Add(cuiFactory.makeTextAttr(CurrentSelectionMessage.Value));
				} else {
					attrs.Add(cuiFactory.makeDTTextAttr(CurrentSelectionMessage));
				}
			}
			attrs.Add(new cuiAttributePair("SelectionOptions", SelectionOption.ToString()));
			attrs.Add(cuiFactory.makeAttr("ReadOnly", ReadOnly));
			return attrs;
		}
	
        /// <summary>
        /// Unknown keys are left to the base class. Enum.Parse throws on a mode name that is not in
        /// SelectionOptions. A dtText id is looked up, a new text is created under that id when
        /// none exists, and an empty id is skipped.
        /// </summary>
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
			base.setWindowDataAttributes(attributes);
			cuiAttributePair attr = null;
			for (int i = 0; i < attributes.Count; i++) {
				attr = attributes[i];
				if (attr.Key == "SelectionOptions") {
					SelectionOption = (SelectionOptions)Enum.Parse(typeof(SelectionOptions), attr.Value);
				} else if (attr.Key == "ReadOnly") {
					ReadOnly = cuiFactory.parseBool(attr.Value);
				} else if (attr.Key == "dtText" && attr.Value != String.Empty) {
					dtTextInterface temp = dtManager.getDTManager().getText(attr.Value, true);
					if (temp == null) {
						temp = dtText.makeText(dtManager.getDTManager(), attr.Value, String.Empty);
					}
					CurrentSelectionMessage = temp;
				}
			}
		}
		#endregion
    }
}
