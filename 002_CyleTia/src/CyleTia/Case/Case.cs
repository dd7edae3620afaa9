/*
 * Models a case as ordered sections of pages, plus state for the guide, glossary, sync tutorial
 * and completion. Assigning Sections re-registers each section with the base model. The page views
 * are built from the base Units, so lookups by UID or reference ID and previous or next navigation
 * scan that one list. Changing GuideOpen and enabling the guide button fire observable events;
 * glossary events fire only through the distribute methods. init unlocks the first page of the
 * first section when the base init reports false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Castle.Serialization;
using Castle.Generics;
using UnityEngine;

namespace CyleTia.Case
{
	[XmlType("CyleTia.Case.Case")]
	public class Case : ModuleModel, iCase, iModuleModelWithPages
	{
		private List<Section> sections = new List<Section>();

		private string currentPageID = string.Empty;
		private string _LastUnlockedPageID = string.Empty;
		private bool guideLockOpen = true;
		private bool guideOpen = false;
		private bool guideButtonEnabled = false;
		
		private bool completed = false;

		protected bool showSyncTutorial = true;
		protected bool hasShownSyncTutorial = false;

		public Case()
		{}

		/// <summary>
		/// The unlock runs only when base init returns false, and this method then also returns
		/// false. With no sections, or an empty first section, nothing is unlocked.
		/// </summary>
		public override bool init()
		{
			if(!base.init())
			{
				if(sections.Count > 0 && sections[0].iPages.Count > 0)
				{
					sections[0].iPages[0].locked = false;
				}
				return false;
			}

			return true;
		}
	
		[XmlIgnore()]
		public IList<iPage> iPages
		{
			// A new list is built from Units on every read, so loops that index iPages rebuild it
			// on each access.
			get{return Units.Cast<iPage>().ToList();}
		}
		[XmlIgnore()]
		public IList<iPage> iPagesAll
		{
			// Returns the same list as iPages, with nothing added.
			get{return iPages;}
		}
		[XmlArray("Sections")]
		[XmlArrayItem("Section", typeof(Section))]
		public List<Section> Sections
		{
			get{return sections;}
			set
			{
				sections = value;
				clear();
				foreach(Section section in sections)
				{
					add(section);
				}
			}
		}
		[XmlIgnore()]
		public IList<iSection> iSections
		{
			get{return Sections.Cast<iSection>().ToList().AsReadOnly();}
		}
		[XmlIgnore()]
		public override IList<ContainerModel> Containers
		{
			get{return sections.Cast<ContainerModel>().ToList().AsReadOnly();}
		}
		
		/// <summary>
		/// Exceptions are logged rather than thrown, and the first section whose UID equals uid
		/// wins.
		/// </summary>
		public bool tryGetSectionByUID(string uid, out iSection section)
		{
			section = null;
			try
			{
				iSection temp = null;
				for(int i = 0; i < Sections.Count; i++)
				{
					temp = Sections[i];
					if(temp.UID == uid)
					{
						section = temp;
						return true;
					}
				}
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
			
			return false;
		}
		
		public bool tryGetPageByUID(string uid, out iPage page)
		{
			page = null;
			try
			{
				iPage temp = null;
				for(int i = 0; i < iPages.Count; i++)
				{
					temp = iPages[i];
					if(temp.UID == uid)
					{
						page = temp;
						return true;
					}
				}
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
			
			return false;
		}
		
		/// <summary>
		/// Logs the requested ID and every scanned page's ReferenceID, then returns the first page
		/// whose ReferenceID is equal.
		/// </summary>
		public bool tryGetPageByReferenceID(string referenceID, out iPage page)
		{
			page = null;
			Debug.Log("case.tryGetPageByReferenceID: " + referenceID);
			try
			{
				for(int i = 0; i < iPages.Count; i++)
				{
					Debug.Log(iPages[i].ReferenceID);
					if(iPages[i].ReferenceID == referenceID)
					{
						page = iPages[i];
						return true;
					}
				}
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
			
			return false;
		}
		
		/// <summary>
		/// Neighbours are taken by position in iPages. The first page, or a page whose UID is
		/// absent, yields false.
		/// </summary>
		public bool tryGetPrevPage(iPage page, out iPage prev)
		{
			prev = null;
			for(int i = 0; i < iPages.Count; i++)
			{
				if(iPages[i].UID == page.UID)
				{
					if(i > 0)
					{
						prev = iPages[i-1];
						return true;
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Mirrors tryGetPrevPage: the last page, or an unknown UID, yields false.
		/// </summary>
		public bool tryGetNextPage(iPage page, out iPage next)
		{
			next = null;
			for(int i = 0; i < iPages.Count; i++)
			{
				if(iPages[i].UID == page.UID)
				{
					if(iPages.Count > i+1)
					{
						next = iPages[i+1];
						return true;
					}
					return false;
				}
			}
			return false;
		}
			
		/// <summary>
		/// Contains relies on the page's Equals rather than comparing UID; on a match the same
		/// object is returned.
		/// </summary>
		public bool tryGetPageRefByPageValue(iPage pageValue, out iPage pageRef)
		{
			if(iPagesAll.Contains(pageValue))
			{
				pageRef = pageValue;
				return true;
			}
			else
			{
				pageRef = null;
				return false;
			}
		}

		public string CurrentPageID
		{
			get
			{
				return currentPageID;
			}
			set
			{
				currentPageID = value;
			}
		}
		
		public string LastUnlockedPageID
		{
			get{return _LastUnlockedPageID;}
			set{_LastUnlockedPageID = value;}
		}

		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public bool GuideOpen
		{
			get
			{
				return guideOpen;
			}
			// Events fire only on an actual change, so setting the same value twice notifies once.
			set
			{
				if(guideOpen != value)
				{
					guideOpen = value;
					if(guideOpen)
					{
						onGuideOpen.fire(this);
					}
					else
					{
						onGuideClose.fire(this);
					}
				}
			}
		}
		
		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public bool GuideLockOpen
		{
			get
			{
				return guideLockOpen;
			}
			set
			{
				guideLockOpen = value;
			}
		}
		
		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public bool GuideButtonEnabled
		{
			get
			{
				return guideButtonEnabled;
			}
			// Unlike GuideOpen, the event fires on every assignment of true, even if the button is
			// already enabled; nothing fires on false.
			set
			{
				guideButtonEnabled = value;
				if(guideButtonEnabled)
				{
					onGuideButtonEnabled.fire(this);
				}
			}
		}

		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public bool Completed
		{
			get
			{
				return completed;
			}
			set
			{
				completed = value;
			}
		}

		public bool ShowSyncTutorial
		{
			get{return showSyncTutorial;}
			set
			{
				showSyncTutorial = value;
			}
		}
		/// <summary>
		/// Excluded from XML, so a loaded case holds the default false here while ShowSyncTutorial
		/// keeps its saved value.
		/// </summary>
		[Castle.Serialization.Attribute("EditorHide", "", null)]
		[XmlIgnore()]
		public bool HasShownSyncTutorial
		{
			get{return hasShownSyncTutorial;}
			set
			{
				hasShownSyncTutorial = value;
			}
		}
		
		/// <summary>
		/// Event holders are XmlIgnore'd and start empty for each new Case.
		/// </summary>
		private ObservableEvent<iCase> _onGuideOpen = new ObservableEvent<iCase>();
		[XmlIgnore()]
		public ObservableEvent<iCase> onGuideOpen
		{
			get { return _onGuideOpen; }
			set { _onGuideOpen = value; }
		}
		private ObservableEvent<iCase> _onGuideClose = new ObservableEvent<iCase>();
		[XmlIgnore()]
		public ObservableEvent<iCase> onGuideClose
		{
			get { return _onGuideClose; }
			set { _onGuideClose = value; }
		}
		private ObservableEvent<iCase> _onGuideButtonEnabled = new ObservableEvent<iCase>();
		[XmlIgnore()]
		public ObservableEvent<iCase> onGuideButtonEnabled
		{
			get { return _onGuideButtonEnabled; }
			set { _onGuideButtonEnabled = value; }
		}
		private ObservableEvent<iCase> _onGlossaryOpen = new ObservableEvent<iCase>();
		[XmlIgnore()]
		public ObservableEvent<iCase> onGlossaryOpen
		{
			get { return _onGlossaryOpen; }
			set { _onGlossaryOpen = value; }
		}
		private ObservableEvent<iCase> _onGlossaryClose = new ObservableEvent<iCase>();
		[XmlIgnore()]
		public ObservableEvent<iCase> onGlossaryClose
		{
			get { return _onGlossaryClose; }
			set { _onGlossaryClose = value; }
		}
		/// <summary>
		/// Glossary events have no backing state here; callers fire them through these two methods.
		/// </summary>
		public void distribute_onGlossaryOpen()
		{
			onGlossaryOpen.fire(this);
		}
		public void distribute_onGlossaryClose()
		{
			onGlossaryClose.fire(this);
		}
		
		/// <summary>
		/// Searches sections in order and moves the first page with that UID within its own
		/// section. newIndex counts positions after the removal. For example, in a three-page
		/// section, moving the page at 0 to newIndex 2 makes it last, while newIndex 3 makes Insert
		/// throw. Logs an error and returns false when no section holds the page.
		/// </summary>
		public bool tryReorderPageInSection(string pageUID, int newIndex)
		{
			for(int i = 0; i < Sections.Count; i++)
			{
				Page page = Sections[i].Pages.Find(x => x.UID == pageUID);
				if(page != null)
				{
					UnityEngine.Debug.Log(string.Format("{0} is at index {1}", page.UID, Sections[i].Pages.IndexOf(page)));
					Sections[i].Pages.Remove(page);
					Sections[i].Pages.Insert(newIndex, page);
					UnityEngine.Debug.Log(string.Format("{0} was moved to index {1}", page.UID, Sections[i].Pages.IndexOf(page)));
					return true;
				}
			}
			
			UnityEngine.Debug.LogError("Could not reorder page. Did not find it in the case with UID: " + pageUID);
			return false;
		}
	}
}
