/*
 * Places a window in one slot of a parent Table. When that table is a cuiRadioButtonTable, it also
 * joins radio buttons added to the cell to the table's group. Setting CellIndex or TableParent
 * writes the cell into the table's CellArray. The cell then takes its relative size from the
 * table's column and row sizes and its position from CalcCellPos. The index round-trips through an
 * "x,y" attribute. The remaining overrides run the base behaviour and then report the change to
 * the inherited anchor when one is set, covering position, size, rotation, depth, window manager,
 * name, visibility and parent.
 */
using Castle.Generics;
using Castle.Units;
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Castle
{
    public class Cell : cuiWindow_Unity3D
    {
        //-----------------------------------------------------------------
        //  VARIABLES
        //-----------------------------------------------------------------
        #region VARIABLES
        private static cuiFactory.MakeWindowType makeCellDelegate;
        /// <summary>
        /// (-1,-1) marks an unplaced cell; updateCellIndex does nothing while either component is
        /// -1.
        /// </summary>
        protected Vector2i cellIndex = new Vector2i(-1, -1);
        #endregion

        //===================================================================
        //  CONSTRUCTORS
        //===================================================================
        #region CONSTRUCTORS
        public Cell(cuiWindow parent, string name) :
            base(parent, name)
        {
        }

        /// <summary>
        /// The delegate is built once; each call registers it under "Cell".
        /// </summary>
        public static void registerFactoryMethod()
        {
            string Type = "Cell";

            if (makeCellDelegate == null)
                makeCellDelegate = new cuiFactory.MakeWindowType(makeCell);

            cuiFactory.addMakeTypeFunction(Type, makeCellDelegate);
        }

        public static Cell makeCell(string name = "", List<cuiAttributePair> attributes = null,
                                         List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            Cell window = new Cell(parent, name);
            // Attributes are applied only when a list is given, because the override below indexes
            // into it.
            if (attributes != null)
            {
                window.setWindowDataAttributes(attributes);
            }
            return window;
        }
        #endregion

        //===================================================================
        //  PROPERTIES
        //===================================================================
        #region PROPERTIES
        public Table TableParent
        {
            get
            {
                // Null when the parent is not a Table.
                return this.parent as Table;
            }
            set
            {
                // Setting the parent reruns placement, so a cell that already has a valid index is
                // written into the new table's array at once.
                this.parent = value;
                updateCellIndex();
            }
        }
        #endregion

        //-----------------------------------------------------------------
        //  SERIALIZATION
        //-----------------------------------------------------------------
        #region SERIALIZATION
        public override Type getUnityType()
        {
            return typeof(Cell);
        }

        public override bool addSubWindow(cuiWindow window)
        {
            // Radio wiring happens only after the base accepted the window; a rejected add returns
            // false and changes nothing here.
            if (base.addSubWindow(window))
            {
                // When the table is a cuiRadioButtonTable and the child is a cuiRadioButton, the
                // button is added to the table's list and given the table as its group. It becomes
                // the current selection if it is already Depressed, and it is hooked to the
                // table's click, release and validation handlers.
                if (this.TableParent as cuiRadioButtonTable != null && window as cuiRadioButton != null)
                {
                    cuiRadioButtonTable radioTable = this.TableParent as cuiRadioButtonTable;
                    cuiRadioButton radioWindow = window as cuiRadioButton;

                    radioTable.RadioButtonWindows.Add(radioWindow);
                    radioWindow.RadioButtonGroup = radioTable;

                    if (radioWindow.State == cuiButton.ButtonState.Depressed)
                        radioWindow.RadioButtonGroup.CurrentSelection = radioWindow;

                    radioWindow.onClickDelegate += radioTable.handleButtonClick;
                    radioWindow.onReleaseDelegate += radioTable.handleButtonRelease;
                    radioWindow.ValidateNextStateSource += radioTable.validateClick;
                }

                return true;
            }

            return false;
        }

        public override bool removeSubWindow(cuiWindow window)
        {
            if (base.removeSubWindow(window))
            {
                // Reverses the list entry and the three handler hookups made in addSubWindow, only
                // when the base actually removed the window.
                if (this.TableParent as cuiRadioButtonTable != null && window as cuiRadioButton != null)
                {
                    cuiRadioButtonTable radioTable = this.TableParent as cuiRadioButtonTable;
                    cuiRadioButton radioWindow = window as cuiRadioButton;

                    radioTable.RadioButtonWindows.Remove(radioWindow);

                    radioWindow.onClickDelegate -= radioTable.handleButtonClick;
                    radioWindow.onReleaseDelegate -= radioTable.handleButtonRelease;
                    radioWindow.ValidateNextStateSource -= radioTable.validateClick;
                }

                return true;
            }

            return false;
        }

        #region CELLINDEX
        public Vector2i CellIndex
        {
            get { return cellIndex; }
            set
            {
                // The index is stored even when no Table parent exists yet; placement then happens
                // later, when TableParent is set.
                cellIndex = value;
                updateCellIndex();
            }
        }

        protected void updateCellIndex()
        {
            // Example: index (2,1) stores this cell at CellArray[2,1]. It takes RelativeSize from
            // ColumnSizes[2] by RowSizes[1], and RelativePos from CalcCellPos with (2,1).
            if (TableParent != null && cellIndex.x != -1 && cellIndex.y != -1)
            {
                TableParent.CellArray[cellIndex.x, cellIndex.y] = this;
                RelativeSize = new Vector2f(TableParent.ColumnSizes[cellIndex.x], TableParent.RowSizes[cellIndex.y]);
                RelativePos = TableParent.CalcCellPos(cellIndex);
            }
        }

        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> result = base.getWindowDataAttributes();
            // Written as "x,y" with no spaces, such as "2,1"; an unplaced cell writes "-1,-1".
            result.Add(cuiFactory.makeAttr("CellIndex", cellIndex.x.ToString() + "," + cellIndex.y.ToString()));
            return result;
        }

        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);

            cuiAttributePair currAttribute = null;

            for (int i = 0; i < attributes.Count; i++)
            {
                currAttribute = attributes[i];
                if (currAttribute.Key == "CellIndex")
                {
                    // Splits on the comma and converts both parts. Going through the CellIndex
                    // property places the cell at once if a Table parent is already set.
                    string[] vals = currAttribute.value.Split(new char[] { ',' });
                    CellIndex = new Vector2i(Convert.ToInt32(vals[0]), Convert.ToInt32(vals[1]));
                }
            }
        }
        #endregion
        #endregion

        #region ANCHOR UPDATES
        protected override bool setRotation(float newRot)
        {
            bool ret = base.setRotation(newRot);
            // The anchor is told only when the base reports that the rotation was applied.
            if (ret && anchor != null)
            {
                anchor.RotChange(this);
            }
            return ret;
        }

        protected override bool updateWindowPos()
        {
            if (base.updateWindowPos())
            {
                // Position changes reach the anchor only when the base update returns true.
                if (anchor != null)
                {
                    anchor.PosChange(this);
                }
                return true;
            }
            return false;
        }

        protected override bool updateWindowSize()
        {
            if (base.updateWindowSize())
            {
                // Size changes reach the anchor only when the base update returns true.
                if (anchor != null)
                {
                    anchor.SizeChange(this);
                }
                return true;
            }
            return false;
        }

        protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager)
        {
            base.handle_OnWindowManagerChange(windowManager);
            // Forwarded after the base has handled the new window manager.
            if (anchor != null)
            {
                anchor.WindowManagerChange(this);
            }
        }

        protected override void sendOnWindowOrderChange()
        {
            // Depth changes are forwarded after the base sends its own order notification.
            base.sendOnWindowOrderChange();
            if (anchor != null)
            {
                anchor.DepthChange(this);
            }
        }

        public override cuiWindowManager WindowManager
        {
            get
            {
                return base.WindowManager;
            }
            set
            {
                base.WindowManager = value;
                // Forwards to the anchor after assigning through the base setter.
                if (anchor != null)
                {
                    anchor.WindowManagerChange(this);
                }
            }
        }

        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
                if (anchor != null)
                {
                    anchor.NameChange(this);
                }
            }
        }

        public override bool Show
        {
            get
            {
                return base.Show;
            }
            set
            {
                // Nothing happens when the value is unchanged. Otherwise the base applies it and
                // the anchor receives the resulting show field.
                if (show != value)
                {
                    base.Show = value;

                    if (anchor != null)
                    {
                        anchor.ShowChange(this, show);
                    }
                }
            }
        }

        protected override void handle_OnParentChange(cuiWindow window)
        {
            base.handle_OnParentChange(window);
            // The anchor is given the window passed to this handler, not this cell.
            if (anchor != null)
            {
                anchor.ParentChange(window);
            }
        }

        public override Vector2i ChildScreenOffset
        {
            get
            {
                return base.ChildScreenOffset;
            }
            set
            {
                base.ChildScreenOffset = value;
                // A new child offset is reported to the anchor as a position change.
                if (anchor != null)
                {
                    anchor.PosChange(this);
                }
            }
        }
        #endregion ANCHOR UPDATES
    }
}
