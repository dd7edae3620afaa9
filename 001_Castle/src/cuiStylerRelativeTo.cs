/*
 * Positions and sizes a target window as fractions of a source window's size. The position is
 * placed from the source's screen position and then expressed in the target parent's local
 * coordinates. calculateRegion does the work for all three styler interfaces, so calculatePosition
 * and calculateSize each compute both position and size; apply runs it on the target and writes
 * back only the parts that changed. Source size and screen-position events, filtered against
 * cached last values, call apply, as does every property setter. An offset, fixed or scaled by the
 * target's size, moves the position. A padding, fixed or scaled by the viewport, is added to the
 * size, and serialization writes whichever form of each is active.
 */
using System;
using System.Collections.Generic;
using Castle;
using Castle.Units;
namespace Castle
{
    /// <summary>
    /// Works the same as cuiStylerScreenRelative except it uses the source window to calculate the positions and sizes, ScreenRelative uses the entire resolution to adjust the target.
    /// RelativeTo uses just the source's size. Otherwise this should act the same.
    /// </summary>
    public class cuiStylerRelativeTo : cuiStyler_Sourced, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler
    {
        /// <summary>
        /// Chooses which source dimension scales each component. WIDTHHEIGHT scales x by the source
        /// width and y by its height. WIDTH and HEIGHT scale both components by one dimension,
        /// which keeps their ratio. WIDTHONLY and HEIGHTONLY change one component and keep the
        /// other, and NONE leaves the value as it is.
        /// </summary>
        public enum RelativeOptions
        {
            NONE,
            WIDTHHEIGHT,
            WIDTH,
            HEIGHT,
            WIDTHONLY,
            HEIGHTONLY
        }
        /// <summary>
        /// Sets the mode and the fraction together and applies once, with no check for change.
        /// Setting SizeOptions and RelativeSize separately can apply twice. Returns this for
        /// chaining.
        /// </summary>
        public cuiStylerRelativeTo setSize(RelativeOptions options, Vector2f relative)
        {
            this.sizeOptions = options;
            this.size = relative;
            apply();
            return this;
        }
        public cuiStylerRelativeTo setPos(RelativeOptions options, Vector2f relative)
        {
            this.posOptions = options;
            this.pos = relative;
            apply();
            return this;
        }

        /// <summary>
        /// The last source size and screen position seen by the event handlers, so repeated events
        /// with unchanged values skip apply. Both start at zero, so a first event that reports a
        /// zero size or a zero position is ignored.
        /// </summary>
        Vector2i sizeSourceCache = Vector2i.ZERO;
        Vector2i screenPosSourceCache = Vector2i.ZERO;

        public RelativeOptions SizeOptions
        {
            get { return sizeOptions; }
            set
            {
                // Applies only on a real change; the same holds for the other three mode and
                // fraction setters below.
                if (value != sizeOptions)
                {
                    sizeOptions = value;
                    apply();
                }
            }
        }
        public RelativeOptions PosOptions
        {
            get { return posOptions; }
            set
            {
                if (value != posOptions)
                {
                    posOptions = value;
                    apply();
                }
            }
        }


        public Vector2f RelativeSize
        {
            get { return size; }
            set
            {
                if (value != size)
                {
                    size = value;
                    apply();
                }
            }
        }
        public Vector2f RelativePos
        {
            get { return pos; }
            set
            {
                if (value != pos)
                {
                    pos = value;
                    apply();
                }
            }
        }

        /// <summary>
        /// useRelativeOffset chooses between offset in pixels and relativeOffset as fractions of
        /// the target region's size. The Offset and RelativeOffset setters switch it.
        /// </summary>
        bool useRelativeOffset = false;
        Vector2i offset = Vector2i.ZERO;
        Vector2f relativeOffset = Vector2f.ZERO;

        /// <summary>
        /// useScreenRelativePadding likewise chooses between padding in pixels and
        /// screenRelativePadding as fractions of the viewport's screen size.
        /// </summary>
        Vector2i padding = Vector2i.ZERO;
        Vector2f screenRelativePadding = Vector2f.ZERO;
        bool useScreenRelativePadding = false;


        RelativeOptions sizeOptions = RelativeOptions.NONE;
        RelativeOptions posOptions = RelativeOptions.NONE;
        Vector2f size;
        Vector2f pos;

        public cuiStylerRelativeTo() : base() { }
        public cuiStylerRelativeTo(cuiStylerRelativeTo copy)
            : base(copy)
        {
            // Copies the modes and fractions only. Offset, padding, their mode flags and the
            // caches take their defaults in the copy.
            size = copy.size;
            pos = copy.pos;
            posOptions = copy.posOptions;
            sizeOptions = copy.sizeOptions;
        }



        #region INTERFACE STUFF
        public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
        {
            // Both interface methods compute the full region, position and size together. The copy
            // made here is replaced by calculateRegion's out value.
            newRegion = new WindowRegion(region);
            return calculateRegion(window, region, out newRegion);
        }
        public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
        {
            newRegion = new WindowRegion(region);
            return calculateRegion(window, region, out newRegion);
        }

        public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
        {
            bool changedInGeneral = false;
            newRegion = new WindowRegion(region);


            // Without a source, the out region is an unchanged copy, and false signals that
            // nothing needs applying.
            if (Source == null)
            {
                return false;
            }

            Vector2i parentPos = new Vector2i(0, 0);
            Vector2i pos = region.Pos;


            // The result is local to the target's parent, so the parent's screen position is
            // subtracted. Without a parent the source's screen position is used as is.
            if (Target.Parent != null)
            {
                parentPos = Target.Parent.ScreenPos;
            }

            // POSITION
            if (posOptions == RelativeOptions.HEIGHT)
            {
                float x = (this.pos.x * Source.Size.y);
                float y = (this.pos.y * Source.Size.y);
                pos = new Vector2i(x, y) - parentPos + Source.ScreenPos + getAppliableOffset(region);
            }
            else if (posOptions == RelativeOptions.WIDTH)
            {
                float x = (this.pos.x * Source.Size.x);
                float y = (this.pos.y * Source.Size.x);
                pos = new Vector2i(x, y) - parentPos + Source.ScreenPos + getAppliableOffset(region);
            }
            else if (posOptions == RelativeOptions.WIDTHHEIGHT)
            {
                // Example: fractions (0.5, 0.25), source size (200, 100) at screen (10, 20),
                // parent at (5, 5) and zero offset. The scaled point is (100, 25), so the local
                // position is (100, 25) - (5, 5) + (10, 20) = (105, 40).
                float x = (this.pos.x * Source.Size.x);
                float y = (this.pos.y * Source.Size.y);
                pos = new Vector2i(x, y) - parentPos + Source.ScreenPos + getAppliableOffset(region);
            }
            else if (posOptions == RelativeOptions.WIDTHONLY)
            {
                float x = (this.pos.x * Source.Size.x);
                // Keeps the region's current y; only x goes through the parent, source and offset
                // terms.
                Vector2i shifted = new Vector2i(x, 0) - parentPos + Source.ScreenPos + getAppliableOffset(region);
                pos = new Vector2i(shifted.x, region.Pos.y);
            }
            else if (posOptions == RelativeOptions.HEIGHTONLY)
            {
                float y = (this.pos.y * Source.Size.y);
                Vector2i shifted = new Vector2i(0, y) - parentPos + Source.ScreenPos + getAppliableOffset(region);
                pos = new Vector2i(region.Pos.x, shifted.y);
            }
            // A position is written only if it changed. It is set in Local coordinates, and the
            // window is passed to calculatePositionFromWindow.
            if (pos != region.Pos)
            {
                newRegion.PositionCoordinates = cuiWindow.Coordinates.Local;
                newRegion.Pos = pos;
                newRegion.calculatePositionFromWindow(window);
                changedInGeneral = true;
            }
            if (Source == null)
            {
                return false;
            }
            
            //SIZE
            Vector2i s = region.Size;
            if (sizeOptions == RelativeOptions.HEIGHT)
            {
                s = new Vector2i(this.size.x * Source.Size.y, this.size.y * Source.Size.y);
            }
            else if (sizeOptions == RelativeOptions.WIDTH)
            {
                s = new Vector2i(this.size.x * Source.Size.x, this.size.y * Source.Size.x);
            }
            else if (sizeOptions == RelativeOptions.WIDTHHEIGHT)
            {
                s = new Vector2i(this.size.x * Source.Size.x, this.size.y * Source.Size.y);
            }
            else if (sizeOptions == RelativeOptions.WIDTHONLY)
            {
                // WIDTHONLY and HEIGHTONLY take the kept component from the target's current size,
                // not from the region passed in.
                s = new Vector2i(this.size.x * Source.Size.x, Target.Size.y);
            }
            else if (sizeOptions == RelativeOptions.HEIGHTONLY)
            {
                s = new Vector2i(Target.Size.x, this.size.y * Source.Size.y);
            }
            // Padding is added after scaling and before the comparison. Example: WIDTH with
            // fractions (0.5, 0.5) and source width 200 gives (100, 100). Padding (4, 0) makes
            // that (104, 100), which is written only if the region's size differs.
            if (s + this.Padding != region.Size)
            {
                newRegion.SizeCoordinates = cuiWindow.Coordinates.Local;
                newRegion.Size = s + this.Padding;

                newRegion.calculateSizeFromWindow(window);
                changedInGeneral = true;
            }
            return changedInGeneral;
        }

        #endregion


        public override void apply()
        {
            // Skips the work when re-entered, when either window is missing, when the source is
            // the target itself, or before the target has a window manager.
            if (preventFallacy || Target == null || Source == null || Source == Target || Target.WindowManager == null)
            {
                return;
            }
            preventFallacy = true;
            WindowRegion newRegion;
            if (calculateRegion(Target, Target.WindowRegion, out newRegion))
            {
                // Size is written before position, and each only if it differs, so an unchanged
                // part is not set on the target again.
                if (Target.WindowRegion.Size != newRegion.Size)
                {
                    Target.Size = newRegion.Size;
                }
                if (Target.WindowRegion.Pos != newRegion.Pos)
                {
                    Target.Pos = newRegion.Pos;
                }
            }
            preventFallacy = false;

        }
        public override cuiStyler copy()
        {
            return new cuiStylerRelativeTo(this);
        }
        /// <summary>
        /// Only the source is watched; changes to the target's own size or position do not reapply
        /// here.
        /// </summary>
        protected override void removeSourceEvents(cuiWindow win)
        {
            win.OnSizeEvent -= sourceEventSize;
            win.OnScreenPosEvent -= sourceEventScreenPos;
        }
        protected override void addSourceEvents(cuiWindow win)
        {
            win.OnSizeEvent += sourceEventSize;
            win.OnScreenPosEvent += sourceEventScreenPos;
        }
        /// <summary>
        /// These public wrappers let other code forward source events into the same cached
        /// handlers.
        /// </summary>
        public void SourceEventSize(cuiWindow sender)
        {
            this.sourceEventSize(sender);
        }
        protected void sourceEventSize(cuiWindow sender)
        {
            // A size event matters to both parts, because every position mode but NONE scales by
            // the source size. It returns early only when neither part uses the source.
            if (sizeOptions == RelativeOptions.NONE && posOptions == RelativeOptions.NONE)
            {
                return;
            }
            if (sender.Size == sizeSourceCache)
            {
                return;
            }
            sizeSourceCache = sender.Size;

            apply();
        }
        public void SourceEventScreenPos(cuiWindow sender)
        {
            this.sourceEventScreenPos(sender);
        }
        protected void sourceEventScreenPos(cuiWindow sender)
        {
            // A screen-position change moves only the position, so SizeOptions is not checked
            // here.
            if (posOptions == RelativeOptions.NONE)
            {
                return;
            }
            if (sender.ScreenPos == screenPosSourceCache)
            {
                return;
            }
            screenPosSourceCache = sender.ScreenPos;
            apply();
        }


        /// <summary>
        /// Gets or sets the offset in relative pixels
        /// </summary>
        public Vector2i Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
                // Setting either offset switches the mode. The one set last is used and is the one
                // serialized.
                useRelativeOffset = false;
                apply();
            }
        }

        /// <summary>
        /// Gets or sets the offset by Size relative;  for example x = 0.1f meaning 10% of the size
        /// </summary>
        public Vector2f RelativeOffset
        {
            get
            {
                return relativeOffset;
            }
            set
            {
                relativeOffset = value;
                useRelativeOffset = true;
                apply();
            }
        }

        /// <summary>
        /// Gets or sets the padding
        /// If you are using screen relative padding, padding returns the actual amount in pixels
        /// </summary>
        public Vector2i Padding
        {
            get
            {
                if (!useScreenRelativePadding)
                {
                    return padding;
                }
                else if (Target != null && Target.WindowManager != null)
                {
                    // In screen-relative mode the value is computed on each read from the
                    // viewport's screen size, so the pixel padding follows resolution changes. The
                    // stored pixel value is the fallback until the target has a window manager.
                    return new Vector2i(Target.WindowManager.Viewport.ScreenSize * this.ScreenRelativePadding);
                }
                else
                {
                    return padding;
                }
            }
            set
            {
                padding = value;
                useScreenRelativePadding = false;
                apply();
            }
        }

        /// <summary>
        /// Gets or sets the padding relative from the viewport screen
        /// Setting this value will enable screen relative padding.
        /// </summary>
        public Vector2f ScreenRelativePadding
        {
            get
            {
                return screenRelativePadding;
            }
            set
            {
                screenRelativePadding = value;
                useScreenRelativePadding = true;
                apply();
            }
        }
        /// <summary>
        /// Example: a region size of (200, 50) and a relative offset of (0.1, 0.2) give (20, 10).
        /// The region passed in, not the source, supplies the size.
        /// </summary>
        protected Vector2i getAppliableOffset(WindowRegion region)
        {
            if (useRelativeOffset)
            {
                return new Vector2i(region.Size.x * relativeOffset.x, region.Size.y * relativeOffset.y);
            }
            else
            {

                return offset;
            }
        }
        public override List<cuiAttributePair> getSerialAttributes()
        {
            var list = base.getSerialAttributes();
            // Modes are written as enum names. Reading accepts either a name or its integer value.
            list.Add(new cuiAttributePair("PosOptions", this.posOptions.ToString()));
            list.Add(new cuiAttributePair("SizeOptions", this.sizeOptions.ToString()));

            // Only the active form of offset and of padding is written, so loading restores the
            // same mode through the setter that selects it.
            if (useRelativeOffset)
            {
                list.Add(cuiFactory.makeAttr("RelativeOffset", this.relativeOffset));
            }
            else
            {
                list.Add(cuiFactory.makeAttr("Offset", this.offset));
            }
            list.Add(cuiFactory.makeAttr("RelativePos", this.pos));
            list.Add(cuiFactory.makeAttr("RelativeSize", this.size));
            if (!useScreenRelativePadding)
            {

                list.Add(cuiFactory.makeAttr("Padding", this.padding));
            }
            else
            {
                list.Add(cuiFactory.makeAttr("ScreenRelativePadding", ScreenRelativePadding));
            }
            return list;
        }
        public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
        {
            base.setSerialAttributes(attrList, relativeTo);
            // Each known key goes through its property, so apply may run as each value loads;
            // unknown keys are passed over. The last apply runs once all values are in.
            foreach (cuiAttributePair pair in attrList)
            {
                switch (pair.Key)
                {
                    case "PosOptions":
                        {
                            try
                            {
                                PosOptions = (RelativeOptions)System.Enum.Parse(typeof(RelativeOptions), pair.Value);

                            }
                            catch (Exception e)
                            {
                                // Text that is not a member name is read as an integer. Text that
                                // is neither makes int.Parse throw.
                                this.PosOptions = (RelativeOptions)int.Parse(pair.Value);

                            }
                            break;
                        }
                    case "SizeOptions":
                        {
                            try
                            {
                                SizeOptions = (RelativeOptions)System.Enum.Parse(typeof(RelativeOptions), pair.Value);
                            }
                            catch (Exception e)
                            {
                                this.SizeOptions = (RelativeOptions)int.Parse(pair.Value);
                            }
                            break;
                        }
                    case "RelativeOffset":
                        {
                            RelativeOffset = cuiFactory.parseVector2f(pair.Value);
                            break;
                        }
                    case "Offset":
                        {
                            Offset = cuiFactory.parseVector2i(pair.Value);
                            break;
                        }
                    case "RelativePos":
                        {
                            RelativePos = cuiFactory.parseVector2f(pair.Value);

                            break;
                        }
                    case "RelativeSize":
                        {
                            RelativeSize = cuiFactory.parseVector2f(pair.Value);

                            break;
                        }

                    case "Padding":
                        {
                            this.Padding = cuiFactory.parseVector2i(pair.value);
                            break;
                        }
                    case "ScreenRelativePadding":
                        {
                            this.ScreenRelativePadding = cuiFactory.parseVector2f(pair.value);
                            break;
                        }
                }
            }
            apply();
        }
    }



}
