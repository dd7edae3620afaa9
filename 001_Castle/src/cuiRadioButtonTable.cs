using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Generics;

namespace Castle
{
    /// <summary>
    /// UI element for creating and managing radio buttons
    /// </summary>
    public class cuiRadioButtonTable : Table, cuiRadioButtonGroupInterface, iGloballyUniqueID
    {
        /// <summary>
        /// Options for how the buttons in the group will behave
        /// toward each other
        /// </summary>
        public enum SelectionOptions : int
        {
            /// <summary>
            /// A mutually exclusive button stays pressed when you 
            /// press it.  If you then press a second button, the first
            /// button releases.
            /// </summary>
            MutuallyExclusive = 0,

            /// <summary>
            /// A variant on the mutually exclusive buttons.
            /// This type of button prevents a button from
            /// being released by being pressed.
            /// </summary>
            MutuallyExclusive_PreventRelease,

            /// <summary>
            /// This type of button works like a set of checkboxes where
            /// the buttons are not mutually exclusive.
            /// </summary>
            Checkbox,

            /// <summary>
            /// Represents a type of button group where pressing button[x]
            /// will result in 0 to x being pressed.  (Spreadsheet splitting options
            /// in excel 2003 use this type of selection).
            /// Also referred to as "Ladder" selection style, due to the way it looks.
            /// </summary>
            ProgressiveFill,

            /// <summary>
            /// Represents a type of button group where each button must be checked
            /// in order.
            /// </summary>
            OrderedChecklist,

            /// <summary>
            /// Button state(s) cannot be changed; clicking them has no effect.
            /// Useful for indicating "completed forms".
            /// </summary>
            Locked,
        }


        protected cuiRadioButtonTable(cuiWindow parent, string uid, string name) : base(parent, name)
        {
            // With an empty uid the message text has no manager and stays local. Any other uid
            // binds the message to the global text manager under that id.
            if (uid == string.Empty)
            {
                CurrentSelectionMessage = dtText.makeText(null, string.Empty, string.Empty, false);
            }
            else
            {
                CurrentSelectionMessage = dtText.makeText(dtManager.getDTManager(), uid, string.Empty, false);
            }
        }

        #region factory functions and types
        private static cuiFactory.MakeWindowType _factoryCreateRBT;
        private static cuiFactory.MakeWindowType _factoryCreateCuiRBT;

        /// <summary>
        /// Registers the factory method in the cuiFactory
        /// </summary>
        public static void registerFactoryMethod()
        {
            // The same maker is registered under two type names, so saved windows using either
            // name create this class.
            string radioButtonTableID = "RadioButtonTable";
            if (_factoryCreateRBT == null)
            {
                _factoryCreateRBT = new cuiFactory.MakeWindowType(makeRadioButtonTable);
            }

            cuiFactory.addMakeTypeFunction(radioButtonTableID, _factoryCreateRBT);

            string cuiRadioButtonTableID = "cuiRadioButtonTable";
            if (_factoryCreateCuiRBT == null)
            {
                _factoryCreateCuiRBT = new cuiFactory.MakeWindowType(makeRadioButtonTable);
            }

            cuiFactory.addMakeTypeFunction(cuiRadioButtonTableID, _factoryCreateCuiRBT);
        }

        public static cuiRadioButtonTable makeRadioButtonTable(
            string name = "",
            List<cuiAttributePair> attributes = null,
            List<cuiWindowDataType> children = null,
            cuiWindow parent = null)
        {
            cuiRadioButtonTable newRBT = null;
			
			// Factory-made tables pass an empty uid, so they start with a local message until a
			// dtText attribute replaces it.
			newRBT = new cuiRadioButtonTable(parent, string.Empty, name);
            newRBT.setWindowDataAttributes(attributes);

            return newRBT;
        }
        #endregion

        #region events and delegates
		private ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int> _onButtonEvent = 
			new ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int>();
		public ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int> onButtonEvent
		{
			get{ return _onButtonEvent; }
			set{ _onButtonEvent = value; }
		}
        #endregion

        #region data members
        private bool readOnly = false;
        /// <summary>
        /// Gets the Button at the specified index
        /// </summary>
        /// <param name="button">Index of the button to return</param>
        /// <returns>
        /// The cuiRadioButton object at the specified index
        /// </returns>
        public cuiRadioButton getButton(int button)
        {
            // Throws ArgumentOutOfRangeException for an index outside 0 to Count - 1.
            return radioButtonWindows[button];
        }

        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                // The flag is pushed to every button in the table at the time of assignment.
                // Buttons added later do not receive it from here.
                readOnly = value;
                for (int n = 0; n < radioButtonWindows.Count; n++)
                {
                    radioButtonWindows[n].ReadOnly = readOnly;
                }
            }
        }

        /// <summary>Releases all buttons to "pop up" the table.</summary>
        public void release()
        {
            for (int n = 0; n < radioButtonWindows.Count; n++)
            {
                radioButtonWindows[n].release(false);
            }
        }

        private cuiRadioButtonTable.SelectionOptions selectionOption = 
            cuiRadioButtonTable.SelectionOptions.MutuallyExclusive;
        /// <summary>
        /// Property: gets and sets the current selection option
        /// </summary>
        public cuiRadioButtonTable.SelectionOptions SelectionOption
        {
            get 
            { 
                return selectionOption; 
            }
            set 
            {
                // Assigning the current mode again does nothing, so the button states are not
                // reset.
                if (selectionOption != value)
                {
                    selectionOption = value;
                    // Switching to an exclusive mode keeps only the current selection depressed
                    // and returns every other button to Normal. Locked disables every button.
                    // Checkbox, ProgressiveFill and OrderedChecklist reset every button to Normal
                    // but leave the selection list as it is.
                    if (selectionOption == cuiRadioButtonTable.SelectionOptions.MutuallyExclusive
                        || selectionOption == cuiRadioButtonTable.SelectionOptions.MutuallyExclusive_PreventRelease)
                    {
                        foreach (cuiRadioButton button in radioButtonWindows)
                        {
                            if (CurrentSelection != button)
                            {
                                button.release(false);
                                button.State = cuiButton.ButtonState.Normal;
                            }
                            else
                            {
                                button.State = cuiButton.ButtonState.Depressed;
                            }
                        }
                    }
                    //  added logic to disable all buttons for "SelectionOptions.Locked" case
                    else if (selectionOption == cuiRadioButtonTable.SelectionOptions.Locked)
                    {
                        for (int n = 0; n < radioButtonWindows.Count; n++)
                        {
                            radioButtonWindows[n].State = cuiButton.ButtonState.Disabled;
                        }
                    }
                    else
                    {
                        for (int n = 0; n < radioButtonWindows.Count; n++)
                        {
                            radioButtonWindows[n].State = cuiButton.ButtonState.Normal;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Property: returns the string of the current selection message
        /// </summary>
        public string CurrentMessage
        {
            get
            {
                // Returns an empty string when no message object is set.
                return (CurrentSelectionMessage != null ? CurrentSelectionMessage.Value : string.Empty);
            }
        }
        /// <summary>
        /// Returns a cuiRadioButton reflecting the last button to be
        /// presssed, or sets the class data for the current radio button
        /// (There can be multiple selections in some cases, so this property returns the last one
        /// to be pressed)
        /// </summary>
        public cuiRadioButton CurrentSelection
        {
            get 
            {
                // Null when nothing is selected. In Checkbox and fill modes several buttons can be
                // selected, and this returns the one pressed most recently.
                return (currentSelectionList.Count > 0 ? currentSelectionList.Last() : null);
            }
            set
            {
                if (SelectionOption != SelectionOptions.Locked)
                {
                    // A button that is not in this table and is not null is ignored. A null value
                    // releases every selected button and clears the list and the message. All of
                    // this is skipped while Locked.
                    if (radioButtonWindows.Contains(value))
                    {
                        // A button that is already depressed is not clicked again, which avoids
                        // toggling it back up.
                        if (value.State != cuiButton.ButtonState.Depressed)
                        {
                            value.click(false);
                        }

                        //  Relegate the current selection to the bottom of the list
                        currentSelectionList.Remove(value);
                        currentSelectionList.Add(value);

                        // Local text is copied as a plain value. Other text is stored as an alias,
                        // so the message follows the button's managed text.
                        if (CurrentSelectionMessage != null && currentSelectionList != null)
                        {
                            if (currentSelectionList.Last().MessageText.isLocal())
                            {
                                CurrentSelectionMessage.RawValue = currentSelectionList.Last().MessageText.Value;
                            }
                            else
                            {
                                CurrentSelectionMessage.RawValue = dtTextAlias.makeAlias(currentSelectionList.Last().MessageText);
                            }
                        }
                    }
                    else if (value == null)
                    {
                        for (int n = 0; n < currentSelectionList.Count; n++)
                        {
                            currentSelectionList[n].release(false);
                        }
                        currentSelectionList.Clear();
                        CurrentSelectionMessage.RawValue = string.Empty;
                    }
                }
            }
        }

        protected List<cuiRadioButton> currentSelectionList = new List<cuiRadioButton>();

        protected void removeFromCurrentSelection(cuiRadioButton button)
        {
            if (radioButtonWindows.Contains(button))
            {
                if (button.State != cuiButton.ButtonState.Normal)
                {
                    button.release(false);
                }

                currentSelectionList.Remove(button);
                // When the last selected button is removed, the message keeps its previous text
                // and is not cleared.
                if (CurrentSelectionMessage != null
                    && currentSelectionList.Count > 0)
                {
                    if (currentSelectionList.Last().MessageText.isLocal())
                    {
                        CurrentSelectionMessage.RawValue = currentSelectionList.Last().MessageText.Value;
                    }
                    else
                    {
                        CurrentSelectionMessage.RawValue = dtTextAlias.makeAlias(currentSelectionList.Last().MessageText);
                    }
                }
            }
        }

        /// <summary>
        /// This is the live list, not a copy. Changing it directly bypasses the message update and
        /// the reordering done by CurrentSelection.
        /// </summary>
        public List<cuiRadioButton> CurrentSelectionList
        {
            get
            {
                return currentSelectionList;
            }
        }

        protected dtTextInterface currentSelectionMessage = null;
        public dtTextInterface CurrentSelectionMessage
        {
            get
            {
                return currentSelectionMessage;
            }
            set
            {
                // Assignments are ignored while Locked. In the constructor the mode is still
                // MutuallyExclusive, so the initial message is always stored.
                if (SelectionOption != SelectionOptions.Locked)
                {
                    currentSelectionMessage = value;
                    if (currentSelectionMessage != null && CurrentSelection != null)
                    {
                        if (CurrentSelection.Text.isLocal())
                        {
                            currentSelectionMessage.RawValue = CurrentSelection.MessageText.Value;
                        }
                        else
                        {
                            currentSelectionMessage.RawValue = dtTextAlias.makeAlias(CurrentSelection.MessageText);
                        }
                    }
                }
            }
        }

        protected List<cuiRadioButton> radioButtonWindows = new List<cuiRadioButton>();
        public List<cuiRadioButton> RadioButtonWindows
        {
            get { return radioButtonWindows; }
        }
        #endregion


        #region button event handlers
        public void handleButtonClick(cuiButton buttonSender)
        {
            // The sender must be a cuiRadioButton, or the cast throws InvalidCastException.
            cuiRadioButton button = (cuiRadioButton)buttonSender;
            int index = radioButtonWindows.IndexOf(button);

            if (SelectionOption != SelectionOptions.Locked)
            {
                // The selection is recorded before the mode handling below, so the list and the
                // message already name this button when listeners fire.
                CurrentSelection = button;
            }

            if (SelectionOption == SelectionOptions.MutuallyExclusive
                || SelectionOption == SelectionOptions.MutuallyExclusive_PreventRelease)
            {
                if (button.State == cuiButton.ButtonState.Depressed)
                {
                    foreach (cuiRadioButton rb in radioButtonWindows)
                    {
                        if (button != rb)
                        {
                            rb.release(false);
                            currentSelectionList.Remove(rb);
                        }
                    }
                }
            }
            else if (SelectionOption == SelectionOptions.ProgressiveFill)
            {
                // Every button up to and including the pressed index is clicked and every later
                // one released. Example: with five buttons, pressing index 2 leaves 0, 1 and 2
                // pressed and 3 and 4 released.
                for (int n = 0; n < radioButtonWindows.Count; n++)
                {
                    if (n <= index)
                    {
                        radioButtonWindows[n].click(false);
                    }
                    else
                    {
                        radioButtonWindows[n].release(false);
                    }
                }
            }
            else if (SelectionOption == SelectionOptions.OrderedChecklist)
            {
                // Pressing the first button never clears later ones. Any other press walks the
                // list in order and sets every button whose predecessor is not depressed back to
                // Normal, so a press out of sequence does not stay checked.
                if (index != 0)
                {
                    for (int n = 1; n < radioButtonWindows.Count; n++)
                    {
                        if (radioButtonWindows[n - 1].State != cuiButton.ButtonState.Depressed)
                        {
                            radioButtonWindows[n].State = cuiButton.ButtonState.Normal;
                        }
                    }
                }
            }

            // Listeners receive the table, the button and its index. The index is -1 when the
            // button is not in this table.
            if (SelectionOption != SelectionOptions.Locked && onButtonEvent != null)
            {
                onButtonEvent.fire(this, button, index);
            }
        }

        public void handleButtonRelease(cuiButton buttonSender)
        {
            cuiRadioButton button = (cuiRadioButton)buttonSender;
            int index = radioButtonWindows.IndexOf(button);

            // A release re-runs the fill from the released index, so releasing index 2 of five
            // keeps 0 to 2 pressed and releases 3 and 4. Only a lower press shortens the fill.
            if (SelectionOption == SelectionOptions.ProgressiveFill)
            {
                for (int n = 0; n < radioButtonWindows.Count; n++)
                {
                    if (n <= index)
                    {
                        radioButtonWindows[n].click(false);
                    }
                    else
                    {
                        radioButtonWindows[n].release(false);
                    }
                }
            }
            else if (SelectionOption == SelectionOptions.OrderedChecklist)
            {
                // Releasing a button in an ordered checklist is undone when the next button is
                // still pressed, so the checked run stays unbroken. Example: with buttons 0 to 3
                // and 0 to 2 pressed, releasing 1 leaves it depressed because 2 is depressed.
                // Releasing 2 succeeds because 3 is not.
                if ((index + 1 < radioButtonWindows.Count) && radioButtonWindows[index + 1].State == cuiButton.ButtonState.Depressed)
                {
                    button.State = cuiButton.ButtonState.Depressed;
                }
            }
            // This runs after the mode handling, so the button leaves the selection list even when
            // the checklist rule keeps it depressed.
            removeFromCurrentSelection(button);

            if (SelectionOption != SelectionOptions.Locked && onButtonEvent != null)
            {
                onButtonEvent.fire(this, button, index);
            }
        }

        public bool validateClick(cuiRadioButton sender, cuiButton.ButtonState state)
        {
            // Refuses every change while Locked, and refuses a change to Normal (a release) under
            // MutuallyExclusive_PreventRelease. Every other state change is allowed.
            return
                !(
                    (state == cuiButton.ButtonState.Normal &&
                    SelectionOption == SelectionOptions.MutuallyExclusive_PreventRelease) ||
                    SelectionOption == SelectionOptions.Locked
                );
        }

        /// <summary>Releases all radio buttons and current selection.</summary>
        public void ReleaseButtonsAndSelection()
        {
            for (int n = 0; n < radioButtonWindows.Count; n++)
            {
                radioButtonWindows[n].release(false);
                CurrentSelection = null;
            }
        }

        #endregion

        #region cuiWindowDataType

        /// <summary>
        /// Returns the unity class type of the element
        /// </summary>
        public override Type getUnityType()
        {
            return this.GetType();
        }

        /// <summary>
        /// Retrieves the collection of attribute pairs that are associated with this
        /// window, used by the cuiWindowLoader object to save window data visually.
        /// <seealso cref="cuiWindowLoader, cuiAttributePair" />
        /// </summary>
        /// <returns>A collection of attribute pairs</returns>
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> attributePairCollection = base.getWindowDataAttributes();

            // The message is saved as plain text when it is local and as a managed text reference
            // otherwise, which mirrors the dtText key read back on load.
            if (CurrentSelectionMessage != null)
            {
                if (CurrentSelectionMessage.isLocal())
                {
                    attributePairCollection.Add(cuiFactory.makeTextAttr(CurrentSelectionMessage.Value));
                }
                else
                {
                    attributePairCollection.Add(cuiFactory.makeDTTextAttr(CurrentSelectionMessage));
                }
            }

            // Saved by enum name, so setWindowDataAttributes can read it back with Enum.Parse.
            attributePairCollection.Add(new cuiAttributePair("SelectionOptions", SelectionOption.ToString()));
            attributePairCollection.Add(cuiFactory.makeAttr("ReadOnly", ReadOnly));

            return attributePairCollection;
        }

        /// <summary>
        /// Processes the collection of attribute pairs passed as the argument to
        /// to build the window, used by the cuiWindowLoader object to load window data.
        /// <seealso cref="cuiWindowLoader, cuiAttributePair" />
        /// </summary>
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);

            cuiAttributePair pair = null;
            for (int n = 0; attributes != null && n < attributes.Count; n++)
            {
                pair = attributes[n];
                // Attributes are applied in list order. If SelectionOptions sets Locked before the
                // dtText pair is read, the message assignment is ignored. Enum.Parse throws on a
                // name that is not a member of SelectionOptions.
                if (pair.Key == "SelectionOptions")
                {
                    this.SelectionOption = (cuiRadioButtonTable.SelectionOptions)
                            System.Enum.Parse(typeof(cuiRadioButtonTable.SelectionOptions), pair.Value);
                }
                else if (pair.Key == "ReadOnly")
                {
                    this.ReadOnly = cuiFactory.parseBool(pair.Value);
                }
                else if (pair.Key == "dtText" && pair.Value != string.Empty)
                {
                    // The text already registered under this id is reused. A new text is made only
                    // when the lookup returns null.
                    dtTextInterface text = dtManager.getDTManager().getText(pair.Value, true);
                    if (text == null)
                    {
                        text = dtText.makeText(dtManager.getDTManager(), pair.Value, string.Empty, false);
                    }
                    CurrentSelectionMessage = text;
                }
            }
        }
        #endregion
    }
}
