/*
 * Shows a list of items as radio buttons built from a template layout and stacked in a button
 * group. The current choice is stored in the controller's model. Clicking a button or pressing
 * LEFT or RIGHT selects an item. Submit, ENTER, Back, ESC and BACKSPACE raise OnSubmit or OnBack.
 * Assigning ItemList is what creates the buttons, so the constructor must run first to load the
 * template and find the parent window. Buttons and items share an index, and that index is how a
 * click is mapped back to its item.
 */
using System;
using System.Collections.Generic;

using Castle;
using Castle.Units;
using CyleTia.Configuration;

namespace CyleTia
{
    public class ListSelectionView
    {
        public delegate void ListSelectionViewDelegate(ListSelectionView sender);
        public event ListSelectionViewDelegate OnSubmit;
        public event ListSelectionViewDelegate OnBack;

        public cuiButton submitButton;
        public cuiButton backButton;

        public string InstructionLabelValue
        {
            set
            {
                instructionLabel.Text.RawValue = value;
            }
            get
            {
                return instructionLabel.Text.RawValue;
            }
        }

        public string TitleLabelValue
        {
            set
            {
                titleLabel.Text.RawValue = value;
            }
            get
            {
                return titleLabel.Text.RawValue;
            }
        }

        private ListSelectionController controller;

        public CyleTia.Configuration.ListSelectionViewConfiguration configuration;

        private cuiWindow topWindow;

        private cuiLabel instructionLabel;
        private cuiLabel titleLabel;

        private cuiButton buttonTemplate;
        private cuiWindow buttonParent;

        /// <summary>
        /// Parallel to itemList: button i stands for item i.
        /// </summary>
        private List<cuiRadioButton> _moduleButtons = new List<cuiRadioButton>();
        private List<cuiRadioButton> moduleButtons { get { return _moduleButtons; } set { _moduleButtons = value; } }

        public cuiWindow TopWindow
        {
            get { return topWindow; }
        }

        private List<ListSelectionItem> itemList = new List<ListSelectionItem>();

        public List<ListSelectionItem> ItemList
        {
            set
            {
                itemList = value;

                // For each item, one button is copied from the template into the button group. The
                // button is named after the item and stores the item's name as its value.
                for (int i = 0; i < itemList.Count; i++)
                {
                    moduleButtons.Add(cuiFactory.make(buttonTemplate.getWindowData(), buttonParent) as cuiRadioButton);
                    moduleButtons[i].Name = itemList[i].Name + "Button";
                    moduleButtons[i].Value = itemList[i].Name;
                    // x centres the button in the parent. y starts at the centred value and
                    // subtracts relH*1.4*(count/2 - i) + 0.15, where relH is the button's relative
                    // height. So consecutive buttons are 1.4 button heights apart. With 4 items,
                    // i=0 subtracts 2.8*relH + 0.15 and i=3 subtracts -1.4*relH + 0.15.
                    moduleButtons[i].RelativePos = new Vector2f(((float)(buttonParent.Size.x / 2 - moduleButtons[i].Size.x / 2)) / (float)buttonParent.Size.x, (((float)(buttonParent.Size.y / 2 - moduleButtons[i].Size.y / 2)) / (float)buttonParent.Size.y - (moduleButtons[i].RelativeSize.y * 1.4f * ((itemList.Count / 2f) - i) + .15f)));
                    moduleButtons[i].onClickDelegate += onModuleButtonEvent;

                    // With the default limit of 45, the text keeps 43 characters. If the 43rd is a
                    // '.', two dots are added to give 45 characters ending "..."; otherwise three
                    // dots are added.
                    if (moduleButtons[i].Value.Length > this.configuration.TruncuateNamesLongerThan)
                    {
                        moduleButtons[i].Text.RawValue = moduleButtons[i].Value.Substring(0, configuration.TruncuateNamesLongerThan - 2);
                        if (moduleButtons[i].Text.RawValue[configuration.TruncuateNamesLongerThan - 3] == '.')
                        {
                            moduleButtons[i].Text.RawValue = moduleButtons[i].Text.RawValue + "..";
                        }
                        else
                        {
                            moduleButtons[i].Text.RawValue = moduleButtons[i].Text.RawValue + "...";
                        }
                    }
                }
            }
        }


        public ListSelectionView(ListSelectionController controller, CyleTia.Configuration.ListSelectionViewConfiguration configuration = null)
        {
            // A null configuration falls back to the default shared-asset layouts.
            if (configuration == null)
            {
                configuration = new CyleTia.Configuration.ListSelectionViewConfiguration();
            }

            this.configuration = configuration;

            cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
            reader.loadFromResource(this.configuration.ViewXMLPath);
            topWindow = reader.getTopWindow();

            buttonParent = topWindow.getWindowByName("ButtonGroup");

            titleLabel = topWindow.getWindowByName("Title") as cuiLabel;
            instructionLabel = topWindow.getWindowByName("InstructionLabel") as cuiLabel;

            submitButton = topWindow.getWindowByName("SubmitButton") as cuiButton;
            submitButton.onReleaseDelegate += onSubmitButton_Release;
            // Submit stays hidden until an item is picked in onModuleButtonEvent.
            submitButton.Show = false;

            backButton = topWindow.getWindowByName("BackButton") as cuiButton;
            backButton.onReleaseDelegate += onBackButton_Release;
            backButton.Show = false;

            // Key strokes come from the window manager, which sees them all; the handler checks
            // that the view is shown.
            cuiWindowManager_Unity.get().OnKeyEvent += onKeyStroke;

            // The same reader is reused for the button template. The view's top window is already
            // stored, so loading a second layout does not lose it.
            reader.loadFromResource(this.configuration.ButtonXMLPath);
            buttonTemplate = reader.getTopWindow() as cuiRadioButton;


            this.controller = controller;
        }

        protected void onKeyStroke(cuiKeyEvent ev)
        {
            // This is the visibility check the subscription relies on, since every view instance
            // receives every key.
            if (TopWindow.Show)
            {
                if (ev.isKey(Defines.Keycode.ENTER, cuiKeyEvent.KeyState.PRESS))
                {
                    send_OnSubmit();
                }
                else if (ev.isKey(Defines.Keycode.ESC, cuiKeyEvent.KeyState.PRESS))
                {
                    send_OnBack();
                }
                else if (ev.isKey(Defines.Keycode.BACKSPACE, cuiKeyEvent.KeyState.PRESS))
                {
                    send_OnBack();
                }
                else if (ev.isKey(Defines.Keycode.LEFT, cuiKeyEvent.KeyState.PRESS))
                {
                    // LEFT moves to the previous item and wraps to the last one. With no current
                    // item it starts from the last. For example, with 3 items and item 0 current,
                    // the index goes to -1 and then to 2.
                    int index = moduleButtons.Count - 1;
                    if (this.controller.model.CurrentItem != null)
                    {
                        index = itemList.IndexOf(this.controller.model.CurrentItem) - 1;
                    }
                    if (index < 0)
                    {
                        index = moduleButtons.Count - 1;
                    }

                    // The selection is made by clicking the button instead of setting the model
                    // directly.
                    moduleButtons[index].click(true);
                }
                else if (ev.isKey(Defines.Keycode.RIGHT, cuiKeyEvent.KeyState.PRESS))
                {
                    // RIGHT moves to the next item and wraps with a modulo. With 3 items and item
                    // 2 current, (2+1)%3 gives 0. With no current item it picks item 0.
                    int index = 0;
                    if (this.controller.model.CurrentItem != null)
                    {
                        index = itemList.IndexOf(this.controller.model.CurrentItem) + 1;
                    }
                    index = index % (itemList.Count);

                    moduleButtons[index].click(true);
                }
            }
        }

        private void onModuleButtonEvent(cuiButton sender)
        {

            submitButton.Show = true;
            // The sender's position in moduleButtons gives the index of the matching item in
            // itemList.
            this.controller.model.CurrentItem = (this.itemList[this.moduleButtons.IndexOf(sender as cuiRadioButton)]);
        }


        private void onSubmitButton_Release(cuiButton sender)
        {
            this.send_OnSubmit();
        }

        private void onBackButton_Release(cuiButton sender)
        {
            this.send_OnBack();
        }

        private void send_OnBack()
        {
            if (this.OnBack != null)
            {
                OnBack(this);
            }
        }

        private void send_OnSubmit()
        {
            if (this.OnSubmit != null)
            {
                OnSubmit(this);
            }
        }



    }
}
