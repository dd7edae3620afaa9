using System.Xml.Serialization;
using Castle.Serialization;

namespace CyleTia.Widgets
{
	/// <summary>
	/// The text of one table cell, by column and row.
	/// </summary>
	[XmlType("CyleTia.Widgets.TableCellData")]
	public class TableCellData : iSerializable
	{
		[XmlAttribute]
		public int Col;
		[XmlAttribute]
		public int Row;
		public string Value = string.Empty;

		public TableCellData()
		{
		}
	}
}
