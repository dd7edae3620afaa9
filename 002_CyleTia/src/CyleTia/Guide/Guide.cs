/*
 * Models guided content as an ordered list of Section objects, each holding pages, and lets the
 * viewer look up pages and sections and step through them. Guide keeps its Section list and also
 * hands every section to its ModuleModel base through clear() and add(); page lookup then reads
 * the base's Units. tryGetNextPage moves to the following page in the same section, or else to the
 * first page of the next section that is not HIDDEN and not empty. Guide_v2 and Guide_v3 repeat
 * the legend, aspect ratio and glossary events on other base classes, and use page and section
 * lookups they inherit. Event members are marked XmlIgnore, so serialized XML holds only content
 * and settings.
 */
using Castle;
using CyleTia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Castle.Generics;
using UnityEngine;
using System.Xml.Serialization;

namespace CyleTia.Guide
{
	/// <summary>
	/// Guide holds no page list of its own. iPages casts the base's Units to iPage, so page lookups
	/// depend on what the base container collected through add().
	/// </summary>
	public class Guide : ModuleModel, iGuide
	{
		#region Declarations
		Legend _legend;
		/// <summary>
		/// A new guide asks for full-screen layout until a loaded or assigned value replaces it.
		/// </summary>
		SimpleGuideView.SupportedAspectRatio _PreferredAspectRatio = SimpleGuideView.SupportedAspectRatio.FullScreen; 
		
		/// <summary>
		/// Backing list for Sections. The same Section objects are also registered with the base
		/// container.
		/// </summary>
		List<Section> sections = new List<Section>();
		
		string _CurrentPageID = string.Empty;
		string _LastUnlockedPageID = string.Empty;

		bool _Completed = false;
		#endregion
		
		public Guide()
		{
		}

		public SimpleGuideView.SupportedAspectRatio PreferredAspectRatio {
			get {
		         return _PreferredAspectRatio;
		      }
			set
			{
				_PreferredAspectRatio = value;	
			}
		}

		[XmlElement("Legend")]
		public Legend legend
		{
			get { return this._legend; }
			set
			{
				this._legend = value;
			}
		}
		
		#region Container
		[XmlIgnore]
		public IList<iPage> iPages 
		{ 
			// Each read builds a new read-only snapshot. Cast<iPage> throws InvalidCastException
			// if any unit is not an iPage.
			get { return Units.Cast<iPage>().ToList().AsReadOnly(); }
		}
		[XmlIgnore]
		public IList<iPage> iPagesAll 
		{ 
			get { return iPages; }
		}
		
		[XmlArray("Sections")]
		[XmlArrayItem("Section", typeof(Section))]
		public List<Section> Sections
		{
			get { return this.sections; }
			// The list is stored as given, then the base container is emptied and refilled from it
			// in order. Sections added later through the list itself never reach add().
			set
			{
				this.sections = value;
				this.clear();

				foreach (Section unit in sections) 
				{
					this.add(unit);
				}
			}
		}
		
		[XmlIgnore]
		public IList<iSection> iSections
		{
			get { return Sections.Cast<iSection>().ToList().AsReadOnly(); }
		}
		
		[XmlIgnore]
		public override IList<ContainerModel> Containers
		{
			// Exposes the same sections to the base as ContainerModel, in Sections order.
			get { return this.sections.Cast<ContainerModel>().ToList().AsReadOnly(); }
		}
		#endregion Container
		
		#region Sections
		/// <summary>
		/// Calls init() before scanning, then returns the first section whose UID equals uid by
		/// exact string comparison. Any exception during the scan is swallowed and reported as
		/// false with section null.
		/// </summary>
		public bool tryGetSectionByUID(string uid, out iSection section)
		{
			init();

			section = null;
			try
			{
				iSection sect = null;
				for (int i = 0; i < this.Sections.Count; i++)
				{
					sect = this.Sections[i];
					if (sect.UID == uid)
					{
						section = sect;
						return true;
					}
				}
			} catch (System.Exception ex) { }

			return false;
		}

		/// <summary>
		/// A section that is not a subsection has no parent, so this returns false at once.
		/// Otherwise it scans backwards, and the first non-subsection seen before the match is the
		/// parent. Example: for [A, a1, a2, B] with a2 given, B is passed over, a2 is matched, a1
		/// is skipped as a subsection and A is returned. If no non-subsection comes earlier, the
		/// result is false.
		/// </summary>
		public bool tryGetSuperSection(iSection subSection, out iSection superSection)
		{
			superSection = null;
			if (!subSection.Subsection)
				return false;

			bool foundsub = false;
			for (int i = this.Sections.Count-1; i >= 0 ; i--)
			{
				if (!foundsub && this.Sections[i].UID == subSection.UID)
					foundsub = true;
				else if (foundsub && !this.Sections[i].Subsection)
				{
					superSection = this.Sections[i];
					return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Matches by UID, not by reference, and stops at the first match. The first section, or a
		/// UID that is not present, gives false.
		/// </summary>
		public bool tryGetPrevSection(iSection section, out iSection prev)
		{
			prev = null;
			for (int i = 0; i < this.Sections.Count; i++)
			{
				if (this.Sections[i].UID == section.UID)
				{
					if(i > 0)
					{
						prev = this.Sections[i-1];
						return true;
					}
					else
					{
						return false;		
					}						
				}
			}
			return false;
		}
		
		/// <summary>
		/// Same match as tryGetPrevSection. The last section, or a UID that is not present, gives
		/// false.
		/// </summary>
		public bool tryGetNextSection(iSection section, out iSection next)
		{
			next = null;
			for (int i = 0; i < this.Sections.Count; i++)
			{
				if (this.Sections[i].UID == section.UID)
				{
					if (this.Sections.Count > i+1)
					{
						next = this.Sections[i+1];
						return true;
					}
					else
					{
						return false;		
					}						
				}
			}
			return false;
		}
		

		#endregion
		
		#region Pages
		
		/// <summary>
		/// Runs init() and then scans the pages gathered by the base container, not Sections.
		/// Exceptions are swallowed and reported as false.
		/// </summary>
		public bool tryGetPageByUID(string uid, out iPage page) 
		{
			init();
			
			page = null;

			try
			{
				iPage pg = null;
				for (int i=0; i < this.iPages.Count; i++) 
				{
					pg = this.iPages[i];
					if (pg.UID == uid) 
					{
						page = pg;
						return true;
					}
				}
			}
			catch (Exception ex)
			{

			}

			return false;
		}
		
		/// <summary>
		/// Unlike the UID lookup, this does not call init() first. It returns the first page whose
		/// ReferenceID is equal.
		/// </summary>
		public bool tryGetPageByReferenceID(string referenceID, out iPage page) 
		{
			page = null;
			
			try
			{
				foreach(iPage tempPage in iPages)
				{
					if (tempPage.ReferenceID == referenceID)
					{
						page = tempPage;
						return true;
					}
				}
			}
			catch (Exception ex)
			{

			}

			return false;
		}
		
		/// <summary>
		/// Trace with sections S1[p1,p2], S2 HIDDEN[q1], S3[] and S4[r1]. From p1 the result is p2.
		/// From p2, S2 is skipped as hidden and S3 as empty, and r1 is returned. From r1 the result
		/// is false. Only AccessLevel HIDDEN is skipped; a section's locked flag is not consulted.
		/// </summary>
		public bool tryGetNextPage(string currentPageUID, out iPage nextPage) 
		{		
			nextPage = null;
			iPage currentPage;
			if (!tryGetPageByUID(currentPageUID, out currentPage))
				return false;
			iSection currentSection = currentPage.Section;
			int currentPageIdx = currentSection.iPages.IndexOf(currentPage);			
			if (currentPageIdx < currentSection.iPages.Count - 1) 
			{
				nextPage = currentSection.iPages[currentPageIdx+1];
				return true;
			} 
			else 
			{				
				iSection nextSection;
				while(tryGetNextSection(currentSection, out nextSection))
				{
					if(nextSection.AccessLevel == AccessLevelRight.HIDDEN)
					{
						currentSection = nextSection;						
					}
					else if(nextSection.iPages.Count == 0)
					{
						currentSection = nextSection;
					}
					else
					{
						nextPage = nextSection.iPages[0];
						return true;
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Stored only. Nothing in Guide reads it or checks it against a real page.
		/// </summary>
		public string CurrentPageID {
			get { return this._CurrentPageID; }
			set
			{
				this._CurrentPageID = value;
			}
		}
		
		public string LastUnlockedPageID {
			get { return this._LastUnlockedPageID; }
			set
			{
				this._LastUnlockedPageID = value;
			}
		}
		
		#endregion Pages
		
		#region Completion
		
		public bool Completed {
			get { return this._Completed; }
			set
			{
				this._Completed = value;
			}
		}
		#endregion Completion

		#region Observable Events
		/// <summary>
		/// Not serialized. The backing fields below create each event at construction, so a guide
		/// has them ready unless a setter replaces one.
		/// </summary>
		[XmlIgnore]
		public ObservableEvent<iGuide> OnOpen {
			get {
				return _OnOpen;
			}
			set {
				_OnOpen = value;
			}
		}
		[XmlIgnore]
		public ObservableEvent<iGuide> OnClose {
			get {
				return _OnClose;
			}
			set {
				_OnClose = value;
			}
		}

		[XmlIgnore]
		public ObservableEvent<iGuide> onGlossaryOpen {
			get {
				return _onGlossaryOpen;
			}
			set {
				_onGlossaryOpen = value;
			}
		}
		[XmlIgnore]
		public ObservableEvent<iGuide> onGlossaryClose {
			get {
				return _onGlossaryClose;
			}
			set {
				_onGlossaryClose = value;
			}
		}
		
		/// <summary>
		/// Passes this guide as the payload to every subscriber of the glossary-open event.
		/// </summary>
		public void distribute_onGlossaryOpen()
		{
			this.onGlossaryOpen.fire(this);
		}
		public void distribute_onGlossaryClose()
		{
			this.onGlossaryClose.fire(this);
		}


		ObservableEvent<iGuide> _OnOpen = new ObservableEvent<iGuide>();
		ObservableEvent<iGuide> _OnClose = new ObservableEvent<iGuide>();
		ObservableEvent<iGuide> _onGlossaryOpen = new ObservableEvent<iGuide>();
		ObservableEvent<iGuide> _onGlossaryClose = new ObservableEvent<iGuide>();
		#endregion Observable Events
	}

	// Tracking version
	[XmlType("CyleTia.Guide.Guide_v2")]
	public class Guide_v2 : TrackedModuleModel, iGuide
	{
		/// <summary>
		/// Guide_v2 keeps no sections itself. tryGetPageByUID and tryGetNextSection used below come
		/// from TrackedModuleModel.
		/// </summary>
		Legend _legend;
		SimpleGuideView.SupportedAspectRatio _PreferredAspectRatio = SimpleGuideView.SupportedAspectRatio.FullScreen; 
		
		public SimpleGuideView.SupportedAspectRatio PreferredAspectRatio {
			get {
				return _PreferredAspectRatio;
			}
			set {
				_PreferredAspectRatio = value;	
			}
		}
		
		[XmlElement("Legend")]
		public Legend legend
		{
			get { return this._legend; }
			set
			{
				this._legend = value;
			}
		}
		
		#region Observable Events
		[XmlIgnore]
		public ObservableEvent<iGuide> OnOpen {
			get {
				return _OnOpen;
			}
			set {
				_OnOpen = value;
			}
		}
		[XmlIgnore]
		public ObservableEvent<iGuide> OnClose {
			get {
				return _OnClose;
			}
			set {
				_OnClose = value;
			}
		}
		
		[XmlIgnore]
		public ObservableEvent<iGuide> onGlossaryOpen {
			get {
				return _onGlossaryOpen;
			}
			set {
				_onGlossaryOpen = value;
			}
		}
		[XmlIgnore]
		public ObservableEvent<iGuide> onGlossaryClose {
			get {
				return _onGlossaryClose;
			}
			set {
				_onGlossaryClose = value;
			}
		}
		
		public void distribute_onGlossaryOpen()
		{
			this.onGlossaryOpen.fire(this);
		}
		public void distribute_onGlossaryClose()
		{
			this.onGlossaryClose.fire(this);
		}
		
		
		ObservableEvent<iGuide> _OnOpen = new ObservableEvent<iGuide>();
		ObservableEvent<iGuide> _OnClose = new ObservableEvent<iGuide>();
		ObservableEvent<iGuide> _onGlossaryOpen = new ObservableEvent<iGuide>();
		ObservableEvent<iGuide> _onGlossaryClose = new ObservableEvent<iGuide>();
		#endregion Observable Events
		
		
		/// <summary>
		/// Walks sections the same way as Guide.tryGetNextPage. The return value of tryGetPageByUID
		/// is not checked before currentPage.Section is read.
		/// </summary>
		public bool tryGetNextPage(string currentPageUID, out iPage nextPage) 
		{		
			nextPage = null;
			iPage currentPage;
			tryGetPageByUID(currentPageUID, out currentPage);
			iSection currentSection = currentPage.Section;
			int currentPageIdx = currentSection.iPages.IndexOf(currentPage);			
			if (currentPageIdx < currentSection.iPages.Count - 1) 
			{
				nextPage = currentSection.iPages[currentPageIdx+1];
				return true;
			} 
			else 
			{				
				iSection nextSection;
				while(tryGetNextSection(currentSection, out nextSection))
				{
					if(nextSection.AccessLevel == AccessLevelRight.HIDDEN)
					{
						currentSection = nextSection;						
					}
					else if(nextSection.iPages.Count == 0)
					{
						currentSection = nextSection;
					}
					else
					{
						nextPage = nextSection.iPages[0];
						return true;
					}
				}
			}
			
			return false;
		}
	}

	/// <summary>
	/// Fixes the XML type name to this string, independent of the CLR class name. Otherwise it
	/// mirrors Guide_v2 on the DistributedTrackedModuleModel base.
	/// </summary>
	[XmlType("CyleTia.Guide.Guide_v3")]
	public class Guide_v3 : DistributedTrackedModuleModel, iGuide
	{
		Legend _legend;
		SimpleGuideView.SupportedAspectRatio _PreferredAspectRatio = SimpleGuideView.SupportedAspectRatio.FullScreen; 
		
		public SimpleGuideView.SupportedAspectRatio PreferredAspectRatio {
			get {
				return _PreferredAspectRatio;
			}
			set {
				_PreferredAspectRatio = value;	
			}
		}
		
		[XmlElement("Legend")]
		public Legend legend
		{
			get { return this._legend; }
			set
			{
				this._legend = value;
			}
		}
		
		#region Observable Events
		[XmlIgnore]
		public ObservableEvent<iGuide> OnOpen {
			get {
				return _OnOpen;
			}
			set {
				_OnOpen = value;
			}
		}
		[XmlIgnore]
		public ObservableEvent<iGuide> OnClose {
			get {
				return _OnClose;
			}
			set {
				_OnClose = value;
			}
		}
		
		[XmlIgnore]
		public ObservableEvent<iGuide> onGlossaryOpen {
			get {
				return _onGlossaryOpen;
			}
			set {
				_onGlossaryOpen = value;
			}
		}
		[XmlIgnore]
		public ObservableEvent<iGuide> onGlossaryClose {
			get {
				return _onGlossaryClose;
			}
			set {
				_onGlossaryClose = value;
			}
		}
		
		public void distribute_onGlossaryOpen()
		{
			this.onGlossaryOpen.fire(this);
		}
		public void distribute_onGlossaryClose()
		{
			this.onGlossaryClose.fire(this);
		}
		
		
		ObservableEvent<iGuide> _OnOpen = new ObservableEvent<iGuide>();
		ObservableEvent<iGuide> _OnClose = new ObservableEvent<iGuide>();
		ObservableEvent<iGuide> _onGlossaryOpen = new ObservableEvent<iGuide>();
		ObservableEvent<iGuide> _onGlossaryClose = new ObservableEvent<iGuide>();
		#endregion Observable Events
		
		
		/// <summary>
		/// Same section walk as Guide_v2. It relies on lookups from DistributedTrackedModuleModel.
		/// </summary>
		public bool tryGetNextPage(string currentPageUID, out iPage nextPage) 
		{		
			nextPage = null;
			iPage currentPage;
			tryGetPageByUID(currentPageUID, out currentPage);
			iSection currentSection = currentPage.Section;
			int currentPageIdx = currentSection.iPages.IndexOf(currentPage);			
			if (currentPageIdx < currentSection.iPages.Count - 1) 
			{
				nextPage = currentSection.iPages[currentPageIdx+1];
				return true;
			} 
			else 
			{				
				iSection nextSection;
				while(tryGetNextSection(currentSection, out nextSection))
				{
					if(nextSection.AccessLevel == AccessLevelRight.HIDDEN)
					{
						currentSection = nextSection;						
					}
					else if(nextSection.iPages.Count == 0)
					{
						currentSection = nextSection;
					}
					else
					{
						nextPage = nextSection.iPages[0];
						return true;
					}
				}
			}
			
			return false;
		}
	}

	/// <summary>
	/// The guide-specific page type. It reports Section as the container it belongs in.
	/// </summary>
	[XmlType("CyleTia.Guide.Page")]
	public class Page : CyleTia.Page
	{
		public Page()
		{
		}
		public Page(string name, string defaultLayout, string defaultMainText, string defaultEtcText) : base(name, defaultLayout, defaultMainText, defaultEtcText)
		{
		}

		#region Container
		[XmlIgnore]
		public override Type ContainerType
		{
			get { return typeof(Section); }
		}
		#endregion Container
	}

	/// <summary>
	/// A container of pages with a subsection flag, used by Guide's parent lookup, and a lock flag.
	/// </summary>
	[XmlType("CyleTia.Guide.Section")]
	public class Section : ContainerModel, iSection
	{
		bool _Subsection = false;
		List<CyleTia.Page> pages = new List<CyleTia.Page>();

		/// <summary>
		/// Sections start locked. A loaded value or an explicit set overrides this.
		/// </summary>
		bool _locked = true;
		
		public Section() 
		{
		}
		
		#region Container
		[XmlArray("Pages")]
		[XmlArrayItem("Page", typeof(Page))]
		public List<CyleTia.Page> Pages
		{
			get { return this.pages; }
			// The foreach casts each CyleTia.Page to CyleTia.Guide.Page, so an element of the base
			// type alone throws InvalidCastException after clear() has already run.
			set
			{
				this.pages = value;
				this.clear();

				foreach (Page unit in this.pages) 
				{
					this.add(unit);
				}
			}
		}
		[XmlIgnore]
		public IList<iPage> iPages
		{
			get { return this.Pages.Cast<iPage>().ToList().AsReadOnly(); }
		}
		
		#endregion Container
				
		/// <summary>
		/// Read-only, so XmlSerializer does not write it; the title is carried by the base's Name.
		/// </summary>
		public string Title {
			get {
				return Name;
			}
		}
		
		public bool Subsection
		{
			get { return _Subsection; }
			set { _Subsection = value; }
		}
		
		public bool locked
		{
			get { return _locked; }
			set { 
				_locked = value; 
			}
		}
		
		/// <summary>
		/// Units is read straight from the Pages list, so it reflects later changes to that list
		/// even when add() was not called for them.
		/// </summary>
		[XmlIgnore]
		public override IList<iUnitModel> Units
		{
			get { return this.pages.Cast<iUnitModel>().ToList().AsReadOnly(); }
		}	
	}
}
