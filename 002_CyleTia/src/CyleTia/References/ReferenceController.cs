/*
 * Abstract base for reference windows keyed by a link prefix. The constructor subscribes to the
 * static link and button events. A click whose text contains the prefix is stripped to an ID and
 * passed straight to requestOpen. A subclass must set referenceView before calling base.load,
 * which inserts the view, loads its entry buttons and closes it so it starts hidden. Unlike the
 * glossary controller, open and close send no notifications.
 */
using System;
using CyleTia;
using Castle;

namespace CyleTia.References
{
    public abstract class ReferenceController : ModuleController
    {
        public readonly iReference reference;
        /// <summary>
        /// Set by the subclass's load before base.load runs; every member below reads it.
        /// </summary>
        protected IReferenceView referenceView;
        protected string anchorTagPrefix;

        public delegate void ReferenceControllerEntryEvent(string entry);
        public delegate void ReferenceControllerEvent();

        public ReferenceControllerEntryEvent requestOpen;
        public ReferenceControllerEvent requestClose;

        bool _isOpen;

        public ReferenceController(iReference reference, cuiWindowManagerMulti_Unity3DOrtho mgr, string anchorTagPrefix)
            : base(mgr)
        {
            this.reference = reference;
            this.anchorTagPrefix = anchorTagPrefix;

            // Subscribed at construction, so links are handled even before load runs.
            cuiTextControl.onAllAnchorPick += listenForAnchor_TextControl;
            cuiButton.onButtonAction += listenForAnchor_Button;
        }

        public override void load()
        {
            referenceView.requestClose += RequestClose;

            ((cuiWindowManager_Unity)this.mgr).getTopWindow().insertSubWindowAt(referenceView.TopWindow, 0);
            referenceView.LoadEntryButtons(this.reference);
            // Closing straight after loading leaves the window hidden with no page.
            this.close();
        }

        void listenForAnchor_TextControl(cuiTextControl sender, int index, string phrase)
        {

            try
            {
                if (string.IsNullOrEmpty(phrase))
                {
                    return;
                }

                if (phrase.Contains(anchorTagPrefix))
                {
                    string id = phrase.Replace(anchorTagPrefix, string.Empty);
                    // Unlike GlossaryController, the request is made immediately rather than on
                    // the next frame.
                    RequestEntry(id);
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
                UnityEngine.Debug.Log("link clicked with message: " + phrase);

                if (phrase.Contains(anchorTagPrefix))
                {
                    string id = phrase.Replace(anchorTagPrefix, string.Empty);
                    RequestEntry(id);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Except when openning glossary: " + e.Message + "\n" + e.StackTrace);
            }

        }

        private void RequestClose(IReferenceView view)
        {
            if (this.requestClose != null)
                this.requestClose();
        }

        /// <summary>
        /// requestOpen is called with no null check, so the owner must assign it before links are
        /// clicked.
        /// </summary>
        public void RequestEntry(string referenceID)
        {
            this.requestOpen(referenceID);
        }

        public string CurrentEntryReferenceID
        {
            get { return referenceView.CurrentEntryReferenceID; }
        }

        /// <summary>
        /// The page change is reported only if displaying the entry left the view with a page.
        /// </summary>
        public void GoToEntry(string referenceID)
        {
            UnityEngine.Debug.Log("go to entry: " + referenceID);
            UnityEngine.Debug.Log(this.referenceView);
            referenceView.DisplayEntry(referenceID);
            if (referenceView.CurrentPage != null)
            {
                send_OnPageChange(referenceView.CurrentPage);
            }
        }

        public override void Dispose ()
        {
            //no functionality at this time
        }

        /// <summary>
        /// Only shows the view; the entry shown is whatever GoToEntry last displayed.
        /// </summary>
        public override void open()
        {
            _isOpen = true;
            
            referenceView.TopWindow.Show = true;
        }

        public override void close()
        {
            UnityEngine.Debug.LogWarning("ReferenceController.close " + referenceView.LastEntryReferenceID);
            _isOpen = false;
            // Clearing the page and hiding the view go together, so a later GoToEntry shows the
            // entry again.
            referenceView.CurrentPage = null;
            referenceView.TopWindow.Show = false;
        }

        public bool isOpen()
        {
            return _isOpen;
        }

        public string LastEntryReferenceID
        {
            get
            {
                return referenceView.LastEntryReferenceID;
            }
        }
    }
}
