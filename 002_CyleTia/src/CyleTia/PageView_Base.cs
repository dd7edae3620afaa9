/*
 * Hosts one current page in a subclass-provided ContentArea and switches pages in one of two
 * orders. LoadNextThenRemove starts the new page before ending the old one. RemovePrevThenLoad
 * ends the old one first. Each page's window is kept in a cache so that a page whose window is not
 * destroyed can be shown again. Ending a page pushes it onto a stack, and endPreviousPage drains
 * that stack, ends each page and decides whether its window is destroyed. Subclasses supply the
 * windows and the background, and get handlePageChange after each switch. Listeners get
 * OnPageChange.
 */
using System;
using Castle;
using Castle.Units;
using System.Collections.Generic;
using UnityEngine;
using CyleTia.Sim;

namespace CyleTia
{
    public abstract class PageView_Base
    {
        public enum SwapModeType
        {
            LoadNextThenRemove,
            RemovePrevThenLoad
        }

        public class PageViewEventArgs : System.EventArgs
        {
            public readonly iPage CurrentPage;

            public PageViewEventArgs(iPage currentPage)
            {
                this.CurrentPage = currentPage;
            }
        }

        private iPage currentPage = null;

        public SwapModeType SwapMode = SwapModeType.LoadNextThenRemove;

        private bool destroyPageWindowOnEnd = true;

        private Stack<iPage> previousPages = new Stack<iPage>();
        private Dictionary<iPage, cuiWindow> pageWindowCache = new Dictionary<iPage, cuiWindow>();

        public delegate void PageView_BaseDelegate(PageView_Base sender, PageViewEventArgs args);

        public event PageView_BaseDelegate OnPageChange;

        protected PageView_Base()
        {
        }

        public bool DestroyPageWindowOnEnd
        {
            get { return destroyPageWindowOnEnd; }
            set { destroyPageWindowOnEnd = value; }
        }


        public iPage CurrentPage
        {
            get { return currentPage; }
            // Assigning the page that is already current does nothing. Exceptions from either swap
            // path are logged and not rethrown, so a failed swap leaves the view as far as it got.
            set
            {
                try
                {
                    if (value != currentPage)
                    {
                        if (this.SwapMode == SwapModeType.LoadNextThenRemove)
                        {
                            loadNextThenRemovePrev(value);
                        }
                        else
                        {
                            removePrevThenLoadNext(value);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    UnityEngine.Debug.LogError("<color=red>PageView_Base.CurrentPage: " + ex.Message + "</color> \n" + ex.StackTrace.ToString());

                }
            }
        }

        private void loadNextThenRemovePrev(iPage nextPage)
        {

            // The background is set here only for the first page. Later switches update it in
            // endPreviousPage, after the old page has ended.
            if (currentPage == null)
            {
                updateBackground(nextPage);
            }
            cuiWindow pageWindow = null; ;

            try
            {
                if (nextPage != null)
                {
                    // A fresh window is made every time on this path, replacing any cached window
                    // for the page.
                    pageWindow = cuiWindow.makeWindow(ContentArea, "PageGroup." + nextPage.Name);
                    ContentArea.insertSubWindowAt(pageWindow, 0);  //Bless cuiImage's stupid render order. It should not render over uiTexts
                    pageWindow.RelativeSize = new Vector2f(1, 1);
                    pageWindowCache[nextPage] = pageWindow;
                    nextPage.start(pageWindow);
                }
            }
            catch (Exception ex)
            {
                // If start fails, the new window is detached and currentPage is left unchanged, so
                // the old page stays on screen.
                if (pageWindow != null)
                {
                    pageWindow.Parent = null;
                }
                UnityEngine.Debug.LogError("<color=red>PageView_Base.loadNextThenRemovePrev: " + ex.Message + "</color> \n" + ex.StackTrace.ToString());
                return;

            }

            // The old page is ended only after the new page has started, so both are present for a
            // moment.
            if (currentPage != null)
            {
                previousPages.Push(currentPage);
            }

            currentPage = nextPage;
            if (previousPages.Count > 0)
            {
                endPreviousPage();

            }
            this.handlePageChange(currentPage);

        }

        private void removePrevThenLoadNext(iPage value)
        {
            // endPreviousPage runs here while currentPage still holds the old page. Its background
            // update and OnPageChange therefore report the old page, and the lines below repeat
            // both for the new page.
            if (currentPage != null && currentPage != value)
            {
                previousPages.Push(currentPage);
                endPreviousPage();

            }


            currentPage = value;




            updateBackground(currentPage);
            if (currentPage != null)
            {
                cuiWindow pageWindow = null;
                // A cached window left over from a page that was not destroyed is reattached
                // instead of being rebuilt.
                if (!pageWindowCache.TryGetValue(currentPage, out pageWindow))
                {
                    pageWindow = cuiWindow.makeWindow(ContentArea, "PageGroup." + currentPage.Name);
                    pageWindow.RelativeSize = new Vector2f(1, 1);
                    pageWindowCache[currentPage] = pageWindow;
                }
                pageWindow.Parent = ContentArea;
                currentPage.start(pageWindow);

                this.handlePageChange(currentPage);
            }

            if (this.OnPageChange != null)
            {
                OnPageChange.Invoke(this, new PageViewEventArgs(currentPage));
            }

            SimManager.hideUnneededSim();
        }
        protected abstract void handlePageChange(iPage currentPage);

        /// <summary>
        /// Defers endPreviousPage to the window manager's next frame update.
        /// </summary>
        private void endPreviousPage_TwoCount()
        {
            TopWindow.WindowManager.OnNextFrameUpdate += endPreviousPage;
        }


        /// <summary>
        /// Ends every stacked page, most recent first, and detaches its window. A window is
        /// destroyed and removed from the cache if the page's preference is Always_Destroy. It is
        /// also destroyed if DestroyPageWindowOnEnd is true and the preference is not
        /// Never_Destroy. So Controller_Default follows the flag, and kept windows stay cached,
        /// detached, for reuse.
        /// </summary>
        private void endPreviousPage()
        {
            while (previousPages.Count > 0)
            {
                var page = previousPages.Pop();

                page.end();
                pageWindowCache[page].Parent = null;


                bool destroyed = false;
                if ((this.DestroyPageWindowOnEnd && page.DestroyPreference != Page.PageLayoutDestroy.Never_Destroy)
                    || page.DestroyPreference == Page.PageLayoutDestroy.Always_Destroy)
                {
                    destroyed = true;
                    page.destroyTopWindow();
                    pageWindowCache[page].destroy();
                    pageWindowCache.Remove(page);
                }

                // Any preference other than Controller_Default is logged, along with whether the
                // window was destroyed.
                if (page.DestroyPreference != Page.PageLayoutDestroy.Controller_Default)
                {
                    UnityEngine.Debug.LogWarning("PageBase_View.endPreviousPage this page was flagged as : " + page.DestroyPreference + " it was destroyed:" + destroyed);

                }
                page = null;



            }




            updateBackground(currentPage);

            if (this.OnPageChange != null)
            {
                OnPageChange.Invoke(this, new PageViewEventArgs(currentPage));
            }
            SimManager.hideUnneededSim();
        }

        public abstract cuiWindow TopWindow { get; }
        public abstract cuiWindow ContentArea { get; }

        protected abstract cuiColorWindow BackgroundColor { get; }

        /// <summary>
        /// The background is shown whenever it exists. A null page or a page without showBackground
        /// gets "black"; otherwise the page's own colour resource is used.
        /// </summary>
        private void updateBackground(iPage nextPage)
        {
            if (BackgroundColor != null)
            {
                BackgroundColor.Show = true;
                if (nextPage != null && nextPage.showBackground)
                {
                    BackgroundColor.ColorResource = nextPage.BackgroundColor;
                }
                else
                {
                    BackgroundColor.ColorResource = "black";
                }
            }
        }
    }
}
