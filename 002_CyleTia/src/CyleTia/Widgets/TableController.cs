/*
 * Fills a table widget's cells from a serializable list of cell values. The widget-typed start
 * passes only a TableWidget on to the typed overload, which stores it and applies every Data entry
 * in list order through setCell. setCell finds the cell by column and row and writes the value
 * into that cell's label.
 */
using Castle;
using System.Collections.Generic;
using Castle.Serialization;
using System.Xml.Serialization;
using UnityEngine;

namespace CyleTia.Widgets
{
    [XmlType("CyleTia.Widgets.TableController")]

    public class TableController : iWidgetController, iSerializable
    {
        protected TableWidget widget;

        [XmlArray("Data")]
        [XmlArrayItem("TableCellData", typeof(TableCellData))]

        public List<TableCellData> Data = new List<TableCellData>();

        public TableController()
        {
            
        }
        public void start(Widget widget)
        {
            // Other widget types are ignored, so the widget field stays unassigned.
            if (widget is TableWidget)
            {
                start((TableWidget)widget);
            }
        }

        public virtual void start(TableWidget widget)
        {
            this.widget = widget;

            // Entries with the same column and row overwrite earlier ones, so the last entry wins.
            foreach (TableCellData TableCellData in Data)
            {
                setCell(TableCellData);
            }

        }

        /// <summary>
        /// Requires the widget field to have been set by start.
        /// </summary>
        public void setCell(TableCellData cellData)
        {
            Table table = widget.TopWindow as Table;
            Cell cell = table.CellArray[cellData.Col, cellData.Row] as Cell;

            // Entries whose slot holds no Cell are skipped.
            if (cell != null)
            {
                cuiLabel textLabel = cell.getWindowByType<cuiLabel>();
                textLabel.Text.RawValue = cellData.Value;                
            }
        }
    }
}
