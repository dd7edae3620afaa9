/*
 * Sizes and positions a target window as fractions of the viewport resolution, with no source
 * window involved. calculateRegion computes the size first and then the position on the resized
 * region; each step reports a change whenever its mode is not NONE. apply runs this on the target,
 * writes the region back through applyToWindow, and then restores the target's own position and
 * size coordinate modes. In this class, apply is called from the property setters, setSize, setPos
 * and deserialization.
 */
using System;
using System.Collections.Generic;
using Castle;
using Castle.Units;
namespace Castle
{
    /// <summary>
    /// Relative to the entire screen or Viewport.   If you notice that this controller won't update properly,  you are likely using "Source = YourWindow" and then never using other features of the window, nothing will be updated. 
    /// Also you could be setting up the pos and size before setting the source, which you should NOT do!
    /// Use Target = YourWindow to update the window upon any window changes.   (When you resize/move windows for example)
    /// </summary>
    public class cuiStylerScreenRelative : cuiStyler_Base, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler
    {
        /// <summary>
        /// Same meanings as in cuiStylerRelativeTo, with the viewport resolution in place of the
        /// source size.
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
        /// Sets the mode and the fraction with one apply and returns this for chaining. With no
        /// target yet the values are only stored, and apply does nothing until a later call.
        /// </summary>
        public cuiStylerScreenRelative setSize(RelativeOptions options, Vector2f relative)
        {
            this.sizeOptions = options;
            this.size = relative;
            apply();
            return this;
        }
        public cuiStylerScreenRelative setPos(RelativeOptions options, Vector2f relative)
        {
            this.posOptions = options;
            this.pos = relative;
            apply();
            return this;
        }




        public RelativeOptions SizeOptions
        {
            get { return sizeOptions; }
            set
            {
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
        /// size and pos are fractions of the resolution. padding is pixels added to the computed
        /// size.
        /// </summary>
        RelativeOptions sizeOptions = RelativeOptions.NONE;
        RelativeOptions posOptions = RelativeOptions.NONE;
        Vector2f size;
        Vector2f pos;
        Vector2i padding = new Vector2i(0, 0);

        public cuiStylerScreenRelative() : base() { }
        public cuiStylerScreenRelative(cuiStylerScreenRelative copy)
            : base(copy)
        {
            // Copies the modes and fractions; padding starts at zero in the copy.
            size = copy.size;
            pos = copy.pos;
            posOptions = copy.posOptions;
            sizeOptions = copy.sizeOptions;
        }



        #region INTERFACE STUFF

        public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
        {
            bool changed = false;

            WindowRegion partial_region = new WindowRegion(region);
            newRegion = new WindowRegion(region);

            // Order matters: the position step works on the region the size step returned, so
            // WIDTHONLY and HEIGHTONLY keep the other screen coordinate from that region.
            changed |= calculateSize(window, region, out partial_region);
            changed |= calculatePosition(window, partial_region, out newRegion);
            return changed;
        }

        public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
        {
            bool changed = false;

            newRegion = new WindowRegion(region);
            if (window.WindowManager == null)
            {
                return false;
            }
            // The resolution comes from the viewport of Target's window manager.
            Vector2i resolution = Target.WindowManager.getViewport().Resolution;
            if (posOptions != RelativeOptions.NONE)
            {
                cuiWindow.Coordinates current_coordinates = window.PositionCoordinates;
                if (posOptions == RelativeOptions.HEIGHT)
                {
                    // Example at resolution (1280, 720): HEIGHT with pos (0.1, 0.5) gives screen
                    // position (72, 360), and WIDTHHEIGHT gives (128, 360).
                    newRegion.ScreenPos = new Vector2i(pos.x * resolution.y, pos.y * resolution.y);
                }
                else if (posOptions == RelativeOptions.WIDTH)
                {
                    newRegion.ScreenPos = new Vector2i(pos.x * resolution.x, pos.y * resolution.x);
                }
                else if (posOptions == RelativeOptions.WIDTHHEIGHT)
                {
                    newRegion.ScreenPos = new Vector2i(pos.x * resolution.x, pos.y * resolution.y);
                }
                else if (posOptions == RelativeOptions.WIDTHONLY)
                {
                    newRegion.ScreenPos = new Vector2i(pos.x * resolution.x, newRegion.ScreenPos.y);
                }
                else if (posOptions == RelativeOptions.HEIGHTONLY)
                {
                    newRegion.ScreenPos = new Vector2i(newRegion.ScreenPos.x, pos.y * resolution.y);
                }
                // The screen position is resolved by switching the region to Screen coordinates
                // and passing the window to calculatePositionFromWindow. The window's previous
                // position mode is then put back on the region.
                newRegion.PositionCoordinates = cuiWindow.Coordinates.Screen;
                newRegion.calculatePositionFromWindow(window);
                newRegion.PositionCoordinates = current_coordinates;
                // Reported as changed whenever a mode is set, even if the value is the same, so
                // apply writes the region every time.
                changed = true;
            }
            return changed;
        }
        public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
        {
            bool changed = false;

            newRegion = new WindowRegion(region);

            if (window.WindowManager == null)
            {
                return false;
            }
            if (sizeOptions != RelativeOptions.NONE)
            {
                cuiWindow.Coordinates current_coordinates = window.SizeCoordinates;
                Vector2i resolution = Target.WindowManager.getViewport().Resolution;
                if (sizeOptions == RelativeOptions.HEIGHT)
                {
                    // Example: WIDTHHEIGHT with size (0.25, 0.5) at (1280, 720) gives (320, 360),
                    // and padding (10, 10) then makes (330, 370).
                    newRegion.Size = new Vector2i(size.x * resolution.y, size.y * resolution.y);
                }
                else if (sizeOptions == RelativeOptions.WIDTH)
                {
                    newRegion.Size = new Vector2i(size.x * resolution.x, size.y * resolution.x);
                }
                else if (sizeOptions == RelativeOptions.WIDTHHEIGHT)
                {
                    newRegion.Size = new Vector2i(size.x * resolution.x, size.y * resolution.y);
                }
                else if (sizeOptions == RelativeOptions.WIDTHONLY)
                {
                    newRegion.Size = new Vector2i(size.x * resolution.x, newRegion.Size.y);
                }
                else if (sizeOptions == RelativeOptions.HEIGHTONLY)
                {
                    newRegion.Size = new Vector2i(newRegion.Size.x, size.y * resolution.y);
                }
                // Padding is added only when a size mode is set.
                newRegion.Size = newRegion.Size + this.padding;
                newRegion.SizeCoordinates = cuiWindow.Coordinates.Local;
                // The size is resolved in Local coordinates, and then the window's previous size
                // mode is put back on the region.
                newRegion.calculateSizeFromWindow(window);
                newRegion.SizeCoordinates = current_coordinates;
                changed = true;
            }

            return changed;
        }

        #endregion


        public override void apply()
        {
            // Needs a target with a window manager and a viewport, because both calculate steps
            // read the resolution from them.
            if (preventFallacy || Target == null || Target.WindowManager == null || Target.WindowManager.getViewport() == null)
            {
                return;
            }
            preventFallacy = true;
            WindowRegion newRegion;
            if (calculateRegion(Target, target.WindowRegion, out newRegion))
            {
                // The target's coordinate modes are saved around applyToWindow and restored after
                // it, so the target keeps the modes it had.
                cuiWindow.Coordinates cs = Target.PositionCoordinates;
                cuiWindow.Coordinates cs2 = Target.SizeCoordinates;
                newRegion.applyToWindow(Target);
                Target.PositionCoordinates = cs;
                Target.SizeCoordinates = cs2;
            }
            preventFallacy = false;
        }
        public override cuiStyler copy()
        {
            return new cuiStylerScreenRelative(this);
        }
        /// <summary>
        /// Ignores the resolution passed in and recomputes from the viewport.
        /// </summary>
        protected void targetEvent(Vector2i resolution)
        {
            apply();
        }

        public override List<cuiAttributePair> getSerialAttributes()
        {
            var list = base.getSerialAttributes();
            list.Add(new cuiAttributePair("PosOptions", this.posOptions.ToString()));
            list.Add(new cuiAttributePair("SizeOptions", this.sizeOptions.ToString()));
            list.Add(cuiFactory.makeAttr("RelativePos", this.pos));
            list.Add(cuiFactory.makeAttr("RelativeSize", this.size));
            // Padding is always stored and written as pixels here; there is no screen-relative
            // form.
            list.Add(cuiFactory.makeAttr("Padding", this.padding));
            return list;
        }

        /// <summary>
        /// Gets or sets the padding
        /// </summary>
        public Vector2i Padding
        {
            get
            {
                return padding;
            }
            set
            {
                // Applies even when the value is unchanged.
                padding = value;
                apply();
            }
        }
        public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
        {
            base.setSerialAttributes(attrList, relativeTo);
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
                }
            }
            // Runs once after all keys load, in addition to the applies from each setter.
            apply();
        }
    }



}
