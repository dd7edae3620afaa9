/*
 * Lists the members a case model exposes: current and last unlocked page IDs, sections, guide and
 * sync-tutorial flags, and lookups that return a bool with the found page in an out parameter.
 */
using System.Collections.Generic;

namespace CyleTia
{
	/// <summary>
	/// A case study's navigation and state, as the case controller and view use it.
	/// </summary>
	public interface iCase : iModuleModelWithPages
	{
		string CurrentPageID { get; set; }
		string LastUnlockedPageID { get; set; }
		IList<iSection> iSections { get; }
		bool GuideOpen { get; set; }
		bool GuideLockOpen { get; set; }
		bool GuideButtonEnabled { get; set; }
		bool ShowSyncTutorial { get; set; }
		bool HasShownSyncTutorial { get; set; }
		string LastSerializationDateTime { get; set; }

		void Dispose();
		void distribute_onGlossaryOpen();
		void distribute_onGlossaryClose();
		bool tryGetPageByUID(string uid, out iPage page);
		bool tryGetPageByReferenceID(string referenceID, out iPage page);
		/// <summary>
		/// Neighbours are found from a page object here, while iGuide takes the current page's UID.
		/// </summary>
		bool tryGetNextPage(iPage page, out iPage next);
		bool tryGetPrevPage(iPage page, out iPage prev);
		bool tryGetPageRefByPageValue(iPage pageValue, out iPage pageRef);
		bool tryReorderPageInSection(string pageUID, int newIndex);
	}
}
