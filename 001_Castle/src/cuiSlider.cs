/*
 * Implements a horizontal slider: a draggable button whose horizontal centre maps linearly onto
 * the range MinValue to MaxValue. The button is found or created on the first update and wrapped
 * in a WindowDragNDrop. Drag start, move and stop become the onStart, onSliderValueChange and
 * onStop events. Setting SliderValue or a limit, or resizing the window, moves the button to match
 * the value. Dragging works the other way and computes the value from the button's position.
 * ReadOnly disables dragging.
 */
using Castle.Generics;
using Castle.Units;
using System;
using System.Collections.Generic;

namespace Castle
{
    public class cuiSlider : cuiGameObjectWindow_Unity3D
    {
        //-----------------------------------------------------------------
        //  VARIABLES
        //-----------------------------------------------------------------
        #region VARIABLES
        private static cuiFactory.MakeWindowType makeCuiSliderDelegate;
        protected cuiButton button = null;
        protected WindowDragNDrop dragButton = null;
        /// <summary>
        /// The setters keep the value within minValue to maxValue; the defaults give a range of 0
        /// to 100.
        /// </summary>
        protected float maxValue = 100;
        protected float minValue = 0;
        protected float sliderValue = 0;
        private bool _ReadOnly = false;
        #endregion

        //-----------------------------------------------------------------
        //  PROPERTY EVENTS
        //-----------------------------------------------------------------
        #region PROPERTY EVENTS
        public ObservableEvent<cuiSlider> onStart = new ObservableEvent<cuiSlider>();
        /// <summary>
        /// Fired on each drag move with the value recomputed from the button position; setting
        /// SliderValue in code does not fire it.
        /// </summary>
        public ObservableEvent<cuiSlider, float> onSliderValueChange = new ObservableEvent<cuiSlider, float>();
        public ObservableEvent<cuiSlider> onStop = new ObservableEvent<cuiSlider>();
        #endregion

        //===================================================================
        //  CONSTRUCTORS
        //===================================================================
        #region CONSTRUCTORS
        protected cuiSlider(cuiWindow parent, string name) :
            base(parent, null, name)
        {
            // Button creation waits for the first update, and createButton removes itself
            // afterward.
            OnUpdateEvent += createButton;
        }

        public static void registerFactoryMethod()
        {
            string Type = "cuiSlider";

            if (makeCuiSliderDelegate == null)
                makeCuiSliderDelegate = new cuiFactory.MakeWindowType(makeCuiSlider);

            cuiFactory.addMakeTypeFunction(Type, makeCuiSliderDelegate);
        }

        public static cuiSlider makeCuiSlider(string name = "", List<cuiAttributePair> attributes = null,
                                         List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            cuiSlider window = new cuiSlider(parent, name);
            // A null list is skipped because setWindowDataAttributes enumerates it.
            if (attributes != null)
                window.setWindowDataAttributes(attributes);
            return window;
        }
        #endregion

        //-----------------------------------------------------------------
        //  EVENTS
        //-----------------------------------------------------------------
        #region EVENTS

        protected override bool updateWindowSize()
        {
            bool ret = base.updateWindowSize();
            if (ret)
            {
                // A resize changes the pixels per unit, so the button is repositioned to keep
                // showing the same value.
                handleSizeEvent();
            }
            return ret;
        }

        private void handleSizeEvent(cuiWindow sender = null)
        {
            updateButton();
        }
        #endregion

        //-----------------------------------------------------------------
        //  PROPERTIES
        //-----------------------------------------------------------------
        #region PROPERTIES
        protected virtual void createButton()
        {
            // Reuses an existing window named "Button". Only when none is found does it create one
            // at 23% of the slider's width and 73% of its height.
            button = getWindowByName("Button") as cuiButton;
            if (button == null)
            {
                button = Castle.cuiButton.makeButton(this, string.Empty, "Button");
                button.RelativeSize = new Castle.Units.Vector2f(0.23f, 0.73f);
            }

            dragButton = new WindowDragNDrop(button, this, false);

            dragButton.onStart += fire_onStart;
            dragButton.onStop += fire_onStop;
            dragButton.onMove += fire_onValueChange;

            // Applies any ReadOnly value that was set before the drag helper existed.
            dragButton.Disable = ReadOnly;

            // The self-assignment re-clamps the stored value against the current limits and
            // positions the button.
            SliderValue = SliderValue;

            updateButton();

            OnUpdateEvent -= createButton;
        }
        
        public cuiButton Button
        {
            get
            {
                // Reading Button before the first update creates it early; createButton then
                // removes itself from the update event, so it does not run again there.
                if (button == null)
                {
                    createButton();
                    return button;
                }
                return button;
            }
        }

        public float MinValue
        {
            get { return minValue; }
            set
            {
                minValue = value;
                // Only the lower bound is enforced here; the MaxValue setter handles the upper
                // one.
                if (sliderValue < minValue) sliderValue = minValue;
                updateButton();
            }
        }

        public float MaxValue
        {
            get { return maxValue; }
            set
            {
                maxValue = value;
                if (sliderValue > maxValue) sliderValue = maxValue;
                updateButton();
            }
        }

        protected void fire_onStart(object obj)
        {
            this.onStart.fire(this);
        }

        protected void fire_onValueChange(object obj)
        {
            // The field is written directly rather than through SliderValue, so updateButton does
            // not move the button the user is dragging.
            this.sliderValue = this.calculateValue();
            this.onSliderValueChange.fire(this, this.SliderValue);
        }

        protected void fire_onStop(object obj)
        {
            this.onStop.fire(this);
        }

        public float SliderValue
        {
            get { return sliderValue; }
            set
            {
                sliderValue = value;
                if (sliderValue < minValue) sliderValue = minValue;
                if (sliderValue > maxValue) sliderValue = maxValue;
                updateButton();
            }
        }

        public bool ReadOnly
        {
            get
            {
                return _ReadOnly;
            }
            set
            {
                _ReadOnly = value;
                // Before the button exists the flag is only stored, and createButton applies it
                // later.
                if (this.dragButton != null)
                {
                    this.dragButton.Disable = _ReadOnly;
                }
            }
        }

        protected virtual float calculateValue()
        {
            float ret = SliderValue;
            if (button != null)
            {
                // Example: range 0 to 100, width 200, button at x 90 and 20 wide gives centre 100,
                // times 100/200, which is 50. The result is clamped, so a centre dragged past
                // either end reads as that limit.
                ret = minValue + (button.Pos.x + button.Size.x / 2) * ((maxValue - minValue) / Size.x);
            }
            if (ret < minValue) ret = minValue;
            if (ret > maxValue) ret = maxValue;
            return ret;
        }

        protected virtual void updateButton()
        {

            if (button != null)
            {
                // Inverse of calculateValue: value 50 in a range of 0 to 100 over width 200 gives
                // 50 / 0.5 - 10 = 90. That puts the button's centre at x 100, and its y position
                // is kept.
                button.Pos = new Vector2i(((SliderValue - minValue) / ((maxValue - minValue) / Size.x)) - button.Size.x / 2, button.Pos.y);
            }
        }
        #endregion

        //-----------------------------------------------------------------
        //  SERIALIZATION
        //-----------------------------------------------------------------
        #region SERIALIZATION
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> result = base.getWindowDataAttributes();
            // Min and Max are written before SliderValue, so loading this list sets the limits
            // before the value is clamped.
            result.Add(cuiFactory.makeAttr("Min", minValue.ToString()));
            result.Add(cuiFactory.makeAttr("Max", maxValue.ToString()));
            result.Add(cuiFactory.makeAttr("SliderValue", SliderValue.ToString()));
            result.Add(cuiFactory.makeAttr("ReadOnly", ReadOnly.ToString()));
            return result;
        }

        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);
            foreach (cuiAttributePair pair in attributes)
            {
                if (pair.Key == "Min")
                {
                    // Limits go straight to the fields without clamping or moving the button.
                    // SliderValue goes through its setter and is clamped against the limits read
                    // so far. For example, with "SliderValue"=150 listed before "Max"=200, the
                    // value is first clamped to the default 100.
                    minValue = Convert.ToSingle(pair.value);
                }
                if (pair.Key == "Max")
                {
                    maxValue = Convert.ToSingle(pair.value);
                }
                if (pair.Key == "SliderValue")
                {
                    SliderValue = Convert.ToSingle(pair.value);
                }
                if (pair.Key == "ReadOnly")
                {
                    // bool.Parse accepts "True" and "False" as written by getWindowDataAttributes,
                    // ignoring case.
                    ReadOnly = bool.Parse(pair.value);
                }
            }
        }

        public override System.Type getUnityType()
        {
            // Returns the runtime type, so subclasses report themselves without overriding this.
            return GetType();
        }
        #endregion
    }
}
