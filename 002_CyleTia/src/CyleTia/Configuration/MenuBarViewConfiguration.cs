using System.Xml.Serialization;

namespace CyleTia.Configuration
{
	/// <summary>
	/// The XML type name is a GuideViewConfiguration name, so serialized files are read and written
	/// under that name.
	/// </summary>
	[XmlTypeAttribute(TypeName="CyleTia.Configuration.GuideViewConfiguration")]
	public class MenuBarViewConfiguration : ProjectConfiguration
	{
		//LayoutPath
		public string LayoutPath = "StandardLayouts/SimpleMenuBarView.xml";
			
		public MenuBarViewConfiguration() : base( "MenuBarViewConfiguration" )
		{
		}
		
		/// <summary>
		/// This overload passes "GuideViewConfiguration" to the base, unlike the parameterless
		/// constructor.
		/// </summary>
		public MenuBarViewConfiguration(string _LayoutPath) : base( "GuideViewConfiguration" )
		{
			LayoutPath = _LayoutPath;
		}
	}
	
}
