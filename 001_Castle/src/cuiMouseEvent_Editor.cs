/*
 * Mouse event that also carries a raw position next to the base class position; RawPos is marked
 * XmlIgnore, so XML serialization skips it.
 */
using System.Collections.Generic;
using Castle.Units;
using System.Xml.Serialization;

namespace Castle
{
    public class cuiMouseEvent_Editor : cuiMouseEvent
    {
        #region Members
        protected Vector2i rawPosValue = new Vector2i(0, 0);
        #endregion //Members
        #region Constructor
        public cuiMouseEvent_Editor()
            : base()
        {
        }

        public cuiMouseEvent_Editor(cuiMouseEvent copy)
            : base(copy)
        {
            // A plain mouse event has no raw position of its own, so the raw position becomes a
            // copy of the copied position.
            this.rawPosValue = new Vector2i(this.posValue);
        }


        public cuiMouseEvent_Editor(List<MouseState> buttons, Vector2i pos): base(buttons, pos )
        {
            // With no separate raw position given, the raw position is set to the same value as
            // the position.
            this.rawPosValue = pos;
        }

        public cuiMouseEvent_Editor(List<MouseState> buttons, Vector2i pos, Vector2i rawPos)
            : base(buttons, pos)
        {
            this.rawPosValue = rawPos;
        }
        #endregion //Constructor
        #region Properties

        [XmlIgnore]
        public Vector2i RawPos
        {
            get { return (this.rawPosValue); }
            set { this.rawPosValue = value; }
        }
        #endregion //Properties
    }
}
