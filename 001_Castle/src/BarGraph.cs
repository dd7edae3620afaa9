/*
 * Draws a bar chart inside a table. Each bar is a child window in a table cell, and its length
 * along the chosen orientation is a 0–1 fraction taken from values. The first update after
 * construction finds or builds the bar windows and sizes them, then unsubscribes itself; later
 * writes to Values resize the bars at once. Values and bar widths round-trip through the factory's
 * attribute list as comma-separated invariant-culture strings. An optional per-bar animation moves
 * values toward targets by a fixed step each update frame. Its driver subscribes on the first
 * request and unsubscribes itself once every bar has arrived.
 */
using System.Collections.Generic;
using System.Globalization;
using Castle.Units;
using System;

namespace Castle
{
    public class BarGraph : Table
    {
        private BarGraph.Orientation orientation;
        public enum Orientation { Up, Down, Left, Right }

        /// <summary>
        /// Bar lengths as fractions of the cell; index i drives bars[i], so bars must hold a window
        /// for every index before SetBarSizes runs.
        /// </summary>
        private float[] values = new float[0];
        private string barResource;
        private float min;
        private float max;
        private float diff;
        private cuiWindow[] bars = new cuiWindow[0];
        /// <summary>
        /// Thickness of each bar across its cell, applied only by Update; index i pairs with
        /// values[i].
        /// </summary>
        private float[] barWidths = new float[0];

        /// <summary>
        /// Per-bar animation state filled by SetChangeBarSizeEvent: barI is 0 for shrinking, 1 for
        /// growing and -1 once the target is reached; val holds targets and upf the step per frame.
        /// The sValues setter allocates these only while they are null.
        /// </summary>
        private int[] barI;
        private float[] val;
        private float[] upf;

        private BarGraph.ChangeBarSizeDelegate changeBarSize;
        /// <summary>
        /// Receives EndBarGraph when an animation finishes; stored only by the call that starts an
        /// animation.
        /// </summary>
        private BarGraphCommunicator senderC;
        /// <summary>
        /// Scratch reference reused by Update while it walks the bars.
        /// </summary>
        private cuiWindow bar;

        protected BarGraph(cuiWindow parent, string name) : base(parent, name)
        {
            // Update removes itself after its first run, so the bars are built on the first frame,
            // after makeBarGraph has applied values, widths and resource from the attributes.
            this.OnUpdateEvent += Update;
        }

        private static cuiFactory.MakeWindowType barGraphFactory;
        public static void registerFactoryMethod()
        {
            string ID = "BarGraph";
            // The delegate is cached, so repeated registrations give the factory the same instance
            // under the BarGraph ID.
            if (barGraphFactory == null)
                barGraphFactory = new cuiFactory.MakeWindowType(makeBarGraph);
            cuiFactory.addMakeTypeFunction(ID, barGraphFactory);
        }

        /// <summary>
        /// Builds the graph under parent and applies the attributes when given. Setting Values
        /// through attributes only parses them, because the bar windows are not made until the
        /// first update.
        /// </summary>
        public static BarGraph makeBarGraph(string name = "", List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            BarGraph barGraph;

            barGraph = new BarGraph(parent, name);
            if (attributes != null)
                barGraph.setWindowDataAttributes(attributes);

            return barGraph;
        }

        public float Min
        {
            get { return min; }
            // Each bound setter refreshes diff = max - min, which CalcBarSizes divides by; with
            // min 0 and max 200, a raw 50 maps to 0.25.
            set { min = value; Diff(); }
        }

        public int iMin
        {
            // The cast truncates toward zero, so a min of -1.5 reads as -1.
            get { return (int)min; }
            set { min = value; Diff(); }
        }

        public float Max
        {
            get { return max; }
            set { max = value; Diff(); }
        }

        public int iMax
        {
            get { return (int)max; }
            set { max = value; Diff(); }
        }

        private float Diff()
        {
            return diff = max - min;
        }

        public BarGraph.Orientation GraphOrientation
        {
            get { return orientation; }
            set { orientation = value; }
        }

        public float[] Values
        {
            get { return values; }

            set
            {
                // The array is kept by reference and resized into the bars at once, so this needs
                // bars already filled by Update.
                values = value;
                SetBarSizes();
            }
        }

        public string sValues
        {
            get
            {
                // Joins with commas and no trailing separator, e.g. {0.2, 0.5} gives "0.2,0.5"; an
                // empty array gives an empty string.
                string ret = string.Empty;

                if (values.Length > 0)
                {
                    for (int i = 0; i < values.Length - 1; ++i)
                    {
                        ret = ret + values[i].ToString(CultureInfo.InvariantCulture) + ",";
                    }
                    ret = ret + values[values.Length - 1].ToString(CultureInfo.InvariantCulture);
                }

                return ret;
            }

            // Parses a comma-separated list, e.g. "0.2,0.5" gives two values. It does not resize
            // bars; Convert.ToSingle uses the invariant culture and throws on bad or empty entries.
            set
            {
                string[] split = value.Split(',');
                values = new float[split.Length];

                // Bar windows are dropped only when the count changes; Update fills the new slots
                // by finding or making the Bar windows again.
                if (bars.Length != split.Length)
                {
                    bars = new cuiWindow[split.Length];
                }

                if(barI == null)
                {
                    barI = new int[split.Length];
                }

                if(val == null)
                {
                    val = new float[split.Length];
                }

                if(upf == null)
                {
                    upf = new float[split.Length];
                }

                for (int i = 0; i < split.Length; ++i)
                {
                    values[i] = Convert.ToSingle(split[i], CultureInfo.InvariantCulture);
                }
            }
        }

        public float[] BarWidths
        {
            get { return barWidths; }
            set
            {
                barWidths = value;
            }
        }

        public string sBarWidths
        {
            get
            {
                // Same format as sValues.
                string ret = string.Empty;

                if (barWidths.Length > 0)
                {
                    for (int i = 0; i < barWidths.Length - 1; ++i)
                    {
                        ret = ret + barWidths[i].ToString(CultureInfo.InvariantCulture) + ",";
                    }
                    ret = ret + barWidths[barWidths.Length - 1].ToString(CultureInfo.InvariantCulture);
                }

                return ret;
            }

            set
            {
                // Parses the same way as the sValues setter and throws on the same entries; widths
                // reach the windows only through Update, which runs once after construction.
                string[] split = value.Split(',');
                barWidths = new float[split.Length];

                if (bars.Length == split.Length)
                {
                    bars = new cuiWindow[split.Length];
                }

                for (int i = 0; i < split.Length; ++i)
                {
                    barWidths[i] = Convert.ToSingle(split[i], CultureInfo.InvariantCulture);
                }
            }
        }

        public cuiWindow[] Bars
        {
            get { return bars; }
            set { bars = value; }
        }

        public string BarResource
        {
            get { return barResource; }
            set
            {
                barResource = value;
            }
        }

        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            // Orientation is written as its integer value, which setWindowDataAttributes casts
            // back; e.g. Left is stored as 2.
            List<cuiAttributePair> atts = base.getWindowDataAttributes();

            atts.Add(cuiFactory.makeAttr("Orientation", (int)this.GraphOrientation));
            atts.Add(cuiFactory.makeAttr("Values", this.sValues));
            atts.Add(cuiFactory.makeAttr("BarResource", this.BarResource));
            atts.Add(cuiFactory.makeAttr("BarWidths", this.sBarWidths));

            return atts;
        }

        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);

            cuiAttributePair att = null;
            // Attributes apply in list order; keys not matched here are handled only by the base
            // class.
            for (int i = 0; i < attributes.Count; ++i)
            {
                att = attributes[i];
                if (att.Key == "Orientation")
                {
                    this.GraphOrientation = (Orientation)Convert.ToInt32(att.Value);
                }
                else if (att.Key == "Values")
                {
                    this.sValues = att.Value;
                }
                else if (att.Key == "BarResource")
                {
                    this.BarResource = att.value;
                }
                else if (att.Key == "BarWidths")
                {
                    this.sBarWidths = att.Value;
                }
            }
        }

        /// <summary>
        /// Up sets the height to the value and moves the top edge to 1 - value, so the bar stands
        /// on the cell's bottom; 0.3 gives size 0.3 at y 0.7. Down keeps the position Update set
        /// (0) and hangs from the top. Left mirrors Up along x against the right edge, and the
        /// final branch, Right, grows from the left edge.
        /// </summary>
        public void SetBarSizes()
        {
            if (this.orientation == Orientation.Up)
            {
                for (int i = 0; i < this.values.Length; i++)
                {
                    this.bars[i].RelativeSize = new Vector2f(this.bars[i].RelativeSize.x, this.values[i]);
                    this.bars[i].RelativePos = new Vector2f(this.bars[i].RelativePos.x, 1.0f - this.values[i]);
                }
            }
            else if (this.orientation == Orientation.Down)
            {
                for (int i = 0; i < this.values.Length; i++)
                {
                    this.bars[i].RelativeSize = new Vector2f(this.bars[i].RelativeSize.x, this.values[i]);
                }
            }
            else if (this.orientation == Orientation.Left)
            {
                for (int i = 0; i < this.values.Length; i++)
                {
                    this.bars[i].RelativeSize = new Vector2f(this.values[i], this.bars[i].RelativeSize.y);
                    this.bars[i].RelativePos = new Vector2f(1.0f - this.values[i], this.bars[i].RelativePos.y);
                }
            }
            else
            {
                for (int i = 0; i < this.values.Length; i++)
                {
                    this.bars[i].RelativeSize = new Vector2f(this.values[i], this.bars[i].RelativeSize.y);
                }
            }
        }

        private void CalcBarSizes(float[] numbs)
        {
            try
            {
                // Maps raw numbers into 0–1 using min and diff; numbs must be no longer than
                // values.
                for (int i = 0; i < numbs.Length; i++)
                {
                    values[i] = (numbs[i] - min) / diff;
                }
            }
            catch
            {
                UnityEngine.Debug.LogError("The difference between max and min is 0. Division by 0 is impossible. Have you initialized max and min?");
            }
        }

        private void CalcBarSizes(int[] numbs)
        {
            try
            {
                for (int i = 0; i < numbs.Length; i++)
                {
                    values[i] = (numbs[i] - min) / diff;
                }
            }
            catch
            {
                UnityEngine.Debug.LogError("The difference between max and min is 0. Division by 0 is impossible. Have you initialized max and min?");
            }
        }

        /// <summary>
        /// Receives the shared per-bar arrays (direction flags, targets and step per frame) plus
        /// the object to notify when done.
        /// </summary>
        public delegate void ChangeBarSizeDelegate(int[] barIndex, float[] value, float[] unitsPerFrame, BarGraphCommunicator sender);

        public event BarGraph.ChangeBarSizeDelegate ChangeBarSizeEvent
        {
            add
            {
                // Lock-free add: retries CompareExchange until no other thread replaced
                // changeBarSize between the read and the swap, so concurrent subscribers are kept.
                // remove works the same way.
                BarGraph.ChangeBarSizeDelegate changeSizeDelegate = this.changeBarSize;
                BarGraph.ChangeBarSizeDelegate changeSizeDelegate2;
                do
                {
                    changeSizeDelegate2 = changeSizeDelegate;
                    changeSizeDelegate = System.Threading.Interlocked.CompareExchange<BarGraph.ChangeBarSizeDelegate>(ref this.changeBarSize, (BarGraph.ChangeBarSizeDelegate)Delegate.Combine(changeSizeDelegate2, value), changeSizeDelegate);
                }
                while (changeSizeDelegate != changeSizeDelegate2);
            }
            remove
            {
                BarGraph.ChangeBarSizeDelegate changeSizeDelegate = this.changeBarSize;
                BarGraph.ChangeBarSizeDelegate changeSizeDelegate2;
                do
                {
                    changeSizeDelegate2 = changeSizeDelegate;
                    changeSizeDelegate = System.Threading.Interlocked.CompareExchange<BarGraph.ChangeBarSizeDelegate>(ref this.changeBarSize, (BarGraph.ChangeBarSizeDelegate)Delegate.Remove(changeSizeDelegate2, value), changeSizeDelegate);
                }
                while (changeSizeDelegate != changeSizeDelegate2);
            }
        }

        /// <summary>
        /// Queues one bar's move toward value at unitsPerFrame per update; the index must be valid
        /// in val, upf, barI and Values. Several bars can move together: only the call made while
        /// no handler is attached subscribes the per-frame driver and stores sender, and later
        /// calls just add targets.
        /// </summary>
        public void SetChangeBarSizeEvent(int barIndex, float value, float unitsPerFrame, BarGraphCommunicator sender = null)
        {
            val[barIndex] = value;
            upf[barIndex] = unitsPerFrame;

            // Direction is fixed here: a current 0.8 toward 0.5 gives 0 (shrink); an equal value
            // gives 1, which finishes on the next frame.
            if (Values[barIndex] > value)
            {
                barI[barIndex] = 0;
            }
            else
            {
                barI[barIndex] = 1;
            }

            if (changeBarSize == null)
            {
                this.senderC = sender;
                this.ChangeBarSizeEvent += ChangeBarSizes;
                this.OnUpdateEvent += UpdateBarSizes;
            }
        }

        /// <summary>
        /// Moves every bar one step per call and changes barID in place; since UpdateBarSizes
        /// passes the barI field itself, a bar marked -1 stays finished across frames. Trace: 0.25
        /// toward 0.5 at 0.125 goes to 0.375, then 0.5, then the next frame finds it not below the
        /// target, snaps it and marks -1. One more frame with all marks at -1 ends the animation. A
        /// step that passes the target shows the overshoot for one frame before snapping.
        /// </summary>
        public void ChangeBarSizes(int[] barID, float[] vals, float[] unitsPerFrame, BarGraphCommunicator sender)
        {
            bool SizesDone = true;
            for (int i = 0; i < vals.Length; ++i)
            {
                if (barID[i] == 0)
                {
                    SizesDone = false;
                    if (values[i] > vals[i])
                    {
                        values[i] -= unitsPerFrame[i];
                    }
                    else
                    {
                        values[i] = vals[i];
                        barID[i] = -1;
                    }
                }
                else if (barID[i] == 1)
                {
                    SizesDone = false;
                    if (values[i] < vals[i])
                    {
                        values[i] += unitsPerFrame[i];
                    }
                    else
                    {
                        values[i] = vals[i];
                        barID[i] = -1;
                    }
                }
            }

            // Applied every frame, including the final one where nothing moved.
            SetBarSizes();

            // With no other subscribers, removing both handlers leaves changeBarSize null, so the
            // next SetChangeBarSizeEvent starts a fresh animation.
            if (SizesDone == true)
            {
                if (sender != null)
                {
                    sender.EndBarGraph();
                }
                this.ChangeBarSizeEvent -= ChangeBarSizes;
                this.OnUpdateEvent -= UpdateBarSizes;
            }
        }

        /*
         Callback Methods
         */
        protected override void Update()
        {
            base.Update();

            // Up and Down put bar i in the cell named Cell(i+1,0). Left and Right use Cell(last
            // column index, i) and build nothing while columnSizes is empty.
            if (this.orientation == Orientation.Up || this.orientation == Orientation.Down)
            {
                for (int i = 0; i < this.values.Length; ++i)
                {
                    bar = getSubWindowByName("Cell(" + (i + 1) + ",0)").getSubWindowByName("Bar" + i);
                    // An existing Bar window is reused; otherwise one is made with the BarResource
                    // graphic as its background.
                    if (bar == null)
                    {
                        bar = cuiWindow.makeWindow(getSubWindowByName("Cell(" + (i + 1) + ",0)"), "Bar" + i);
                        bar.Background = cuiGraphicControl.makeGraphicControl(bar, this.BarResource, bar.Name);
                    }

                    // Full length for now; SetBarSizes below replaces the length along the
                    // orientation with the value.
                    bar.RelativeSize = new Vector2f(this.barWidths[i], 1f);
                    bar.RelativePos = new Vector2f(0.0f, 0.0f);

                    bar.Background.RelativeSize = new Vector2f(1.0f, 1.0f);

                    this.bars[i] = bar;
                }
            }
            else
            {
                if (this.columnSizes.Length > 0)
                {
                    for (int i = 0; i < this.values.Length; ++i)
                    {
                        bar = getSubWindowByName("Cell(" + (this.columnSizes.Length - 1) + "," + i + ")").getSubWindowByName("Bar" + i);
                        if (bar == null)
                        {
                            bar = cuiWindow.makeWindow(getSubWindowByName("Cell(" + (this.columnSizes.Length - 1) + "," + i + ")"), "Bar" + i);
                            bar.Background = cuiGraphicControl.makeGraphicControl(bar, this.BarResource, bar.Name);
                        }

                        bar.RelativeSize = new Vector2f(1.0f, this.barWidths[i]);
                        bar.RelativePos = new Vector2f(0.0f, 0.0f);

                        bar.Background.RelativeSize = new Vector2f(1.0f, 1.0f);

                        this.bars[i] = bar;
                    }
                }
            }

            SetBarSizes();

            // One-shot: later frames leave the bars to Values writes and the animation.
            this.OnUpdateEvent -= Update;
        }

        /// <summary>
        /// Per-frame driver while an animation runs; passes the shared state arrays to every
        /// subscriber.
        /// </summary>
        private void UpdateBarSizes()
        {
            if (changeBarSize != null)
            {
                this.changeBarSize(barI, val, upf, senderC);
            }
        }
    }
}
