using System;
using System.Collections.Generic;
using Castle.Units;

namespace Castle{
    public class cuiSliderVertical : cuiSlider{
        #region "static methods"

        /// <summary>
        /// Cached so repeated registration reuses one delegate instance.
        /// </summary>
        private static cuiFactory.MakeWindowType m_MakeWindowTypeMethod;

        /// <summary>
        /// Register the make function for this type with the factory.
        /// </summary>
        public static void registerFactoryMethod(){
            // Layout data must name this exact string to get a vertical slider from the factory.
            string typename = "cuiSliderVertical";
            if (m_MakeWindowTypeMethod == null) {
                m_MakeWindowTypeMethod = new cuiFactory.MakeWindowType (makeCuiSliderVertical);
            }
            cuiFactory.addMakeTypeFunction (typename, m_MakeWindowTypeMethod);
        }

        /// <summary>
        /// Factory method for creating cuiSliderVertical objects.
        /// </summary>
        /// <returns>The new cuiSliderVertical object.</returns>
        /// <param name="name">The name the new object.</param>
        /// <param name="attributes">Attributes for the new object.</param>
        /// <param name="children">Windows to add as children.</param>
        /// <param name="parent">The parent of the new object, null if this is the top most window.</param>
        public static cuiSliderVertical makeCuiSliderVertical(
            string name = "",
            List<cuiAttributePair> attributes = null,
            List<cuiWindowDataType> children = null,
            cuiWindow parent = null)
        {
                        cuiSliderVertical retval = new cuiSliderVertical(parent, name);
            if (attributes != null)
                retval.setWindowDataAttributes(attributes);
            return retval;
        }

        #endregion

        #region "constructor and instance methods"

        protected cuiSliderVertical(cuiWindow parent, string name) : base(parent, name){}

        /// <summary>
        /// Create a cuiButton to use as the dragBar.
        /// </summary>
        protected override void createButton()
        {
            base.createButton ();
            // Only Pos.y feeds calculateValue, so the drag button is held on its column.
            dragButton.LockX = true;
        }

        /// <summary>
        /// Compute new value for sliderValue based on the current position of the button.
        /// </summary>
        /// <returns>The calculated value.</returns>
        protected override float calculateValue()
        {
            // Without a button the current value stands and is only clamped below.
            float newSliderValue = SliderValue;
            if (button != null) {
                // Maps the button's centre along the slider height. Example: min 0, max 10, height
                // 100, button 10 tall at y 45: centre 50 gives 0 + 50 * (10 / 100) = 5.
                newSliderValue = minValue +
                    (button.Pos.y + button.Size.y/2)*
                    ((maxValue - minValue)/Size.y);
            }

            // enforce the limits.
            if (newSliderValue < minValue) {
                newSliderValue = minValue;
            }
            if (newSliderValue > maxValue) {
                newSliderValue = maxValue;
            }

            return newSliderValue;
        }

        /// <summary>
        /// Update the position of the drag button based on sliderValue.
        /// </summary>
        protected override void updateButton()
        {
            if (button != null) {
                // Inverse of calculateValue. Example: value 5 on the slider above gives 5 * 100 /
                // 10 - 5 = 45. Assumes maxValue differs from minValue.
                button.Pos = new Vector2i(
                    button.Pos.x,
                    ((sliderValue - minValue) * Size.y) /
                    (maxValue - minValue) - button.Size.y/2);
            }


        }
        #endregion

        #region cuiWindowDataType implementation

        /// <summary>
        /// Return the System.Type for the unity game object associated with this cui window. 
        /// </summary>
        public override Type getUnityType()
        {
            // Runtime type, so a subclass reports its own type.
            return this.GetType();
        }
        #endregion
    }
}
