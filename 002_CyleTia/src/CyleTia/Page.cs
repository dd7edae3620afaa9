/*
 * A Page is a serializable unit that owns widgets, blocks and effects, tracks completion, lock and
 * progress-bar state, and tells listeners when that state changes. The sealed start(cuiWindow)
 * runs startup in a fixed order. It parents windows, resolves paths, and starts widgets, blocks
 * and effects. It then sends a one-time done-loading signal and calls the virtual start(), which
 * loads the layout and reports the return state, before firing onPostStart. end() destroys the
 * layout and fires onEnd before the base teardown. The flag setters raise OnTouched so an owner
 * can mark the page unsaved, and after init() each block's ShowNext messages are re-fired through
 * BlockCondition_ShowNext.
 */
using System;
using UnityEngine;

using Castle;
using Castle.Generics;

using System.Xml;
using System.Xml.Serialization;

using Castle.Serialization;


using CyleTia.Guide;
using CyleTia.Widgets;


namespace CyleTia {
    /// <summary>
    /// Serialized under the XML type name "CyleTia.Page"; renaming the class is safe, changing
    /// this string breaks reading existing page files.
    /// </summary>
    [XmlType("CyleTia.Page")]
    public class Page : UnitModel, iPage {
        public enum PageLayoutDestroy {
            Controller_Default,
            Never_Destroy,
            Always_Destroy
        };
        private Page.PageLayoutDestroy destroyPreference = Page.PageLayoutDestroy.Controller_Default;
        private bool _isCompleted;
        /// <summary>
        /// The four page events are XmlIgnore'd, so subscribers are neither written to nor read
        /// from page files; each starts as an empty ObservableEvent.
        /// </summary>
        private ObservableEvent<Page> _onPostStart = new ObservableEvent<Page> (); 
        private ObservableEvent<Page> _onEnd = new ObservableEvent<Page> ();
        private ObservableEvent<Page> _onReturn = new ObservableEvent<Page> ();
        private ObservableEvent<Page> _onReturnIncomplete = new ObservableEvent<Page> ();
        private bool _subWindow = true;
        private bool _showBackground = true;
        private bool _locked = true;
        private bool _ShowInProgressBar = true;
        private string referenceID = string.Empty;

        [XmlIgnore]
        public ObservableEvent<Page> onPostStart {
            get {
                return _onPostStart;
            }
            set {
                _onPostStart = value;
            }
        }

        [XmlIgnore]
        public ObservableEvent<Page> onEnd {
            get {
                return _onEnd;
            }
            set {
                _onEnd = value;
            }
        }

        [XmlIgnore]
        public ObservableEvent<Page> onReturn {
            get {
                return _onReturn;
            }
            set {
                _onReturn = value;
            }
        }

        [XmlIgnore]
        public ObservableEvent<Page> onReturnIncomplete {
            get {
                return _onReturnIncomplete;
            }
            set {
                _onReturnIncomplete = value;
            }
        }

        public Page.PageLayoutDestroy DestroyPreference {
            get {
                return destroyPreference;
            }
            set {
                destroyPreference = value;
            }
        }

        /// <summary>
        /// Only a real change notifies: assigning the current value does nothing, while a change
        /// fires OnShowInProgressBarChange with the page and new value, then OnTouched.
        /// </summary>
        public bool ShowInProgressBar {
            get {
                return _ShowInProgressBar;
            }
            set {
                if (_ShowInProgressBar != value) {
                    _ShowInProgressBar = value;
                    _OnShowInProgressBarChange.fire(this, value);
                    send_OnTouched();
                }
            }
        }
        
        /// <summary>
        /// Unlike locked and ShowInProgressBar, subWindow and showBackground change without raising
        /// OnTouched.
        /// </summary>
        public bool subWindow {  
            get {
                return _subWindow;
            }    
            set {
                _subWindow = value;
            }
        }
        
        public bool showBackground { 
            get {
                return _showBackground;
            }
            set {
                _showBackground = value;
            }
        }
        
        [Castle.Serialization.Attribute("EditorHide")]
        public bool isCompleted {
            get
            {
                return _isCompleted;
            }
            set
            {
                // done() and OnTouched run only on a false-to-true change while isInitialized is
                // true. Example: with isInitialized false, setting true just stores the flag; once
                // initialized, setting true calls done() once, assigning true again does nothing,
                // and setting false never notifies.
                var isCompletedChanged = !_isCompleted && isInitialized && value;
                _isCompleted = value;
                if(isCompletedChanged) {
                    done();
                    send_OnTouched();
                }
            }
        }
        
        [Castle.Serialization.Attribute("EditorHide")]
        public bool locked { 
            get {
                return _locked;
            } 
            set {
                if (_locked != value) {
                    _locked = value;
                    send_OnTouched();
                }
            }
        }
        
        [XmlAttribute]
        public string ReferenceID {
            get {
                return referenceID;
            }
            set {
                referenceID = value;
            }
        }

        /// <summary>
        /// Called when the page is done editing
        /// </summary>
        public event DtSerialize OnRequestSerialize;
        /// <summary>
        /// Raised by send_OnTouched whenever a tracked flag changes; PageFileInfo subscribes to it
        /// to set its unsaved flag.
        /// </summary>
        public event DtSerialize OnTouched;

        /// <summary>
        /// The three defaults are XmlIgnore'd, so an XmlSerializer neither writes nor reads them;
        /// only the four-argument constructor or these setters replace the field initializers.
        /// </summary>
        [XmlIgnore]
        public string DefaultLayout {
            get {
                return defaultLayout;
            }
            set {
                this.defaultLayout = value;
            }
        }

        [XmlIgnore]
        public string DefaultMainText {
            get {
                return defaultMainText;
            }
            set {
                this.defaultMainText = value;
            }
        }

        [XmlIgnore]
        public string DefaultEtcText {
            get {
                return defaultEtcText;
            }
            set {
                this.defaultEtcText = value;
            }
        }

        public string BackgroundColor {
            get {
                return _backgroundColor;
            }
            set {
                _backgroundColor = value;
            }
        }

        public Page()
        {
        }

        /// <summary>
        /// A default is replaced only when its argument differs from string.Empty; passing "" keeps
        /// the initializer, while null passes the check and stores null.
        /// </summary>
        public Page(string name, string defaultLayout, string defaultMainText, string defaultEtcText) : base(name) {
            if (defaultLayout != string.Empty) {
                this.DefaultLayout = defaultLayout;
            }
            if (defaultMainText != string.Empty) {
                this.DefaultMainText = defaultMainText;
            }
            if (defaultEtcText != string.Empty) {
                this.DefaultEtcText = defaultEtcText;
            }
        }

        public override void init()
        {
            base.init();
            // Each block present at this point has its ShowNext re-fired on
            // BlockCondition_ShowNext; blocks added after init are not subscribed.
            for(int i = 0; i < Block.Count; i++)
            {
                Block[i].ShowNext += page_blockCondition;
            }
        }

        [XmlIgnore]
        public Page PageValue
        {
            get
            {
                return this;
            }
        }

        [XmlIgnore]
        public iSection Section
        {
            get
            {
                // Explicit cast: a Container that is not an iSection throws InvalidCastException,
                // and a null Container yields null.
                return (iSection)Container;
            }
        }

        /// <summary>
        /// Called near the end of start(cuiWindow), after widgets, blocks and effects have started.
        /// The load-layout signal goes first, then exactly one of onReturn or onReturnIncomplete
        /// fires, chosen by isCompleted at that moment.
        /// </summary>
        public virtual void start () {
            Castle.Layouts.LayoutModelManager.Send_OnLoadLayout(this , new Castle.Layouts.LayoutModelEventArgs());
            if(isCompleted) {
                onReturn.fire(this);
            } else {
                onReturnIncomplete.fire(this);
            }
        }
        
        /// <summary>
        /// The destroy-layout signal and onEnd both happen before base.end() runs.
        /// </summary>
        public override void end () {
            Castle.Layouts.LayoutModelManager.Send_OnDestroyLayout(this, new Castle.Layouts.LayoutModelEventArgs());
            onEnd.fire(this);
            base.end ();
        }
        
        /// <summary>
        /// Called the first time a page is completed
        /// </summary>
        protected virtual void done ()
        {

        }

        /// <summary>
        /// Sealed so subclasses cannot reorder startup; they extend start(), which runs after every
        /// widget, block and effect has started and before onPostStart.
        /// </summary>
        public sealed override void start (cuiWindow parent) {
            TopWindow.Parent = parent;

            // Windows of every WidgetWithViews are reparented before any widget starts; a null
            // window is logged with the widget's UID and the loop goes on.
            for (int i = 0; i < Widgets.Count; i++) {
                if (widgets [i] is WidgetWithViews) {
                    for (int j = 0; j < ((WidgetWithViews)widgets[i]).TopWindows.Count; j++) {
                        if (((WidgetWithViews)widgets[i]).TopWindows [j] != null) {
                            ((WidgetWithViews)widgets [i]).TopWindows [j].Parent = parent;
                        } else {
                            Debug.LogError("ERROR CREATING WIDGET! : " + widgets[i].UID);
                        }
                    }
                }
            }

            // UtilityWidget paths are resolved before the widget start loop, so they are in place
            // when any widget's start() runs.
            for (int i = 0; i < Widgets.Count; i++) {
                if (typeof(CyleTia.Widgets.UtilityWidget).IsAssignableFrom(Widgets[i].GetType())) {
                    this.resolvePaths((UtilityWidget)Widgets[i]);
                }
            }

            for (int i = 0; i < Widgets.Count; i++) {
                widgets [i].start ();
            }
            for (int i = 0; i < Block.Count; i++) {
                Block [i].start (this);
            }

            for(int e = 0; e < Effects.Count; e++) {  
                Effects[e].start(ObservableEventPathResolverDel, ObjectPathResolverDel);
            }

            resolvePaths(this);
            
            
            // The flag is cleared before notifying, so widgets and then the page get doneLoading
            // only on a start where sendDoneLoading is set; later starts skip it.
            if (sendDoneLoading) {
                sendDoneLoading = false;
                for (int w= 0; w < Widgets.Count; w++) {
                    widgets[w].doneLoading();
                }
                doneLoading();
            }
            
            start();

            // Fires last, after start() has already fired onReturn or onReturnIncomplete.
            onPostStart.fire(this);
        }      

        private string defaultLayout = "$Project_DefaultPageLayout";
        private string defaultMainText = "$Project_DefaultPageMainText";
        private string defaultEtcText =         "$Project_DefaultPageEtcText";

        private string _backgroundColor = "#FFF9EB";
                
        protected ObservableEvent<BlockCondition, BlockConditionMessage> blockCondition_showNext = new ObservableEvent<BlockCondition, BlockConditionMessage>();

        [XmlIgnore]
        public virtual ObservableEvent<BlockCondition, BlockConditionMessage> BlockCondition_ShowNext {
            get {
                return blockCondition_showNext;
            }
            set {
                blockCondition_showNext = value;
            }
        }

        protected ObservableEvent<iPage, bool> _OnShowInProgressBarChange = new ObservableEvent<iPage, bool>();

        [XmlIgnore]
        public virtual ObservableEvent<iPage, bool> OnShowInProgressBarChange {
            get {
                return _OnShowInProgressBarChange;
            }
            set {
                _OnShowInProgressBarChange = value;
            }
        }

        private void page_blockCondition(BlockCondition b, BlockConditionMessage m) {
            BlockCondition_ShowNext.fire(b, m);
        }

        /// <summary>
        /// Logs the page name, then raises OnRequestSerialize only if something subscribed.
        /// </summary>
        protected void RequestSerialize() {
            Debug.Log("RequestSerialize " + Name);
            if (OnRequestSerialize != null) OnRequestSerialize();
        }

        protected void send_OnTouched() {
            if (OnTouched != null) OnTouched();
        }

        public bool isSamePage(iPage p) 
        {
            return this.Equals(p);
        }

        [XmlIgnore]
        public override Type ContainerType
        {
            get
            {
                return typeof(CyleTia.Guide.Section);
            }
        }

        [XmlIgnore]
        public override int ContainerXMLParent
        {
            get
            {
                return 2;// Section
            }
        }

        /// <summary>
        /// Equality is reference identity, except that a PageRef is asked to compare itself with
        /// this page; any other object, including a different Page instance, is unequal.
        /// </summary>
        public override bool Equals(object obj) {
            if(obj == this) {
                return true;
            } else {                
                if(obj is PageRef && obj != null) {
                    return ((PageRef)obj).Equals(this);
                }
                return false;
            }
        }
    }
}
