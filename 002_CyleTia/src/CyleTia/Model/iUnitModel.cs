using Castle.Layouts;

namespace CyleTia
{
	/// <summary>
	/// A unit of a module (a page or a reference to one): a layout found by UID through its
	/// module.
	/// </summary>
	public interface iUnitModel : LayoutModelReadonly
	{
		ModuleModel Module { get; set; }
		Widget getWidgetByUID(string uid);
		BlockCondition getBlockByUID(string uid);
	}
}
