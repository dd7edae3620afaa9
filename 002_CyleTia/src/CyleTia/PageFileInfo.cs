/*
 * A PageRef that stands for a Page kept in its own XML file and loaded on demand. init(),
 * findPage() and a Page read with nothing loaded all run deserializePage(). That method reads the
 * file, retries elsewhere on failure, wires the page's events, copies its Name and UID, gives it
 * Module and Container, initializes it, adds it to Container.Pages and relays its block
 * conditions. Page changes and start() set Touched_Unsaved; serializePage() writes the page back,
 * records timings and clears the flag.
 */
using System;

using System.Xml;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;

using CyleTia;
using Castle.Utilities;
using UnityEngine;

namespace CyleTia
{
    [XmlType("CyleTia.PageFileInfo")]
    public class PageFileInfo : PageRef
    {
        /// <summary>
        /// XmlIgnore'd, so it is not kept with the reference; play-mode loads and saves join it
        /// with FilePath.
        /// </summary>
        [XmlIgnore]
        public string DirectoryPath = ".";

        public string ResourceFilePath = string.Empty;
        public string FilePath = string.Empty;

        public string serializeTime;
        public string writeTime;

        private bool _Touched_Unsaved;

        /// <summary>
        /// True when the page may hold unsaved changes; the setter is protected, so outside code
        /// only reads it.
        /// </summary>
        [XmlIgnore]
        public bool Touched_Unsaved {
            get {
                return _Touched_Unsaved;
            }
            protected set {
                _Touched_Unsaved = value;
            }
        }

        [Castle.Serialization.Attribute("EditorHide")]
        public Castle.Utilities.cauSerializer.DeserializeMode DeserializeMode {
            get {
                return _DeserializeMode;
            }
            set {
                _DeserializeMode = value;
            }
        }

        private cauSerializer.DeserializeMode _DeserializeMode = cauSerializer.DeserializeMode.FromResources;

        private PageContainer container;



        public PageFileInfo()
        {
            Touched_Unsaved = false;
        }

        /// <summary>
        /// A reference built from a live page starts unsaved when that page reports IsLoaded, and
        /// takes its UID.
        /// </summary>
        public PageFileInfo(Page p) : base (p) {
            Touched_Unsaved = p.IsLoaded;
            UID = p.UID;
        }

        [XmlIgnore]
        public override iPage Page
        {
            get
            {
                // If a load fails, page stays null, so every later read tries the load again.
                if(page == null)
                findPage();
                return page;
            }
        }

        [XmlIgnore]
        public override ModuleModel Module
        {
            get
            {
                return base.Module;
            }
            set
            {
                base.Module = value;
            }
        }

        [XmlIgnore]
        public PageContainer Container
        {
            get
            {
                return container;
            }
            set
            {
                container = value;
            }
        }

        public override void start(cuiWindow parent)
        {
            base.start(parent);

            Touched_Unsaved = true;
        }

        public override void end()
        {
            base.end();
        }

        public override void init()
        {
            deserializePage();
        }

        protected override void findPage()
        {
            deserializePage();
        }


        [XmlIgnore]
        public override ObservableEvent<BlockCondition, BlockConditionMessage> BlockCondition_ShowNext {
            get {
                return blockCondition_showNext;
            }
            set {
                blockCondition_showNext = value;
            }
        }

        protected ObservableEvent<BlockCondition, BlockConditionMessage> blockCondition_showNext = new ObservableEvent<BlockCondition, BlockConditionMessage>();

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

        protected void deserializePage() {
            
            // In play mode the path is DirectoryPath joined with FilePath and the mode comes from
            // DeserializeMode; in the editor the file is read from "Assets/" + FilePath regardless
            // of both.
            if(UnityEngine.Application.isPlaying) {
                Debug.Log("<color=blue>deserializePage() " + Name + " " + UnityPaths.Join(this.DirectoryPath, FilePath) + "</color>");
                page = cauSerializer.deserialize<Page>(DeserializeMode, UnityPaths.Join (this.DirectoryPath, FilePath), null);
                // Fallback order: a File-mode failure retries from Resources; a Resources-mode
                // failure retries under "Assets/Project". If the retry fails too, page is null and
                // the load is reported and abandoned.
                if(page == null)
                {
                    if (DeserializeMode == cauSerializer.DeserializeMode.FromFile)
                    {
                        Debug.LogError("<color=blue>deserializePage() " + Name + " FAILED FROM FILE !! REVERTING TO RESOURCES </color>");
                        page = cauSerializer.deserialize<Page>(cauSerializer.DeserializeMode.FromResources, UnityPaths.Join(this.DirectoryPath, FilePath), null);
                    }
                    else if (DeserializeMode == cauSerializer.DeserializeMode.FromResources)
                    {
                        Debug.LogWarning("<color=blue>deserializePage() " + Name + " FAILED FROM RESOURCES !! REVERTING TO ASSETS/ PATH </color>");
                        page = cauSerializer.deserialize<Page>(cauSerializer.DeserializeMode.FromFile, UnityPaths.Join("Assets/Project", FilePath), null);
                    }
                }
                // Returning here skips all wiring below, so a failed load leaves no subscriptions
                // and adds nothing to the container.
                if(page == null) {
                    Debug.LogError("<color=blue>deserializePage() " + Name + " FAILED TO LOAD PAGE </color>");
                    return;
                }
                if(page.UID == "4d116d0b") {
                    Debug.LogError("<color=blue>deserializePage() " + page.UID + "</color>");
                }
            } else {
                page = cauSerializer.deserializeFromFile<Page>("Assets/" + FilePath, null);
            }
            // Request-serialize and touched events set Touched_Unsaved; progress-bar changes are
            // re-fired on this reference's own OnShowInProgressBarChange.
            page.OnRequestSerialize += handle_Page_OnRequestSerialize;
            page.OnTouched += handle_Page_OnTouched;
            page.OnShowInProgressBarChange += page_OnShowInProgressBarChange;

            // The loaded file wins: the reference's Name and UID are overwritten with the page's.
            Name = page.Name;
            UID = page.UID;

            // Module and Container must already be set here; the page is initialized only after
            // receiving them, and a null Container makes the Pages.Add below throw
            // NullReferenceException.
            page.Module = this.Module;
            page.Container = this.Container;
            (page as Page).init();

            // Each load appends a new Page object, so loading again adds another entry to
            // Container.Pages.
            this.Container.Pages.Add(page as Page);

            if (page.Module is DistributedTrackedModuleModel) {
                (page.Module as DistributedTrackedModuleModel).RegisterPage.fire(page);
            }

            for(int i = 0; i < Block.Count; i++)
            {
                Block[i].ShowNext += page_blockCondition;
            }
        }

        private void handle_Page_OnRequestSerialize() {
            Touched_Unsaved = true;
        }

        private void handle_Page_OnTouched() {
            Touched_Unsaved = true;
        }

        private void page_blockCondition(BlockCondition b, BlockConditionMessage m) {
            BlockCondition_ShowNext.fire(b, m);
        }

        private void page_OnShowInProgressBarChange(iPage p, bool show) {
            OnShowInProgressBarChange.fire(p, show);
        }

        /// <summary>
        /// Switches to file mode under the given directory before saving, so later play-mode loads
        /// read from that same directory.
        /// </summary>
        public void serializePageToDirectory(string directoryPath)
        {
            this.DeserializeMode = cauSerializer.DeserializeMode.FromFile;
            this.DirectoryPath = directoryPath;
            serializePage();
        }

        public void serializePage()
        {
            // In play mode the two phases are timed separately, serializing to an XmlNode and then
            // writing it, with a reset between them so writeTime excludes serializeTime. In the
            // editor the page goes straight to "Assets/" + FilePath untimed.
            if (UnityEngine.Application.isPlaying)
            {
                System.Diagnostics.Stopwatch time = System.Diagnostics.Stopwatch.StartNew();
                time.Start();
                // Reading Page loads the page first if none is loaded yet.
                System.Xml.XmlNode pageXmlNode = cauSerializer.serialize(Page as Page, typeof(Page), null);
                time.Stop();
                serializeTime = time.ElapsedMilliseconds.ToString();
                time.Reset();
                time.Start();
                cauSerializer.writeToFile(pageXmlNode, UnityPaths.Join(DirectoryPath, FilePath), true, false);
                time.Stop();
                writeTime = time.ElapsedMilliseconds.ToString();
                time.Reset();
                Debug.Log(string.Format("<color=blue>Page {0} SerializeTime {1}ms  WriteTime {2}ms</color>", Name, serializeTime, writeTime));
            }
            else
            {
				cauSerializer.serializeToFile(Page as Page, "Assets/" + FilePath, null, true, true);
            }
            // After writing, Name, UID and the page's Module are brought back in line before the
            // unsaved flag is cleared.
            Name = this.Page.Name;
            UID = this.Page.UID;
            this.Page.Module = this.Module;

            Touched_Unsaved = false;
        }
    }
}
