using System;

namespace CyleTia
{
	/// <summary>
	/// Something that holds units or widgets (a section, a page).
	/// </summary>
	public interface iContainer
	{
	}

	/// <summary>
	/// An object that belongs to a container of a known type.
	/// </summary>
	public interface iContainedObject
	{
		iContainer Container { get; set; }
		Type ContainerType { get; }
		int ContainerXMLParent { get; }
	}

	/// <summary>
	/// A holder of widgets.
	/// </summary>
	public interface iWidgetContainer : iContainer
	{
	}

	/// <summary>
	/// A widget of a page.
	/// </summary>
	public interface IWidget
	{
	}

	/// <summary>
	/// Something whose UID and name can be named in an ObjectPath.
	/// </summary>
	public interface PathUtilityFindable
	{
	}

	/// <summary>
	/// An item of a list member that an ObjectPath can name by UID.
	/// </summary>
	public interface MemberItem_PathUtilityFindable
	{
	}

	/// <summary>
	/// An object with a name.
	/// </summary>
	public interface iNamedObject
	{
		string Name { get; set; }
	}
}
