/*
 * Shrinks the font of a text control when its text needs more height than the source window gives,
 * and grows it back toward its starting size once the text needs less than half that height.
 * Attaching a target swaps its font for a working copy whose size this class changes, and keeps
 * the starting font so it can be put back on detach. Size, show, text-edit and required-height
 * events from the target all lead to apply, as does setting FontMinimum.
 */
using System.Collections.Generic;
using Castle;
using Castle.Units;

namespace Castle
{
    /// <summary>
    /// Scales the target text's font so that its text fits the height of the source window
    /// </summary>
    public class cuiStylerFontFitToSize : cuiStyler_TextControlTarget
    {
        public cuiStylerFontFitToSize() : base() { }
        public cuiStylerFontFitToSize(cuiStylerFontFitToSize copy) : base(copy)
        {
        }

        /// <summary>
        /// Gets or sets the FontSize pixel minimum, if a value of -1.0 is set then no minimum is used;
        /// this will cause the font to get smaller
        /// </summary>
        public int FontMinimum
        {
            get
            {
                return fontMinimum;
            }
            set
            {
                this.fontMinimum = value;
                apply();
            }
        }
        /// <summary>
        /// Floor in pixels that a computed size must exceed before it is used. At or below it, the
        /// font keeps its current size rather than being set to the floor. A negative value lets
        /// any positive size through.
        /// </summary>
        int fontMinimum = 5;
        /// <summary>
        /// The working copy made in addTargetEvents; apply resizes only this object.
        /// </summary>
        dtFontInterface font = null;
        /// <summary>
        /// The target's font as it was when attached. It caps growth in apply and is restored on
        /// detach.
        /// </summary>
        dtFontInterface orginalFont = null;

        public override void apply()
        {
            // preventFallacy keeps apply from re-entering itself through the events it listens to
            // while it runs.
            if (preventFallacy || Source == null || TargetText == null || TargetText.WindowManager == null)
            {
                return;
            }
            preventFallacy = true;

            int reqHeight = (int)TargetText.getRequiredHeight();

            // Two cases: the text overflows the source height, or the font was shrunk earlier and
            // the text now fills less than half the source height, so the font may grow again.
            if (reqHeight > Source.Size.y || (font.FontSize < orginalFont.FontSize && reqHeight < (Source.Size.y * 0.5f)))
            {
                if (font.FontSize > 0)
                {

                    // The new size is the current size divided by the ratio of required height to
                    // source height. Example: source height 100, required 150 and font 12 give a
                    // ratio of 1.5 and a size of 8. Later, required 40 at size 8 gives 0.4 and 20,
                    // which the next check caps to the original size. A required height of 0
                    // resets the size to the original.
                    float k_sy = (float)(reqHeight) / Source.Size.y;
                    float size = reqHeight > 0 ? (float)font.FontSize / (k_sy) : (float)orginalFont.FontSize;
                    if (size > orginalFont.FontSize)
                    {
                        size = (float)orginalFont.FontSize;
                    }

                    if (size > this.FontMinimum)
                    {
                        font.FontSize = size;
                    }
                    if (reqHeight > Source.Size.y)
                    {
                        preventFallacy = false;
                    }
                    // Assigned even when the minimum check above left the size unchanged.
                    TargetText.Font = font;
                }
            }
            preventFallacy = false;
        }
        public override cuiStyler copy()
        {
            return new cuiStylerFontFitToSize(this);
        }
        protected override void removeTargetEvents(cuiTextControl target)
        {
            target.OnSizeEvent -= onSizeEvent;
            target.onTextEditDelegate -= onTextEdit;
            target.onWindowShowEvent -= onShowEvent;
            target.onRequiredHeightUpdate -= onReqHeightEvent;
            // Detaching puts the starting font back on the target, so the working copy's size no
            // longer shows.
            target.Font = orginalFont;
            base.removeTargetEvents(target);
        }
        protected override void addTargetEvents(cuiTextControl target)
        {
            target.OnSizeEvent += onSizeEvent;
            target.onTextEditDelegate += onTextEdit;
            target.onWindowShowEvent += onShowEvent;
            target.onRequiredHeightUpdate += onReqHeightEvent;
            orginalFont = target.Font;

            // The copy is named "Temp" and takes every attribute of the current font, so changing
            // its size leaves the original font object untouched.
            font = dtFont.makeFont(null, "Temp", target.Font.FontPath, target.Font.FontColor, target.Font.FontSize, target.Font.FontStyle, target.Font.FontVertAlign, target.Font.FontHorAlign);
            target.Font = font;
            base.addTargetEvents(target);
        }
        protected override void removeSourceEvents(cuiWindow source)
        {
            base.removeSourceEvents(source);
        }
        protected override void addSourceEvents(cuiWindow source)
        {
            base.addSourceEvents(source);
        }
        protected void onSizeEvent(cuiWindow sender)
        {
            apply();
        }
        protected void onReqHeightEvent(cuiWindow sender)
        {
            apply();
        }
        protected void onShowEvent(cuiWindow sender, bool show)
        {
            if (show)
            {
                apply();
            }
        }
        protected void onSetText(dtTextInterface text)
        {
            apply();
        }
        protected void onSetText(string val)
        {
            apply();
        }
        protected void onSetFont(dtFontInterface font)
        {
            apply();
        }
        protected void onTextEdit(cuiTextControl sender, string newValue)
        {
            apply();
        }

        public override List<cuiAttributePair> getSerialAttributes()
        {
           List<cuiAttributePair> attrList = base.getSerialAttributes();
           // Only FontMinimum is added to the base attributes; neither font is written.
           attrList.Add(cuiFactory.makeAttr("FontMinimum", this.FontMinimum));
           
            return attrList;
        }

        public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
        {
            base.setSerialAttributes(attrList, relativeTo);
            foreach (cuiAttributePair pair in attrList)
            {
                switch (pair.Key)
                {

                    case "FontMinimum":
                        {
                            // Goes through the property, so a loaded value triggers apply.
                            FontMinimum = cuiFactory.parseInt(pair.Value); 
                        }
                        break;
                }

            }
        }
        
    }



}
