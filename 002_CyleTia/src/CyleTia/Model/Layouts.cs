using System;
using System.Collections.Generic;
using Castle;
using Castle.Layouts;

namespace CyleTia
{
	/// <summary>
	/// Something that layouts can belong to (a section, a page).
	/// </summary>
	public interface iLayoutContainer
	{
	}

	/// <summary>
	/// A layout that can belong to a container; the XML parent depth and the container type say
	/// where its container sits in the module XML.
	/// </summary>
	public interface iLayoutContainedObject
	{
		iLayoutContainer LayoutContainer { get; set; }
		int LayoutContainerXMLParent { get; }
		Type LayoutContainerType { get; }
	}

	/// <summary>
	/// A layout that is added on top of a page's window rather than replacing it.
	/// </summary>
	public interface iAdditiveLayout
	{
	}

	/// <summary>
	/// A layout with a background colour (a "#RRGGBB" or "0xRRGGBB" string).
	/// </summary>
	public interface ILayoutBackgroundColor
	{
		string BackgroundColor { get; set; }
	}

	/// <summary>
	/// A layout that starts from template paths ("$Project_Default..." keys) until its own paths
	/// are set.
	/// </summary>
	public interface TemplatableLayout : LayoutModel
	{
		string DefaultLayout { get; }
		string DefaultMainText { get; }
		string DefaultEtcText { get; }
	}

	/// <summary>
	/// A layout that builds its window data and texts in code.
	/// </summary>
	public interface GeneratedLayout : LayoutModel
	{
		bool CleanGenerate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText);
		bool Generate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText);
	}

	/// <summary>
	/// A widget with windows of its own, parented to the page's parent window while the page runs.
	/// </summary>
	public interface WidgetWithViews
	{
		IList<cuiWindow> TopWindows { get; }
		void destroyTopWindows();
	}
}
