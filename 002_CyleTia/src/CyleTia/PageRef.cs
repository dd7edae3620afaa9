namespace CyleTia
{
    using Castle;
    using Castle.Serialization;
    using System.Xml.Serialization;
    using CyleTia;
    using Debug = UnityEngine.Debug;
    using Castle.Layouts;
    [XmlTypeAttribute("CyleTia.PageRef")]
    /// <summary>
    /// Defines a page reference.
    /// </summary>
    public class PageRef : iPage ,System.IDisposable, iGloballyUniqueID, iNamedObject, iSerializable, iUnitModel, ILayoutBackgroundColor, PathUtilityFindable, LayoutModelReadonly
    {
        /// <summary>
        /// Private name defined by the developer
        /// </summary>
        private string name = string.Empty;
        /// <summary>
        /// ID of the referenced page.
        /// </summary>
        public string PageRefID = string.Empty;


        #region Constructors
        /// <summary>
        /// Every new reference gets its own UID, distinct from the page it points to, so several
        /// references to one page stay distinguishable.
        /// </summary>
        public PageRef() { generateGUID(); }
        /// <summary>
        /// Copies the page's UID into PageRefID and its name, but does not cache the page itself;
        /// the first read of Page resolves it through the module.
        /// </summary>
        public PageRef(Page p) { generateGUID(); PageRefID = p.UID; Name = p.Name; }

        #endregion Constructors

        #region iInit

        /// <summary>
        /// Inits all fields from Page
        /// </summary>
        public virtual void init()
        {
            // Needs Module set first; with no module the lookup is skipped silently and page stays
            // null.
            findPage();

        }
        #endregion


        #region Public Field accessors
        /// <summary>
        /// Name for the page, can be null, string and saves out with the xml
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Simple alias to the underlying page model pageValue object
        /// </summary>
        [XmlIgnore]
        public Page PageValue
        {
            // Throws if the page cannot be resolved, since Page is dereferenced without a null
            // check.
            get { return this.Page.PageValue; }
        }
        // A true reference to the page model, cannot serialize out, look up based on UID
        protected iPage page;
        /// <summary>
        /// Access to the underlying page model object, used for all interactions with reference
        /// </summary>
        [XmlIgnore]
        public virtual iPage Page
        {
            get
            {
                // Lazy resolution: a failed lookup leaves page null, so every later read retries
                // findPage and may log again.
                if (page == null)
                {
                    findPage();
                }
                return page;
            }
            set
            {
                // Assigning directly bypasses findPage, so no OnRequestSerialize or OnTouched
                // forwarding is hooked to this page.
                page = value;
                if (page != null)
                {
                    // Keeps PageRefID in step so the reference serializes to the assigned page;
                    // null clears it to empty.
                    PageRefID = page.UID;
                }
                else
                {
                    PageRefID = string.Empty;
                }
            }
        }
        /// <summary>
        /// Module this pageref is associated with.
        /// </summary>
        private ModuleModel module;
        protected string uid = string.Empty;
        /// <summary>
        /// Unique identifier of the page reference
        /// </summary>
        [XmlAttribute]
        public string UID
        {
            get { return uid; }
            set { uid = value; }
        }


        /// <summary>
        /// Generates new GUID for Page, overrides any existing GUIDs
        /// </summary>
        public void generateGUID()
        {
            // Overwrites any UID loaded from XML; calling this on a deserialized reference breaks
            // lookups by its old UID.
            UID = System.Guid.NewGuid().ToString();
        }


        #endregion Public Field accessors
        #region IDisposable

        public virtual void Dispose()
        {
        }


        #endregion IDisposable

        #region Public Property Accessors

        /// <summary>
        /// Gets/sets the module this section is associated with.
        /// </summary>
        [XmlIgnore]
        public virtual ModuleModel Module
        {
            get { return module; }
            set { module = value; }
        }
        /// <summary>
        /// The track section this page reference belongs to.
        /// </summary>
        private iSection trackSection;
        /// <summary>
        /// Gets/sets the track section this page reference belongs to.
        /// </summary>
        [XmlIgnore]
        public iSection Section
        {
            get { return trackSection; }
            set { trackSection = value; }
        }
        #endregion Public Property Accessors


        #region Protected Methods

        /// <summary>
        /// Finds the reference page based on PageRefID
        /// </summary>
        protected virtual void findPage()
        {
            // Try to get the page if the text key is populated.
            if (PageRefID != string.Empty)
            {
                // Without a module nothing is resolved and nothing is logged, unlike the empty-ID
                // case.
                if (this.Module != null)
                {
                    iUnitModel tempModel=null;
                    if(this.Module.tryGetUnit(PageRefID, out tempModel))
                    {
                        // A unit that exists under this ID but is not an iPage is logged as an
                        // error and leaves page null.
                        page = tempModel as iPage;
                        if(page==null)
                        {
                          Debug.LogError("findPage type: "+tempModel.GetType().ToString());
                        }
                        else
                        {
                            // Each successful resolution adds handlers again; init calls findPage
                            // unconditionally, so repeated init on a resolved reference stacks
                            // duplicate subscriptions and fires the forwarded events more than
                            // once.
                            page.OnRequestSerialize += this.Page_OnRequestSerialize;
                            page.OnTouched += this.Page_OnTouched;
                        }
                    }
                    else
                    {
                        Debug.LogWarning("PageName:"+this.Name+" PageRef: " + this.UID+ " cannot find page: " + PageRefID);
                    }
                }                               
            }
            else
            {
                Debug.LogError("PageRef: " + this.UID + " does not have a PageRefID");
            }
        }

        /// <summary>
        /// Re-raises the page's serialize request as this reference's own event, so listeners on
        /// the reference hear page changes.
        /// </summary>
        void Page_OnRequestSerialize()
        {
            if(OnRequestSerialize!=null)
            OnRequestSerialize();
        }

        void Page_OnTouched()
        {
            if (OnTouched != null)
                OnTouched();
        }

        #endregion Protected Methods

        #region ILayout Interface

        /// <summary>
        /// Layout destroy preference of the page
        /// </summary>
        [XmlIgnore]
        public Page.PageLayoutDestroy DestroyPreference { get { return this.Page != null ? this.Page.DestroyPreference : CyleTia.Page.PageLayoutDestroy.Controller_Default; } set { if (this.Page != null) { this.Page.DestroyPreference = value; } } }
        [XmlIgnore]
        public string LayoutPath
        {
            // Null-safe, returning null when the page is unresolved; TopWindow, the text managers,
            // IsLoaded and the load/unload calls below are not and throw instead.
            get { return this.Page != null ? this.Page.LayoutPath : null;  }
        }
        /// <summary>
        /// Path of the main text
        /// </summary>
        [XmlIgnore]
        public string MainTextPath
        {
            // Null when the page is unresolved.
            get { return this.Page != null ? this.Page.MainTextPath : null; }
        }
        [XmlIgnore]
        public string EtcTextPath
        {
            get { return this.Page != null ? this.Page.EtcTextPath : null; }
        }
        [XmlIgnore]
        public cuiWindow TopWindow { get { return this.Page.TopWindow; } }

        // return the main text
        [XmlIgnore]
        public dtSourceManager MainTextManager { get { return this.Page.MainTextManager; } }
        // return the etc text
        [XmlIgnore]
        public dtSourceManager EtcTextManager { get { return this.Page.EtcTextManager; } }
        [XmlIgnore]
        public bool IsLoaded { get { return this.Page.IsLoaded; } }
        /// <summary>
        /// These forward straight to the page and throw when it cannot be resolved.
        /// </summary>
        public void loadTextSource() { this.Page.loadTextSource(); }
        public void unloadTextSource() { this.Page.unloadTextSource(); }
        public void destroyTopWindow() { this.Page.destroyTopWindow(); }

        #endregion

        #region Events

        public event DtSerialize OnRequestSerialize;
        public event DtSerialize OnTouched;
        #endregion



        #region Equality Overrides

        public bool isSamePage(iPage p)
        {
            // Uses the Equals override, so a Page, this reference, or another reference to the
            // same page all count as the same page.
            return this.Equals(p);
        }
        public override bool Equals(object obj)
        {
            // Comparing with Page may trigger a lookup; a Page and its references therefore
            // compare equal.
            if (obj == this.Page || obj == this)
            {
                return true;
            }

            if (obj is Page)
            {
                // Matches by UID as well as identity.
                if (this.Page != null && ((Page)obj).UID == this.Page.UID)
                {
                    return true;
                }
            }

            if (obj is PageRef )
            {
                if (obj != null)
                {
                    PageRef refObj = (PageRef)obj;
                    // Compares the referenced page IDs, so resolution state does not matter.
                    return refObj.PageRefID == this.PageRefID;
                }

            }

            return false;
        }
        #endregion


        #region iPage

        /// <summary>
        /// The default layout prefab guid
        /// </summary>
        [XmlIgnore]
        public string DefaultLayout { get { return this.Page.DefaultLayout; } }
        [XmlIgnore]
        public string DefaultMainText { get { return this.Page.DefaultMainText; } }
        [XmlIgnore]
        public string DefaultEtcText { get { return this.Page.DefaultEtcText; } }
        /// <summary>
        /// Starts the page.
        /// </summary>
        public virtual void start(cuiWindow parent) { this.Page.start(parent); }

        /// <summary>
        /// Ends the page.
        /// </summary>
        public virtual void end() { if (page != null) { page.end(); } }

        [XmlIgnore]
        public virtual bool ShowInProgressBar { get { return Page.ShowInProgressBar; } set { Page.ShowInProgressBar = value; } }
        [XmlIgnore]
        public virtual bool subWindow { get { return Page.subWindow; } set { Page.subWindow = value; } }
        /// <summary>
        /// Sets whether the background is shown.
        /// </summary>
        [XmlIgnore]
        public virtual bool showBackground { get { return Page.showBackground; } set { Page.showBackground = value; } }
               
        /// <summary>
        /// Returns whether or not this page has been successfully "completed". 
        /// </summary>
        [XmlIgnore]
        public virtual bool isCompleted
        {
            get
            {
                // Unresolved references read as not completed and ignore writes.
                if (this.Page != null)
                {
                    return this.Page.isCompleted;
                }
                return false;

            }
            set
            {
                if (this.Page != null)
                {
                    this.Page.isCompleted = value; 
                }
            }
        }

        /// <summary>
        /// Returns whether or not this page is locked. 
        /// </summary>
        [XmlIgnore]
        public virtual bool locked
        {
            get
            {
                // Unresolved references read as unlocked and ignore writes.
                if (this.Page != null)
                {
                    return this.Page.locked;
                }
                return false;
            }
            set
            {
                if (this.Page != null)
                {
                    this.Page.locked = value;
                }
            }
        }
    
        /// <summary>
        /// The reference ID of the page.
        /// </summary>
        [XmlIgnore]
        public string ReferenceID { get { if (this.Page != null) { return this.Page.ReferenceID; } return string.Empty; } set { if (this.Page != null) { this.Page.ReferenceID = value; } } }
        /// <summary>
        /// The container of the page.
        /// </summary>
        [XmlIgnore]
        public iContainer Container { get { if (this.Page != null) { return this.Page.Container; } return null; } set { if (this.Page != null) { this.Page.Container = value; } } }

        /// <summary>
        /// The block conditions of the page.
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.List<BlockCondition> Block { get { if (this.Page != null) { return this.Page.Block; } return null; } }
        /// <summary>
        /// Event for showing the next button.
        /// </summary>
        [XmlIgnore]
        public virtual Castle.Generics.ObservableEvent<BlockCondition, BlockConditionMessage> BlockCondition_ShowNext
        {
            get
            {
                if (this.Page != null)
                {
                    return this.Page.BlockCondition_ShowNext;
                }
                return null;
            }
            set { if (this.Page != null) { this.Page.BlockCondition_ShowNext = value; } }
        }

        [XmlIgnore]
        public virtual Castle.Generics.ObservableEvent<iPage,bool> OnShowInProgressBarChange
        {
            get
            {
                if (this.Page != null)
                {
                    return this.Page.OnShowInProgressBarChange;
                }
                return null;
            }
            set { if (this.Page != null) { this.Page.OnShowInProgressBarChange = value; } }
        }

        /// <summary>
        /// Widgets in this page. 
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.List<Widget> Widgets { get { if (this.Page != null) { return this.Page.Widgets; } return null; } }

        /// <summary>
        /// Retrieves a widget by UID. 
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public Widget getWidgetByUID(string uid)
        {
            if (this.Page != null)
            {
                return this.Page.getWidgetByUID(uid);
            }
            return null;
        }

        /// <summary>
        /// Gets a block condition by name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public BlockCondition getBlock(string name)
        {
            if (this.Page != null)
            {
                return this.Page.getBlock(name);
            }
            return null;
        }

        public BlockCondition getBlockByUID(string name)
        {
            if (this.Page != null)
            {
                return this.Page.getBlockByUID(name);
            }
            return null;
        }

        /// <summary>
        /// Gets/sets the background color of the page. 
        /// </summary>
        [XmlIgnore]
        public string BackgroundColor { get { return Page.BackgroundColor; } set { Page.BackgroundColor = value; } }

        #endregion


    }
}
