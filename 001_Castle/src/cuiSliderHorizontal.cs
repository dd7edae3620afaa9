using System;
using System.Collections.Generic;
using Castle.Units;

namespace Castle{
    public class cuiSliderHorizontal : cuiSlider{
        #region "static methods"

        /// <summary>
        /// Cached so every registration call hands the factory the same delegate instance.
        /// </summary>
        private static cuiFactory.MakeWindowType m_MakeWindowTypeMethod;

        /// <summary>
        /// Register the make function for this type with the factory.
        /// </summary>
        public static void registerFactoryMethod(){
            // Must match the type name used in layout data for the factory to build this slider.
            string typename = "cuiSliderHorizontal";
            if (m_MakeWindowTypeMethod == null) {
                m_MakeWindowTypeMethod = new cuiFactory.MakeWindowType (makeCuiSliderHorizontal);
            }
            cuiFactory.addMakeTypeFunction (typename, m_MakeWindowTypeMethod);
        }

        /// <summary>
        /// Factory method for creating cuiSliderHorizontal objects.
        /// </summary>
        /// <returns>The new cuiSliderHorizontal object.</returns>
        /// <param name="name">The name the new object.</param>
        /// <param name="attributes">Attributes for the new object.</param>
        /// <param name="parent">The parent of the new object, null if this is the top most window.</param>
        public static cuiSliderHorizontal makeCuiSliderHorizontal(
            string name = "",
            List<cuiAttributePair> attributes = null,
            List<cuiWindowDataType> children = null,
            cuiWindow parent = null)
        {
            cuiSliderHorizontal retval = new cuiSliderHorizontal (parent, name);
            // With no attributes the slider keeps the defaults set by its constructor.
            if (attributes != null) {
                retval.setWindowDataAttributes (attributes);
            }

            return retval;
        }
        #endregion
        
        
        #region "constructor and instance methods"

        protected cuiSliderHorizontal(cuiWindow parent, string name) : base(parent, name){}
        
        /// <summary>
        /// Create a cuiButton to use as the dragBar.
        /// </summary>
        protected override void createButton()
        {
            base.createButton ();
            // Only Pos.x feeds calculateValue, so the drag button is held on its row.
            dragButton.LockY = true;
        }

        /// <summary>
        /// Compute new value for sliderValue based on the current position of the button.
        /// </summary>
        /// <returns>The calculated value.</returns>
        protected override float calculateValue()
        {
            // Without a button the current value is kept and only clamped below.
            float newSliderValue = SliderValue;
            if (button != null) {
                // Maps the button's centre, not its left edge, across the slider width. Example:
                // min 0, max 100, width 200, button 20 wide at x 90: centre 100 gives 0 + 100 *
                // (100 / 200) = 50.
                newSliderValue = minValue +
                    (button.Pos.x+button.Size.x/2)*
                    ((maxValue - minValue)/Size.x);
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
                // Inverse of calculateValue, putting the button's centre at the value's point.
                // Example: value 50 on the slider above gives 50 * 200 / 100 - 10 = 90. Assumes
                // maxValue differs from minValue.
                button.Pos = new Vector2i(
                    ((sliderValue - minValue) * Size.x) /
                    (maxValue - minValue) - button.Size.x/2,
                    button.Pos.y);
            }

            
        }
        #endregion

        #region cuiWindowDataType implementation

        /// <summary>
        /// Return the System.Type for the unity game object associated with this cui window. 
        /// </summary>
        public override Type getUnityType()
        {
            // Runtime type, so a subclass reports its own type rather than this one.
            return this.GetType();
        }
        #endregion
    }
}
