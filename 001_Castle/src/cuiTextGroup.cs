/*
 * Window that groups a text area named "TextField" with its surroundings. A left-button release
 * outside both the group and the field takes focus away from an editable field. It registers with
 * the factory under "cuiTextGroup". While loading attributes, it records its layout values and
 * asks the dt manager for any text id, calling makeText when that id is absent.
 */
using UnityEngine;
using System.Collections.Generic;
using Castle;

namespace Castle
{
    //class for windows that should behave as a whole
    public class cuiTextGroup: cuiWindow_Unity3D
    {
        /// <summary>
        /// Filled from the Size, Pos, RelativeSize and RelativePos attributes as they are loaded.
        /// </summary>
        Castle.Units.Vector2i originalSize;
        Castle.Units.Vector2i originalPos;
        Castle.Units.Vector2f originalSizeRelative;
        Castle.Units.Vector2f originalPosRelative;
        private cuiTextArea textField;

        protected cuiTextGroup(cuiWindow parent,string name):base(parent,name)
        {
            cuiVirtualKeyboard.onKeyboardCloseEvent += ()=>{
            };
        }
		
        /// <summary>
        /// Registers makeTextGroup under "cuiTextGroup"; the delegate is cached, so repeated calls
        /// pass the same one.
        /// </summary>
        public static void registerFactoryMethod()
        {
            string unityType="cuiTextGroup";
            if(windowFactoryMethod==null)
            {
                windowFactoryMethod=makeTextGroup;
            }
            cuiFactory.addMakeTypeFunction(unityType, windowFactoryMethod);
        }
        public static cuiTextGroup makeTextGroup(string name="",
                                         List<cuiAttributePair> attributes = null,
                                         List<cuiWindowDataType> children = null,
                                         cuiWindow parent = null)
        {
            cuiTextGroup window = new cuiTextGroup(parent, name);
            // The attributes may be null here; the loop in setWindowDataAttributes checks for
            // that.
            window.setWindowDataAttributes(attributes);
            return window;
        }

        private cuiTextArea TextField
        {
            // Looks up the child named "TextField" on first use and caches it. While no such child
            // exists, every access retries the lookup, and a child of another type gives null.
            get
            {
                if (textField == null)
                {
                    textField = getWindowByName("TextField") as cuiTextArea;
                }
                return textField;
            }
        }

        protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
        {
            // Skips events that are already used and does not call the base handler.
            if (!mouseEvent.Used)
            {
                if (mouseEvent.button(0) == cuiMouseEvent.MouseState.RELEASE)
                {
                    if (TextField != null && !TextField.ReadOnly)
                    {
                        // Focus is dropped only when the release lands outside both the group and
                        // the field; a release inside either one keeps it.
                        if (!containsScreenPos(mouseEvent.Pos) && !textField.containsScreenPos(mouseEvent.Pos))
                        {
                            TextField.Focused = false;
                        }
                    }
                }
            }
        }

        public override System.Type getUnityType()
        {
            return typeof(cuiTextGroup);
        }
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> attrList = base.getWindowDataAttributes();
            return attrList;
        }

        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);
            cuiAttributePair attr = null;
            for (int ii = 0; attributes != null && ii < attributes.Count; ++ii)
            {
                attr = attributes[ii];
                if (attr.Key == "SelectionOptions")
                {
                    // SelectionOptions is skipped before the checks below.
                    continue;
                }
                if (attr.Key == "dtText")
                {
                    if (attr.Value != string.Empty)
                    {
                        // Asks the dt manager for this text id and, when getText returns null,
                        // calls makeText with an empty string for it.
                        dtTextInterface text = dtManager.getDTManager().getText(attr.Value, true);
                        if (text == null)
                        {
                            text = dtText.makeText(dtManager.getDTManager(), attr.Value, string.Empty, false);
                        }
                    }
                }
                if (attr.Key == "Size")
                {
                    // Each layout key is parsed with the factory's parser into its own field, in
                    // addition to the base call above.
                    originalSize = cuiFactory.parseSize(attr.Value);
                }
                if (attr.Key == "RelativeSize")
                {
                    originalSizeRelative = cuiFactory.parseVector2f(attr.Value);
                }
                if (attr.Key == "Pos")
                {
                    originalPos = cuiFactory.parsePos(attr.Value);
                }
                if (attr.Key == "RelativePos")
                {
                    originalPosRelative = cuiFactory.parseVector2f(attr.Value);
                }
            }
        }

        /// <summary>
        /// Factory delegate, set once by registerFactoryMethod and reused afterwards.
        /// </summary>
        private static cuiFactory.MakeWindowType windowFactoryMethod;
    }
}
