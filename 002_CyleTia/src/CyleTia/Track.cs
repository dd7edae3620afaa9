namespace CyleTia
{
    using Castle;
    using Castle.Serialization;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using Debug = UnityEngine.Debug;
    [XmlTypeAttribute("CyleTia.Track")]
    /// <summary>
    /// Defines a track of Pages. 
    /// </summary>
    public class Track: IDisposable, iGloballyUniqueID, iNamedObject, iSerializable
    {
        #region Constructors
        /// <summary>
        /// Each new track gets a fresh UID; deserialization then overwrites it with the stored one.
        /// </summary>
        public Track() { generateGUID(); }

        public void init()
        {
            // Rebuilt from scratch so repeated init does not duplicate pages; order follows
            // Sections, then PageRefs.
            pages.Clear();
            for (int i = 0; i < Sections.Count; i++)
            {
                // The module must be set before section init, since page references resolve
                // through it.
                Sections[i].Module = this.Module;
                Sections[i].init();
                pages.AddRange(Sections[i].iPages);
            }
        }

        #endregion Constructors

        /// <summary>
        /// The name of the track
        /// </summary>
        private string name = string.Empty;
        /// <summary>
        /// Accessor for name
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// List of TrackSection.
        /// </summary>
        [XmlArray("Sections"), XmlArrayItem("Section")]
        public List<TrackSection> Sections = new List<TrackSection>();
        /// <summary>
        /// Provides access to the sections as an iSection array.
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.IList<iSection> iSections
        {
            get
            {
                // A copy; adding to the returned list never changes Sections.
                return new System.Collections.Generic.List<iSection>(Sections as System.Collections.Generic.IEnumerable<iSection>).AsReadOnly();
            }
        }
        /// <summary>
        /// Stores the flat list of pages at user start and will be built from the Sections
        /// </summary>
        private List<iPage> pages = new List<iPage>() ;

        /// <summary>
        /// Provides an access to the flat list of all pages
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.IList<iPage> iPages
        {
            get
            {
                // Read-only view of the live list, so it reflects later rebuilds.
                return pages.AsReadOnly();
            }
        }
        /// <summary>
        /// Stores a unique identifier used during serialization.
        /// </summary>
        protected string uid = string.Empty;
        /// <summary>
        /// A unique identifier used during serialization. If you edit this in the inspector,
        /// you will create a copy or clone of the original.
        /// </summary>
        [XmlAttribute]
        public string UID
        {
            get { return uid; }
            set { uid = value; }
        }


        #region IDisposable
        /// <summary>
        /// Generates new GUID for Track, overrides any existing GUIDs.
        /// </summary>
        public void generateGUID()
        {
            UID = System.Guid.NewGuid().ToString();
        }
        public virtual void Dispose()
        {
        }


        #endregion IDisposable

        #region Public Property Accessors
        /// <summary>
        /// The module that the pages assigned to this track are associated with.
        /// </summary>
        private ModuleModel module;
        /// <summary>
        /// Gets/sets the module this track is associated with.
        /// </summary>
        [XmlIgnore]
        public virtual ModuleModel Module
        {
            get { return module; }
            set { module = value; }
        }
        #endregion Public Property Accessors

        /// <summary>
        /// Gets the iSection with the specified UID as an out parameter.
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public bool tryGetSectionByUID(string uid, out iSection section)
        {
            // Re-runs init on every lookup, rebuilding the page list and re-resolving every
            // reference.
            init();
            section = null;
            // Any exception during the scan is swallowed and reported as not found.
            try
            {
                foreach (iSection item in Sections)
                {
                    if (item.UID == uid)
                    {
                        section = item;
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Gets the section containing the specified subsection.
        /// </summary>
        /// <param name="subSection">The subsection</param>
        /// <param name="superSection">The section containing the subsection.</param>
        /// <returns>Whether a containing section was found.</returns>
        public bool tryGetSuperSection(iSection subSection, out iSection superSection)
        {
            superSection = null;
            // Can't be normal since it's not a subsection
            if (!subSection.Subsection)
            {
                return false;
            }
            bool found = false;
            // Walks backwards: the parent is the nearest non-subsection before the given one. For
            // sections [A, a1, a2, B], a2 yields A.
            for (int i = Sections.Count - 1; i >= 0; i--)
            {
                // Sections after the target are skipped until the target itself is reached.
                if (!found && Sections[i].UID == subSection.UID)
                {
                    found = true;
                }
                else if (found && !Sections[i].Subsection)
                {
                    superSection = Sections[i];
                    return true;
                    }
                
            }
            return false;
        }

        /// <summary>
        /// Gets the previous section in the track.
        /// </summary>
        /// <param name="section">The reference current  section.</param>
        /// <param name="prev">The returned section.</param>
        /// <returns></returns>
        public bool tryGetPrevSection(iSection section, out iSection prev)
        {
            prev = null;
            for (int i = 0; i < Sections.Count; i++)
            {
                if (Sections[i].UID == section.UID)
                {
                    // The first section has no previous one.
                    if (i > 0)
                    {
                        prev = Sections[i - 1];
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
        /// Gets the next section in the track.
        /// </summary>
        /// <param name="section">The reference current section.</param>
        /// <param name="next">The returned section.</param>
        /// <returns></returns>
        public bool tryGetNextSection(iSection section, out iSection next)
        {
            next = null;
            for (int i = 0; i < Sections.Count; i++)
            {
                if (Sections[i].UID == section.UID)
                {
                    // The last section has no next one.
                    if (Sections.Count > i + 1)
                    {
                        next = Sections[i + 1];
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
        /// Tries to get the page by referenceID from one of the sections in the track.
        /// </summary>
        /// <param name="referenceID"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public bool tryGetPageByReferenceID(string referenceID, out iPage page)
        {
            // First match in track order; the list is only as current as the last init or
            // RefreshPageList.
            page = pages.Find(p => p.ReferenceID == referenceID);
            return page != null;


        }
        /// <summary>
        /// Tries to get the PageRef based on the pageValue.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="reference"></param>
        /// <returns></returns>
        public bool tryGetPageRefByPageValue(iPage val, out PageRef reference)
        {
            // Matches by underlying page value, so the first reference to that page wins when a
            // page appears twice.
            reference = null;
            TrackSection sec = null;
            for (int i = 0; i < Sections.Count; i++)
            {
                sec = Sections[i];
                for (int j = 0; j < sec.PageRefs.Count; j++)
                {
                    if (sec.PageRefs[j].PageValue == val.PageValue)
                    {
                        reference = sec.PageRefs[j];
                        return true;
                    }
                }
            }
            return reference != null;
        }


        /// <summary>
        /// Tries to get the page by uid from one of the sections in the track.
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public bool tryGetPageByUID(string uid, out iPage page)
        {
            // Matches the reference UID, not the referenced page's UID, since the list holds
            // references.
            page = pages.Find(p => p.UID == uid);
            return page != null;


        }

        /// <summary>
        /// The text key for the current page ID in the track. 
        /// </summary>
        private string _CurrentPageID = string.Empty;
        /// <summary>
        /// Returns the current page.
        /// </summary>
        public string CurrentPageID
        {
            get
            {
                return this._CurrentPageID;
            }
            set
            {
                this._CurrentPageID = value;
            }
        }

        /// <summary>
        /// ID of the last unlocked page.
        /// </summary>
        private string _LastUnlockedPageID = string.Empty;

        /// <summary>
        /// Returns/sets the ID of the last unlocked page.
        /// </summary>
        public string LastUnlockedPageID
        {
            get { return _LastUnlockedPageID; }
            set { _LastUnlockedPageID = value; }
        }

        /// <summary>
        /// Whether or not the track is completed.
        /// </summary>
        private bool _Completed = false; 

        public bool Completed
        {
            get { return _Completed; }
            set { _Completed = value; }
        }
        /// <summary>
        /// Refreshes the pages list
                /// </summary>
        public void RefreshPageList()
        {
            // Like init but skips reference resolution; use after editing section contents when
            // references are already bound.
            pages.Clear();
            for (int i = 0; i < Sections.Count; i++)
            {
                pages.AddRange(Sections[i].iPages);
            }
        }
    }
}
