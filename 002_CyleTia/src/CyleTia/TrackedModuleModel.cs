namespace CyleTia
{
    using Castle;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    public class TrackedModuleModel : ModuleModel, iModuleModelWithPages, iTrackable
    {
        public TrackedModuleModel() { }
        public override bool init()
        {
            // Setup below runs only when base init returns false, then this returns false too;
            // true means the base had already initialized.
            if (!base.init())
            {
                // AllPages is added to containers here unless its setter already added it.
                if (!containers.Contains(AllPages))
                {
                    containers.Add(AllPages);
                }
                // With no stored selection, the first track becomes current.
                if (_CurrentTrackID == string.Empty && Tracks.Count > 0)
                {
                    _CurrentTrackID = Tracks[0].UID;
                }
                for (int i = 0; i < Tracks.Count; i++)
                {
                    // Module must be set before track init, since page references resolve through
                    // it.
                    Tracks[i].Module = this;
                    Tracks[i].init();
                }
                return false;
            }

            return true;
        }
        /// <summary>
        /// The UID of the current track.
        /// </summary>
        public string CurrentTrackID {
            get {
                return this._CurrentTrackID;
            }
            set {
                this._CurrentTrackID = value;
            }
        }


        string _CurrentTrackID = string.Empty;

        /// <summary>
        /// Returns the name of the current track, or "no current track"
        /// </summary>
        [XmlIgnore]
        public string CurrentTrackName
        {
            get
            {
                // Never null in practice, as CurrentTrack falls back to a new empty track.
                return this.CurrentTrack != null ? this.CurrentTrack.Name : "No Current Track";
            }
        }


        /// <summary>
        /// PageContainer with all the pages. Never assign a PageContainer to a track's container.
        /// </summary>
        protected PageContainer allPages = new PageContainer();
        /// <summary>
        /// PageContainer with all the pages. Never assign a PageContainer to a track's container.
        /// </summary>
        public virtual PageContainer AllPages {
            get { 
                return allPages; }
            set { 
                allPages = value;
                // Replacing the container resets the model's contents and the container list to
                // only the new container.
                clear();
                add(allPages);
                containers.Clear();
                if (allPages != null)
                {
                    containers.Add(allPages); 
                }
            }
        }

        /// <summary>
        /// List of track.
        /// </summary>
        [XmlArray("Tracks"), XmlArrayItem("Track")]
        public List<Track> Tracks { get { return tracks; } set { tracks = value; } }
        List<Track> tracks = new List<Track>();

        /// <summary>The current track.</summary>
        Track _CurrentTrack;

        /// <summary>
        /// Gets the current track based on the current track ID
        /// </summary>
        public Track CurrentTrack
        {
            get
            {
                // Calls init on every read; after the first, base init reports done and the setup
                // is skipped.
                init();
                // Re-looks up only when the cached track no longer matches CurrentTrackID.
                if (_CurrentTrack == null || _CurrentTrack.UID != CurrentTrackID)
                {
                    _CurrentTrack = Tracks.Find(track => track.UID == CurrentTrackID);
                }
                if (_CurrentTrack == null)
                {
                    // An unknown ID falls back to the first track, or to a fresh empty one;
                    // CurrentTrackID is left unchanged.
                    if (Tracks.Count > 0)
                    {
                        _CurrentTrack = Tracks[0];
                    }
                    else
                    {
                        // The fallback track is new each time the lookup still fails, and unsaved
                        // state on it is lost.
                        _CurrentTrack = new Track();
                    }
                }
                return _CurrentTrack;
            }
        }

        private List<ContainerModel> containers = new List<ContainerModel>();

        [XmlIgnore]
        public override IList<ContainerModel> Containers
        {
            get
            {
                return containers;
            }
        }
        /// <summary>
        /// Provides access as an ISection. 
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.IList<iSection> iSections
        {
            get
            {
                // Always true, as CurrentTrack never returns null.
                if (CurrentTrack != null)
                {
                    return CurrentTrack.iSections;
                }
                return new List<iSection>();
            }
        }
        /// <summary>
        /// Provides access as an IPage for the CurrentTrack
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.IList<iPage> iPages
        {
            get
            {
                if (CurrentTrack != null)
                {
                    return CurrentTrack.iPages;
                }
                return new List<iPage>();
            }
        }

        /// <summary>
        /// Provides access as an IPage of all Tracks
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.IList<iPage> iPagesAll
        {
            get
            {
                // Concatenates every track's pages; a page in several tracks appears several
                // times.
                List<iPage> allPages = new List<iPage>();
                for (int i = 0; i < tracks.Count; i++)
                {
                    allPages.AddRange(tracks[i].iPages);
                }
                return allPages.AsReadOnly();
            }
        }

        /// <summary>
        /// Returns an iSection in the current track based on the specified UID. Out parameter.
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public bool tryGetSectionByUID(string uid, out iSection section)
        {

            return CurrentTrack.tryGetSectionByUID(uid, out section);
        }
        /// <summary>
        /// Returns the super section referenced within the current track.
        /// </summary>
        /// <param name="subSection"></param>
        /// <param name="superSection"></param>
        /// <returns></returns>
        public bool tryGetSuperSection(iSection subSection, out iSection superSection)
        {
            return CurrentTrack.tryGetSuperSection(subSection, out superSection);
        }

        /// <summary>
        /// Gets the previous section within the current track based on the specified current. 
        /// </summary>
        /// <param name="section"></param>
        /// <param name="prev"></param>
        /// <returns></returns>
        public bool tryGetPrevSection(iSection section, out iSection prev)
        {
            return CurrentTrack.tryGetPrevSection(section, out prev);
        }

        /// <summary>
        /// Gets the next section within the current track based on the specified current. 
        /// </summary>
        /// <param name="section"></param>
        /// <param name="next"></param>
        /// <returns></returns>
        public bool tryGetNextSection(iSection section, out iSection next)
        {
            return CurrentTrack.tryGetNextSection(section, out next);
        }
        /// <summary>
        /// Gets the previous page within the current track based on the specified current. 
        /// </summary>
        /// <param name="page"></param>
        /// <param name="prev"></param>
        /// <returns></returns>
        public bool tryGetPrevPage(iPage page, out iPage prev)
        {
            // IndexOf uses PageRef.Equals, so a Page or another reference to it also matches; -1
            // or 0 gives no previous page.
            int index = CurrentTrack.iPages.IndexOf(page);
            prev = index > 0 ? (iPage)CurrentTrack.iPages[index - 1] : null;
            return prev != null;
        }

        /// <summary>
        /// Gets the next page within the current track based on the specified current. 
        /// </summary>
        /// <param name="page"></param>
        /// <param name="next"></param>
        /// <returns></returns>
        public bool tryGetNextPage(iPage page, out iPage next)
        {
            int index = CurrentTrack.iPages.IndexOf(page);
            // Not found, or the last page, gives no next page.
            next = index >= 0 && index + 1 < CurrentTrack.iPages.Count ? (iPage)CurrentTrack.iPages[index + 1] : null;
            return next != null;
        }

        /// <summary>
        /// Tries to get the page by referenceID from one of the sections in the track. If not in the track, then it will be the about all pages page.
        /// </summary>
        /// <param name="referenceID"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public bool tryGetPageByReferenceID(string referenceID, out iPage page)
        {
            init();
            page = null;
            if (CurrentTrack.tryGetPageByReferenceID(referenceID, out page))
            {

            }
            else
            {
                // Fallback: finds the raw page in AllPages, then returns the current track's
                // reference to it, or none if the track lacks it.
                Page reference = AllPages.Pages.Find(p => p.ReferenceID == referenceID);
                PageRef pageRef;
                if (reference != null && this.CurrentTrack.tryGetPageRefByPageValue(reference, out pageRef))
                {
                    page = pageRef;
                }
            }
            return page != null;


        }

        /// <summary>
        /// Tries to get a Pageref instance that represents this page from the current track.
        /// </summary>
        /// <param name="pageValue"></param>
        /// <param name="pageRef"></param>
        /// <returns></returns>
        public bool tryGetPageRefByPageValue(iPage pageValue, out iPage pageRef)
        {
            PageRef reference = null;
            if (CurrentTrack.tryGetPageRefByPageValue(pageValue, out reference))
            {
                pageRef = reference;
                return true;
            }
            else
            {
                pageRef = null;
                return false;
            }
        }


        public virtual bool tryGetPageByUID(string uid, out iPage page)
        {
            init();
            page = null;
            // The page == null check is always true at this point.
            if (page == null && CurrentTrack.tryGetPageByUID(uid, out page))
            {
            }
            else
            {
                // Fallback by page UID; a match outside the current track still yields false.
                Page reference = AllPages.Pages.Find(p => p.UID == uid);
                if (reference != null)
                {
                    PageRef pageRef;
                    if (this.CurrentTrack.tryGetPageRefByPageValue(reference, out pageRef))
                    {
                        page = pageRef;
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError(string.Format("TrackedModuleModel.tryGetPageByUID uid[{0}] pageRef not found.",uid));
                }
            }
            return page != null;
        }


        /// <summary>
        /// The text key for the current page ID in the track. 
        /// </summary>
        [XmlIgnore]
        public virtual string CurrentPageID
        {
            get
            {
                return CurrentTrack.CurrentPageID;
            }
            set
            {
                CurrentTrack.CurrentPageID = value;
            }
        }

        /// <summary>
        /// ID of the last unlocked page in the current track.
        /// </summary>
        [XmlIgnore]
        public virtual string LastUnlockedPageID
        {
            get { return CurrentTrack.LastUnlockedPageID; }
            set { CurrentTrack.LastUnlockedPageID = value; }
        }

        /// <summary>
        /// Whether or not the track is completed.
        /// </summary>
        [XmlIgnore]
        public bool Completed { get { if (CurrentTrack != null) { return CurrentTrack.Completed; } return false; } set { CurrentTrack.Completed = value; } }

    }
}
