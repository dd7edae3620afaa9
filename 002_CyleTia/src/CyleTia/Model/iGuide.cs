/*
 * Lists the members a guide model exposes: current and last unlocked page IDs, completion,
 * preferred aspect ratio, legend, open and close events, and page and section lookups that return
 * a bool with the result in an out parameter.
 */
using System.Collections.Generic;
using Castle.Generics;

namespace CyleTia
{
	/// <summary>
	/// A guide's navigation and state, as the guide controller and view use it.
	/// </summary>
	public interface iGuide : iModuleModelWithPages
	{
		string CurrentPageID { get; set; }
		string LastUnlockedPageID { get; set; }
		IList<iSection> iSections { get; }
		bool Completed { get; set; }
		CyleTia.Guide.SimpleGuideView.SupportedAspectRatio PreferredAspectRatio { get; set; }
		Legend legend { get; set; }
		ObservableEvent<iGuide> OnOpen { get; }
		ObservableEvent<iGuide> OnClose { get; }
		string LastSerializationDateTime { get; set; }

		void Dispose();
		void distribute_onGlossaryOpen();
		void distribute_onGlossaryClose();
		bool tryGetPageByUID(string uid, out iPage page);
		bool tryGetPageByReferenceID(string referenceID, out iPage page);
		/// <summary>
		/// Takes the current page's UID rather than a page object, unlike iCase.tryGetNextPage.
		/// </summary>
		bool tryGetNextPage(string currentPageUID, out iPage nextPage);
		bool tryGetSectionByUID(string uid, out iSection section);
		bool tryGetSuperSection(iSection subSection, out iSection superSection);
		bool tryGetNextSection(iSection section, out iSection next);
		bool tryGetPrevSection(iSection section, out iSection prev);
	}
}
