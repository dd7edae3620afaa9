namespace CyleTia
{
    using Castle;
    using System.Collections.Generic;

    using System.Xml.Serialization;

    [XmlTypeAttribute("CyleTia.TrackSection")]
    /// <summary>
    /// Defines a section of Pages. 
    /// </summary>
    public class TrackSection : iSection
    {
        /// <summary>
        /// A array of PageReferences containing all of the pages in this section.
        /// </summary>
        [XmlArray("PageRefs"), XmlArrayItem("PageRef")]
        public List<PageRef> PageRefs = new List<PageRef>();

        /// <summary>
        /// Each section gets a fresh UID, replaced by the stored one on deserialization.
        /// </summary>
        public TrackSection() { generateGUID(); }

        private AccessLevelRight _AccessLevel;

        public AccessLevelRight AccessLevel { get { return _AccessLevel; } set { _AccessLevel = value; } }

        public void init()
        {
            for (int i = 0; i < PageRefs.Count; i++)
            {
                // Module and section must be set before init so each reference can resolve its
                // page.
                PageRefs[i].Module = this.Module;
                PageRefs[i].Section = this; 
                PageRefs[i].init();
            }
        }
        /// <summary>
        /// The name of the section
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
        /// Read-only alias of Name.
        /// </summary>
        public string Title
        {
            get { return name; }
            
        }

        private string _TOC_Color = string.Empty;
        /// <summary>
        /// Gets/sets the TOC color.
        /// </summary>
        [XmlAttribute]
        public string TOC_Color { get { return this._TOC_Color; } set { this._TOC_Color = value; } }

        private string _Entry_Color = string.Empty;
        /// <summary>
        /// Gets/sets the Entry color.
        /// </summary>
        [XmlAttribute]
        public string Entry_Color { get { return this._Entry_Color; } set { this._Entry_Color = value; } }

        /// <summary>
        /// Provides access to the page references as iPages.
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.IList<iPage> iPages
        {
            get
            {
                // A copy; adding to the result does not change PageRefs.
                return new System.Collections.Generic.List<iPage>(PageRefs as System.Collections.Generic.IEnumerable<iPage>).AsReadOnly();
            }
        }

        /// <summary>
        /// Whether or not the section is a subsection.
        /// </summary>
        private bool _Subsection = false;
        /// <summary>
        /// Whether or not the section is a subsection.
        /// </summary>
        public bool Subsection { get { return _Subsection; } set { _Subsection = value; } }

        /// <summary>
        /// Field that stores whether or not this unit is locked.
        /// </summary>
        private bool _locked = true;
        /// <summary>
        /// Whether or not this unit is locked.
        /// </summary>
        public bool locked { get { return _locked; } set { _locked = value; } }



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



        #region iGlobalUniqueID
        /// <summary>
        /// Generates new GUID for the section, overrides any existing GUIDs
        /// </summary>
        public void generateGUID()
        {
            // Overwrites any loaded UID, which breaks lookups made by the old one.
            UID = System.Guid.NewGuid().ToString();
        }
        #endregion IGlobalUniqueID

        #region IDisposable
        public virtual void Dispose()
        {
        }
        #endregion IDisposable

        #region Public Property Accessors
        private ModuleModel module;
        /// <summary>
        /// Gets/sets the module this section is associated with.
        /// </summary>
        [XmlIgnore]
        public virtual ModuleModel Module
        {
            get { return module; }
            set { module = value; }
        }
        #endregion Public Property Accessors
    }
}
