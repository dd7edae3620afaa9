/*
 * Describes a generated table widget: the color and style options it offers, the chosen cell and
 * header styles, and flags for showing cells and labels. It also holds header color schemes, and
 * row heights and column widths kept both as a single string and as a list.
 */
using System.Collections.Generic;
using Castle;
using Castle.Layouts;

namespace CyleTia.Widgets
{
	public interface iTableWidget : WidgetWithViews, GeneratedLayout, iAdditiveLayout, iLayoutContainedObject
	{
		IList<string> Colors { get; }
		IList<string> CellStyles { get; }
		IList<string> ColumnHeaderStyles { get; }
		IList<string> RowHeaderStyles { get; }

		string CellStyle { get; set; }
		string ColumnHeaderStyle { get; set; }
		string RowHeaderStyle { get; set; }

		/// <summary>
		/// These are jagged arrays, so each row can hold its own number of flags.
		/// </summary>
		bool[][] ShowCells { get; set; }
		bool[][] ShowLabels { get; set; }

		List<string> RowHeaderColorScheme { get; set; }
		string RowHeights { get; set; }
			
		List<string> ColumnHeaderColorScheme { get; set; }
		string ColumnWidths { get; set; }

		IList<string> ColumnWidthsList { get; set; }
		IList<string> RowHeightsList { get; set; }
		
		int Rows { get; }
		int Columns { get; }

		bool IncludeColumnHeader { get; set; }
		bool IncludeRowHeader { get; set; }

		void ApplyAllArrays();
	}
}
