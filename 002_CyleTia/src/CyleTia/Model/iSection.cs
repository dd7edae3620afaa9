using System.Collections.Generic;

namespace CyleTia
{
	/// <summary>
	/// A section of pages: a track section, or a case or guide section.
	/// </summary>
	public interface iSection
	{
		string UID { get; }
		string Name { get; }
		string Title { get; }
		IList<iPage> iPages { get; }
		bool Subsection { get; set; }
		bool locked { get; set; }
		AccessLevelRight AccessLevel { get; }
		string TOC_Color { get; }
		string Entry_Color { get; }
	}

	/// <summary>
	/// Who sees a section; HIDDEN sections are left out of progress bars and page order.
	/// </summary>
	public enum AccessLevelRight
	{
		VISIBLE = 0,
		HIDDEN
	}
}
