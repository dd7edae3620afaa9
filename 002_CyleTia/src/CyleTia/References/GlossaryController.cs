using System;
using CyleTia;
using Castle;

namespace CyleTia.References
{
    public class GlossaryController : ModuleController
    {
        public readonly Glossary glossary;
        /// <summary>
        /// Static and shared by every instance: load replaces it and Dispose sets it back to null.
        /// </summary>
        public static SimpleGlossaryView glossaryView;

        public delegate void GlossaryControllerEntryEvent(string entry);
        public delegate void GlossaryControllerEvent();

        /// <summary>
        /// RequestEntry calls this with no null check, so it must be assigned before any glossary
        /// link fires.
        /// </summary>
        public GlossaryControllerEntryEvent requestOpen;
        public GlossaryControllerEvent requestClose;

        bool _isOpen;

        public GlossaryController(Glossary glossary, cuiWindowManagerMulti_Unity3DOrtho mgr)
            : base(mgr)
        {
		    this.glossary = glossary;
            // The font source is loaded when the controller is built, before load creates the
            // view.
            dtManager.loadSourceFromResource("Fonts/SharedAssets_Fonts.xml");
        }

        public override void load()
        {
            // These are static events; Dispose unsubscribes the handlers.
            cuiTextControl.onAllAnchorPick += listenForAnchor_TextControl;
            cuiButton.onButtonAction += listenForAnchor_Button;

            glossaryView = new SimpleGlossaryView();
            glossaryView.requestClose += RequestClose;

            ((cuiWindowManager_Unity)this.mgr).getTopWindow().insertSubWindowAt(glossaryView.TopWindow, 0);
            glossaryView.LoadEntryButtons(this.glossary);

            SimClickable.OnSimActionEvent += listenForSimClickable;

            send_OnLoad();
        }

        /// <summary>
        /// Sim clicks reuse the text-control handler, with a null sender and index -1.
        /// </summary>
        void listenForSimClickable(string phrase)
        {
            listenForAnchor_TextControl(null, -1, phrase);
        }

        void listenForAnchor_TextControl(cuiTextControl sender, int index, string phrase)
        {

            try
            {
                if (string.IsNullOrEmpty(phrase))
                {
                    return;
                }

                if (phrase.Contains("glossary://"))
                {
                    string referenceID = phrase.Replace("glossary://", string.Empty);
                        ((cuiWindowManager_Unity)this.mgr).OnNextFrameUpdate += () => { RequestEntry(referenceID); glossaryView.ClearSearch(); };
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Except when openning glossary: " + e.Message + "\n" + e.StackTrace);
            }
        }

        void listenForAnchor_Button(cuiButton sender, string phrase)
        {
            try
            {
                if (string.IsNullOrEmpty(phrase))
                {
                    return;
                }

                if (phrase.Contains("glossary://"))
                {
                    string referenceID = phrase.Replace("glossary://", string.Empty);
                    ((cuiWindowManager_Unity)this.mgr).OnNextFrameUpdate += () => { RequestEntry(referenceID); glossaryView.ClearSearch(); };
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Except when openning glossary: " + e.Message + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// The view's close request is forwarded to requestClose only if a handler is set.
        /// </summary>
        private void RequestClose(IReferenceView view)
        {
            if (this.requestClose != null)
                this.requestClose();
        }

        public void RequestEntry(string referenceID)
        {
            this.requestOpen(referenceID);
        }

        public string CurrentEntryReferenceID
        {
            get { return glossaryView.CurrentEntryReferenceID; }
        }

        /// <summary>
        /// The page change is reported only if displaying the entry left the view with a page.
        /// </summary>
        public void GoToEntry(string referenceID)
        {
            glossaryView.DisplayEntry(referenceID);
            if (glossaryView.CurrentPage != null)
            {
                send_OnPageChange(glossaryView.CurrentPage);
            }
        }

        /// <summary>
        /// The dispose notification is sent before the static handlers are removed and the view is
        /// detached and disposed.
        /// </summary>
        public override void Dispose()
        {
            send_OnDispose();
            cuiTextControl.onAllAnchorPick -= listenForAnchor_TextControl;
            cuiButton.onButtonAction -= listenForAnchor_Button;
            SimClickable.OnSimActionEvent -= listenForSimClickable;
            if (glossaryView != null)
            {
                if (glossaryView.TopWindow != null)
                    glossaryView.TopWindow.Parent = null;

                glossaryView.Dispose();
                glossaryView = null;
            }
        }

        /// <summary>
        /// Shows the last entry viewed, or else the glossary's first entry when it has any. The
        /// search is cleared and the view shown, then OnOpen is sent, followed by a page change if
        /// a page is displayed.
        /// </summary>
        public override void open()
        {
            _isOpen = true;
            if (glossaryView.LastEntryReferenceID != string.Empty)
            {
		        glossaryView.DisplayEntry(glossaryView.LastEntryReferenceID);
            }
            else if (this.glossary != null && this.glossary.iEntries.Count > 0)
            {
                glossaryView.DisplayEntry(glossary.iEntries[0].ReferenceID);
            }

            glossaryView.ClearSearch();
            glossaryView.TopWindow.Show = true;

            send_OnOpen();

            if (glossaryView.CurrentPage != null)
            {
                send_OnPageChange(glossaryView.CurrentPage);
            }
        }

        public override void close()
        {
            UnityEngine.Debug.LogWarning("GlossaryController.close " + glossaryView.LastEntryReferenceID);
            _isOpen = false;
            // Clearing the page means the next open displays an entry again, starting from
            // LastEntryReferenceID.
            glossaryView.CurrentPage = null;
            glossaryView.TopWindow.Show = false;

            send_OnClose();
        }

        /// <summary>
        /// Tracks calls to open and close, not whether the view is actually visible.
        /// </summary>
        public bool isOpen()
        {
            return _isOpen;
        }

        public string LastEntryReferenceID
        {
            get
            {
                return glossaryView.LastEntryReferenceID;
            }
        }
    }
}
