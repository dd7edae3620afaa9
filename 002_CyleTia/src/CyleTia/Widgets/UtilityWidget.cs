using System.Xml.Serialization;

namespace CyleTia.Widgets
{
	/// <summary>
	/// A widget without windows of its own (clocks, timers): its paths are resolved before the
	/// page's widgets start.
	/// </summary>
	[XmlType("CyleTia.Widgets.UtilityWidget")]
	public class UtilityWidget : Widget
	{
		public UtilityWidget()
		{
		}
	}
}
