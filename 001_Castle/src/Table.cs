/*
 * Lays out child cells in a grid whose column widths and row heights are relative fractions held
 * in columnSizes and rowSizes, and keeps a [column, row] array of the cells it has placed. Sizes
 * arrive as comma-separated strings through the factory's attribute path or through the size
 * properties. Changing either size list reallocates cellArray, and Update then walks the
 * sub-windows, sizing and positioning each Cell by its CellIndex and recording it in the array.
 * addColumn and addRow grow the size lists first and then build cells from an XML template with
 * addCell, so the array is already large enough when each new cell is placed.
 */
using System.Collections.Generic;

using UnityEngine;

using Castle.Units;

namespace Castle
{
    public class Table : Cell
    {
        /// <summary>
        /// Resource path of the XML layout that addCell loads as a template. Its top window must be
        /// a Cell with sub-windows named "Label" and "Border" and a cuiLabel, because addCell
        /// dereferences each of them.
        /// </summary>
        public string CellStyle = "Resources/StandardLayouts/Tabels/TiledCell.xml";
        /// <summary>
        /// Row heights as relative fractions, indexed by the y of a CellIndex. The list starts
        /// empty rather than null, so the Length and null checks below pass before any sizes are
        /// set.
        /// </summary>
        protected float[] rowSizes = new float[0];
        protected float[] columnSizes = new float[0];
        /// <summary>
        /// Indexed [column, row]. It is replaced with a fresh empty array whenever a size list
        /// changes, so it holds only cells that Update has placed since then.
        /// </summary>
        protected cuiWindow[,] cellArray;

        protected Table(cuiWindow parent, string name) : base(parent,name)
        {}

        /// <summary>
        /// Cached so that repeated registration hands the factory the same delegate instance.
        /// </summary>
        private static cuiFactory.MakeWindowType sfMakeTableFunc;
        /// <summary>
        /// Registers makeTable under the type name "Table" so that layouts can build tables through
        /// cuiFactory.
        /// </summary>
        public static void registerFactoryMethod()
        {
            string wType = "Table";
            if (sfMakeTableFunc == null)
            {
                sfMakeTableFunc = new cuiFactory.MakeWindowType(Table.makeTable);
            }
            cuiFactory.addMakeTypeFunction(wType, sfMakeTableFunc);

        }

        /// <summary>
        /// Builds the table and applies its attributes, which is where the row and column sizes get
        /// set.
        /// </summary>
        public static Table makeTable(string name = "", List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            Table newTable = new Table(parent, name);
            newTable.setWindowDataAttributes(attributes);
            return newTable;
        }

        public override System.Type getUnityType()
        {
            return typeof(Table);
        }

        /// <summary>
        /// Re-runs layout after the base class handles the resize, so cell sizes and positions
        /// follow the new parent.
        /// </summary>
        protected override void onParentSizeChange(cuiWindow sender)
        {
            base.onParentSizeChange(sender);
            this.Update();
        }

        public float[] RowSizes
        {
            get { return rowSizes; }
            set
            {
                // Reallocating drops every recorded cell. Update then refills the array from the
                // Cell sub-windows, and their CellIndex values must lie inside the new sizes or
                // the indexing in Update throws.
                rowSizes = value;
                if (columnSizes != null)
                {
                    Debug.Log("Row");
                    cellArray = new cuiWindow[columnSizes.Length, rowSizes.Length];
                    
                }
                Update();
            }
        }
        public float[] ColumnSizes
        {
            get { return columnSizes; }
            set
            {
                columnSizes = value;
                if (rowSizes != null)
                {
                    Debug.Log("Col");
                    cellArray = new cuiWindow[columnSizes.Length, rowSizes.Length];
                    
                }
                Update();
            }
        }

        public cuiWindow[,] CellArray
        {
            get 
            {
                // Allocated lazily with columns as the first dimension, then refreshed by Update
                // so the array reflects the current sub-windows.
                if (cellArray == null)
                {
                    cellArray = new cuiWindow[columnSizes.Length, rowSizes.Length];
                }
                Update();
                return cellArray; 
            }
            set { cellArray = value; Update(); }
        }

        public string sRowSizes 
        {
            get 
            {
                // Joins the sizes with commas in the invariant culture, so {0.25, 0.75} becomes
                // "0.25,0.75". An empty list gives an empty string, which the setter maps back to
                // an empty list.
                string retVal = string.Empty;
                
                if (rowSizes.Length > 0)
                {
                    for (int i = 0; i < rowSizes.Length - 1; i++)
                    {
                        retVal += rowSizes[i].ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
                    }
                    retVal += rowSizes[rowSizes.Length- 1].ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                return retVal;
            }
            // Parsing uses the invariant culture, so a comma always separates values.
            set 
            {
                string[] sizes;
                // An empty string yields no sizes. Split would otherwise return one empty entry,
                // which Single.Parse rejects.
                if (value != string.Empty)
                {                
                    sizes = value.Split(',');
                }
                else
                {
                    sizes = new string[0];
                }
                // The field is replaced before parsing, so if an entry fails, the table keeps an
                // array whose later entries are still zero.
                rowSizes = new float[sizes.Length];
                for (int i = 0; i < sizes.Length; i++)
                {
                    try
                    {
                        rowSizes[i] = System.Single.Parse(sizes[i], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (System.Exception e)
                    {
                        // Logs the rejected entry before rethrowing, so the caller still receives
                        // the parse error.
                        Debug.LogError("Table cannot parse Row: " + sizes[i]);
                        throw e;
                    }
                }
                // Writes the field directly rather than through RowSizes, so cellArray is rebuilt
                // and Update runs only here, after every entry has parsed.
                if (columnSizes != null)
                {
                    cellArray = new cuiWindow[columnSizes.Length, rowSizes.Length];
                    Update();
                }
            }
        }

        public string sColumnSizes
        {
            get
            {
                string retVal = string.Empty;
                if(columnSizes.Length > 0)
                {
                    for (int i = 0; i < columnSizes.Length - 1; i++)
                    {
                        retVal += columnSizes[i].ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
                    }
                    retVal += columnSizes[columnSizes.Length - 1].ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                return retVal; 
            }
            set
            {
                // Follows the same rules as sRowSizes, except that a malformed entry throws
                // straight from Single.Parse with no log.
                string[] sizes;
                if(value != string.Empty)
                {
                sizes = value.Split(',');
                }
                else
                {
                    sizes = new string[0];
                }
                columnSizes = new float[sizes.Length];
                for (int i = 0; i < sizes.Length; i++)
                {
                    columnSizes[i] = System.Single.Parse(sizes[i], System.Globalization.CultureInfo.InvariantCulture);
                }
                if (rowSizes != null)
                {
                    cellArray = new cuiWindow[columnSizes.Length, rowSizes.Length];
                    Update();
                }
            }
        }

        /// <summary>
        /// Sums the sizes of every column before index.x and every row before index.y. With columns
        /// {0.25, 0.25, 0.5} and rows {0.5, 0.5}, index (2,1) gives (0.5, 0.5). An index past
        /// either list throws.
        /// </summary>
        public Vector2f CalcCellPos(Vector2i index)
        {
            float x = 0;
            float y = 0;
            for (int i = 0; i < index.x; i++)
			{
			     x += columnSizes[i];
			}
            
            for(int i = 0;i < index.y;i++)
            {
                y += rowSizes[i];
            }

            return new Vector2f(x,y);
        }

        /// <summary>
        /// Emits both size lists plus one CellWindow entry per occupied slot as "column,row:name",
        /// for example "2,0:Cell(2,0)". setWindowDataAttributes below reads only the two size keys.
        /// </summary>
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> retAtts = base.getWindowDataAttributes();
            retAtts.Add(cuiFactory.makeAttr("RowSizes", sRowSizes));
            retAtts.Add(cuiFactory.makeAttr("ColumnSizes", sColumnSizes));
            for (int x = 0; x < columnSizes.Length; x++)
            {
                for (int y = 0; y < rowSizes.Length; y++)
                {
                    if (cellArray[x, y] != null)
                    {
                        retAtts.Add(cuiFactory.makeAttr("CellWindow", x + "," + y + ":" + cellArray[x, y].Name));
                    }

                }
            }
            return retAtts;
        }

        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);
            cuiAttributePair att = null;
            // The base call above has already run with this list, even when it is null.
            if (attributes == null)
            {
                return;
            }
            
            // Sizes are applied in list order. Each assignment reallocates cellArray against
            // whatever the other list holds at that moment, so the array matches both only after
            // both keys are read.
            for (int i = 0; i < attributes.Count; i++)
            {
                att = attributes[i];
                if (att.Key == "RowSizes")
                {
                    sRowSizes = att.Value;
                }
                else if (att.Key == "ColumnSizes")
                {
                    sColumnSizes = att.Value;
                }
                
            }

        }

        /// <summary>
        /// Only windows whose runtime type is exactly Cell are placed. Subclasses such as a nested
        /// Table fail the GetType comparison and are skipped.
        /// </summary>
        virtual protected void Update()
        {
            for (int i = 0; i < this.SubWindows.Count; i++)
            {
                if (this.SubWindows[i].GetType() == typeof(Cell))
                {
                    Cell cell = (Cell)this.SubWindows[i];
                    Castle.Units.Vector2i index = cell.CellIndex;
                    // Width comes from the cell's column and height from its row, so a CellIndex
                    // outside either list throws here.
                    cell.RelativeSize = new Castle.Units.Vector2f(columnSizes[index.x], rowSizes[index.y]);
                    cell.RelativePos = CalcCellPos(index);
                    // Records the cell so that GetRow, GetColumn and the saved CellWindow
                    // attributes can find it.
                    cellArray[index.x, index.y] = cell;
                }
            }
        }

        /// <summary>
        /// Returns the slot for each column in row id. Empty slots come back null.
        /// </summary>
        public cuiWindow[] GetRow(int id)
        {
            cuiWindow[] retVal = new cuiWindow[columnSizes.Length];
            for (int i = 0; i < retVal.Length; i++)
            {
                retVal[i] = cellArray[i, id];

            }
            return retVal;
        }
        public cuiWindow[] GetRow(Cell cell)
        {
            return GetRow(cell.CellIndex.y);
        }
        /// <summary>
        /// Returns the slot for each row in column id. Empty slots come back null.
        /// </summary>
        public cuiWindow[] GetColumn(int id)
        {
            cuiWindow[] retVal = new cuiWindow[rowSizes.Length];
            for (int i = 0; i < retVal.Length; i++)
            {
                retVal[i] = cellArray[id,i];

            }
            return retVal;

        }

        public void addCell(int x, int y)
        {
            Debug.Log(string.Format("Adding Cell({0},{1})",x,y));
            // Loads a fresh copy of the template on each call. Only its attributes and children
            // are read, and the new cell is built from copies of them under this table.
            cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
            reader.loadFromResource(this.CellStyle, null);
            Cell baseCell = reader.getTopWindow() as Cell;
            baseCell.Name = string.Format("Cell({0},{1})", x, y);
            List<cuiWindowDataType> baseCellChildren = new List<cuiWindowDataType>();
            foreach (cuiWindow childWindow in baseCell.SubWindows)
            {
                baseCellChildren.Add(childWindow.getWindowData());
            }
            Cell newCell = Cell.makeCell
                (
                string.Format("Cell({0},{1})", x, y),
                baseCell.getWindowDataAttributes(),
                baseCellChildren,
                this
                );

            // The label is rebuilt from the template's attributes and given a new text entry whose
            // key includes a fresh Guid, so each cell's text has its own key.
            cuiLabel baseLabel = baseCell.getWindowByType<cuiLabel>();
            cuiLabel newLabel = cuiLabel.makeLabel(newCell, baseLabel.Text, baseLabel.Name);
            newLabel.setWindowDataAttributes(baseLabel.getWindowDataAttributes());

            newLabel.Text =
                dtText.makeText
                (
                string.Format("Cell({0},{1}).Label#{2}",x,y, System.Guid.NewGuid().ToString())
                ,"Cell Text"
                ,false
                );
            
            newCell.Background = cuiGraphicControl.makeGraphicControl(newCell, new KeyValuePair<string, string>("dcdbdb", "f0f0f0").Value,string.Empty);
            newCell.addSubWindow(newCell.Background);

            // The label sits inside a holder window that takes the template's "Label" attributes,
            // so its placement follows the template.
            cuiWindow labelHolder = cuiWindow.makeWindow(newCell, "Label");
            labelHolder.setWindowDataAttributes(baseCell.getWindowByName("Label").getWindowDataAttributes());
            labelHolder.addSubWindow(newLabel);

            Border newBorder = Border.makeBorder("Border", baseCell.getWindowByName("Border").getWindowDataAttributes(), null, newCell);
            newCell.addSubWindow(newBorder);
            // CellIndex and TableParent are set only after construction, so the Update call at the
            // end is what sizes the cell and records it in cellArray.
            newCell.CellIndex = new Vector2i(x, y);
            newCell.TableParent = this;
            newCell.update();
            newCell.Show = true;
            update();
            Update();
        }
        /// <summary>
        /// Appends a column as wide as the current last one, so "0.5,0.5" becomes "0.5,0.5,0.5",
        /// and leaves existing widths unchanged. A table with no columns makes the index -1 and
        /// throws.
        /// </summary>
        public void addColumn()
        {
            int numColumns = this.columnSizes.Length;
            // Going through sColumnSizes reallocates cellArray with the extra column before any
            // new cell is placed, so Update can record the new cells.
            this.sColumnSizes += "," + this.columnSizes[numColumns - 1].ToString(System.Globalization.CultureInfo.InvariantCulture); 
            for (int i = 0; i < this.rowSizes.Length; i++)
            {
                this.addCell(numColumns, i);
            }
        }

        /// <summary>
        /// Works like addColumn for rows: it copies the last row's height and builds one cell per
        /// column at the new row index.
        /// </summary>
        public void addRow()
        {
            int numRows = this.rowSizes.Length;
            this.sRowSizes += "," + this.rowSizes[numRows - 1].ToString(System.Globalization.CultureInfo.InvariantCulture);
            for (int i = 0; i < this.columnSizes.Length; i++)
            {
                this.addCell(i, numRows);
            }
        }

        /// <summary>
        /// Keeps at least one column. It destroys the cells in the last column and shrinks the size
        /// list.
        /// </summary>
        public void removeColumn()
        {
            if (this.columnSizes.Length - 1 > 0)
            {
                cuiWindow[] row = GetColumn(this.columnSizes.Length - 1);
                foreach (cuiWindow win in row)
                {
                    if (win != null)
                        win.destroy();
                }
                float[] tempRow = new float[this.columnSizes.Length - 1];
                for (int i = 0; i < tempRow.Length; i++)
                {
                    tempRow[i] = this.columnSizes[i];
                }
                // The field is assigned directly, so cellArray keeps its old dimensions and Update
                // does not run here.
                this.columnSizes = tempRow;
            }
            else
            {
                Debug.Log("Cannot have a table with 0 columns");
            }
        }

        /// <summary>
        /// Mirrors removeColumn for the last row, keeping at least one row.
        /// </summary>
        public void removeRow()
        {
            if (this.rowSizes.Length - 1 > 0)
            {
                cuiWindow[] row = GetRow(this.rowSizes.Length - 1);
                foreach (cuiWindow win in row)
                {
                    if (win != null)
                        win.destroy();
                }
                float[] tempRow = new float[this.rowSizes.Length - 1];
                for (int i = 0; i < tempRow.Length; i++)
                {
                    tempRow[i] = this.rowSizes[i];
                }
                this.rowSizes = tempRow;
            }
            else
            {
                Debug.Log("Cannot have a table with 0 rows");
            }
        }
    }
}
