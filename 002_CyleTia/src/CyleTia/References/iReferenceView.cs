/*
 * Defines a reference module as a paged model that exposes its entries as pages, and a view that
 * loads entry buttons from it, displays entries by ID and raises a close request.
 */
using System;
using Castle;

namespace CyleTia.References
{
	public interface iReference : iModuleModelWithPages
	{
		System.Collections.Generic.IList<iPage> iEntries{ get; }
	}

	public delegate void ReferenceViewEvent(IReferenceView view);

	public interface IReferenceView : IDisposable
	{
		cuiWindow TopWindow { get; }

		string CurrentEntryReferenceID { get; }
		string LastEntryReferenceID { get; }

		iPage CurrentPage { get; set; }

		void DisplayEntry(string referenceID);
		void LoadEntryButtons(iReference glossary);

		bool DestroyPageWindowOnEnd {get; set; }

		event ReferenceViewEvent requestClose;
	}
}
