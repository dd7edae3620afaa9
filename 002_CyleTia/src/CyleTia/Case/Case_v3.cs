/*
 * Provides a case model on a distributed tracked module that keeps guide flags and sync-tutorial
 * flags, raises observable events for guide and glossary changes, and moves pages within the
 * current track. GuideOpen fires open or close only on a real change. GuideButtonEnabled fires
 * each time it is set to true. The glossary events fire only through the distribute_ methods.
 * tryReorderPageInSection moves the first matching page ref it finds and then refreshes the
 * track's page list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using CyleTia;
using Castle;
using Castle.Generics;

namespace CyleTia.Case
{
	[XmlType("CyleTia.Case.Case_v3")]
	public class Case_v3 : DistributedTrackedModuleModel, iCase
	{
		private bool guideOpen = false;
		private bool guideLockOpen = true;
		private bool guideButtonEnabled = false;
		/// <summary>
		/// Replacing any of these event objects through its setter drops the listeners that were
		/// attached to the old one.
		/// </summary>
		private Castle.Generics.ObservableEvent<iCase> _onGuideOpen = new Castle.Generics.ObservableEvent<iCase>();
		private Castle.Generics.ObservableEvent<iCase> _onGuideClose = new Castle.Generics.ObservableEvent<iCase>();
		private Castle.Generics.ObservableEvent<iCase> _onGuideButtonEnabled = new Castle.Generics.ObservableEvent<iCase>();
		private Castle.Generics.ObservableEvent<iCase> _onGlossaryOpen = new Castle.Generics.ObservableEvent<iCase>();
		private Castle.Generics.ObservableEvent<iCase> _onGlossaryClose = new Castle.Generics.ObservableEvent<iCase>();
		
		protected bool hasShownSyncTutorial = false;

		protected bool showSyncTutorial = true;
		
		[Castle.Serialization.Attribute("EditorHide", "")]
		public bool GuideOpen
		{
			get { return guideOpen; }
			// Setting the value it already holds does nothing; a change from false to true fires
			// onGuideOpen, and a change from true to false fires onGuideClose.
			set
			{
				if(guideOpen != value)
				{
					guideOpen = value;
                    if(guideOpen)
                        onGuideOpen.fire(this);
                    else
                        onGuideClose.fire(this);
				}
			}
		}

		[Castle.Serialization.Attribute("EditorHide", "")]
		public bool GuideLockOpen
		{
			get { return guideLockOpen; }
			set { guideLockOpen = value; }
		}
		
		[Castle.Serialization.Attribute("EditorHide", "")]
		public bool GuideButtonEnabled
		{
			get { return guideButtonEnabled; }
			// There is no change check here: each assignment of true fires onGuideButtonEnabled,
			// and an assignment of false fires nothing.
			set
			{
				guideButtonEnabled = value;
				if(guideButtonEnabled)
                    onGuideButtonEnabled.fire(this);
			}
		}
		
		public bool ShowSyncTutorial
		{
			get{ return showSyncTutorial; }
			set{ showSyncTutorial = value; }
		}

        /// <summary>
        /// This flag is skipped by XML, so a loaded case starts with false here, while
        /// ShowSyncTutorial comes from the data.
        /// </summary>
        [XmlIgnore]
		[Castle.Serialization.Attribute("EditorHide", "")]
		public bool HasShownSyncTutorial
		{
			get{ return hasShownSyncTutorial; }
			set{ hasShownSyncTutorial = value; }
		}

        [XmlIgnore]
		public Castle.Generics.ObservableEvent<iCase> onGuideOpen
		{
			get{ return _onGuideOpen; }
			set{ _onGuideOpen = value; }
		}
		
        [XmlIgnore]
		public Castle.Generics.ObservableEvent<iCase> onGuideClose
		{
			get{ return _onGuideClose; }
			set{ _onGuideClose = value; }
		}

        [XmlIgnore]
		public Castle.Generics.ObservableEvent<iCase> onGuideButtonEnabled
		{
			get{ return _onGuideButtonEnabled; }
			set{ _onGuideButtonEnabled = value; }
		}
		
        [XmlIgnore]
		public Castle.Generics.ObservableEvent<iCase> onGlossaryOpen
		{
			get{ return _onGlossaryOpen; }
			set{ _onGlossaryOpen = value; }
		}
		
        [XmlIgnore]
		public Castle.Generics.ObservableEvent<iCase> onGlossaryClose
		{
			get{ return _onGlossaryClose; }
			set{ _onGlossaryClose = value; }
		}

		public void distribute_onGlossaryOpen()
		{
			onGlossaryOpen.fire(this);
		}

		public void distribute_onGlossaryClose()
		{
			onGlossaryClose.fire(this);
		}

		/// <summary>
		/// The first section holding a ref with a matching UID wins. newIndex applies to the list
		/// after removal and must lie from 0 to the section's count minus one. For example, moving
		/// A in [A, B, C] to 2 gives [B, C], then [B, C, A].
		/// </summary>
		public bool tryReorderPageInSection(string pageUID, int newIndex)
		{
			for (int i = 0; i < CurrentTrack.Sections.Count; i++)
			{
				TrackSection s = CurrentTrack.Sections [i];

				PageRef pr = s.PageRefs.Find (x => x.UID == pageUID);
				if (pr != null) {

                    UnityEngine.Debug.Log(string.Format("{0} is at index {1}", pr.PageRefID, s.PageRefs.IndexOf(pr)));

					s.PageRefs.Remove(pr);
					s.PageRefs.Insert(newIndex, pr);

                    UnityEngine.Debug.Log(string.Format("{0} was moved to index {1}", pr.PageRefID, s.PageRefs.IndexOf(pr)));

                    // The rebuild makes the track's page list reflect the section's new order.
                    CurrentTrack.RefreshPageList();

					return true;
				}

			}

            // This path is reached only when no section of the current track holds the UID; false
            // tells the caller that nothing moved.
            UnityEngine.Debug.LogError("Could not reorder page. Did not find it in the current track with UID: " + pageUID);
            return false;
			
		}
	}
}
