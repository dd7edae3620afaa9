using System.Collections.Generic;
using System.Xml.Serialization;

namespace CyleTia.Widgets
{
	/// <summary>
	/// A widget whose layout's top window is a Table; its controllers fill the cells when it
	/// starts.
	/// </summary>
	[XmlType("CyleTia.Widgets.TableWidget")]
	public class TableWidget : LayoutWidget
	{
		[XmlArray("Controllers")]
		[XmlArrayItem("TableController", typeof(TableController))]
		public List<TableController> Controllers = new List<TableController>();

		public TableWidget() : base()
		{
		}

		public override void start()
		{
			base.start();
			for (int i = 0; i < Controllers.Count; i++)
			{
				Controllers[i].start(this);
			}
		}
	}
}
