using System.Xml.Serialization;

namespace CyleTia.Configuration
{
	/// <summary>
	/// Its XML type name is its own, not GuideViewConfiguration's: two types with one XML name in
	/// one serializer stop every load.
	/// </summary>
	[XmlTypeAttribute(TypeName="CyleTia.Configuration.MenuBarViewConfiguration")]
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
