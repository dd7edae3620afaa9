/*
 * Shows one page of a book inside a layout loaded from resources, with next and previous buttons
 * that carry arrow hints. Button clicks and left or right key presses do not change the page
 * themselves; they raise onNextPageTurn or onPreviousPageTurn, and a listener is expected to set
 * CurrentPage. Setting CurrentPage swaps the page's window into the content pane and applies its
 * colors and number. Hovering either button slides both arrow icons in and holds them there, then
 * sends them back off once the next arrow's animation ends.
 */
using System;
using Castle;
using CyleTia.Book;
using static Castle.Defines;
using Castle.Units;
using UnityEngine;

namespace CyleTia.Book {
    public class SimpleBookView :BookView,IDisposable{
        //controls
        private cuiWindow topWindow;
        private cuiWindow contentPane;
        private cuiColorWindow pageBackground;
        private cuiColorWindow pageNumberBackground;
        private cuiLabel pageNumber;

        //animation - Arrows on screen
        private cuiStylerAnimation arrowAnimation_Next = new cuiStylerAnimation();
        private cuiStylerAnimation arrowAnimation_Prev = new cuiStylerAnimation();
        /// <summary>
        /// Layout positions of the arrow icons, which jumpArrowsOntoScreen animates back to.
        /// </summary>
        private Vector2f initPosition_Next;
        private Vector2f initPosition_Prev;


        //non-control members
        private bool transparentPageNumberBackground = true;
        Page currentPage = null;

        /// <summary>
        /// The layout must provide NextButton and PrevButton, each with an ArrowIcon child, plus
        /// ContentPane, PageBackgroundWindow, PageNumberBackground and PageNumber by these names.
        /// </summary>
        public SimpleBookView() {
            cuiLayoutReader_XML layoutReader = new cuiLayoutReader_XML();
            layoutReader.loadFromResource("Layouts/SimpleBookView");
            topWindow = layoutReader.getTopWindow();
            (topWindow.getWindowByName("NextButton") as cuiButton).onClickDelegate += this.gotoNextPage;
            (topWindow.getWindowByName("PrevButton") as cuiButton).onClickDelegate += this.gotoPrevPage;
            // Key strokes come from the window manager, which sees them all; the handler checks
            // that the view is shown.
            cuiWindowManager_Unity.get().OnKeyEvent += HandleOnKeyEvent;
            contentPane = topWindow.getWindowByName("ContentPane");
            pageBackground = topWindow.getWindowByName("PageBackgroundWindow")as cuiColorWindow;
            pageNumberBackground = topWindow.getWindowByName("PageNumberBackground") as cuiColorWindow;
            pageNumber = topWindow.getWindowByName("PageNumber") as cuiLabel;

            // button hover animations
            cuiButton nextButton = topWindow.getWindowByName("NextButton") as cuiButton;
            cuiButton prevButton = topWindow.getWindowByName("PrevButton") as cuiButton;
            nextButton.onHoverDelegate += showHint;
            prevButton.onHoverDelegate += showHint;
            arrowAnimation_Next.Target = nextButton.getWindowByName ("ArrowIcon");
            arrowAnimation_Prev.Target = prevButton.getWindowByName("ArrowIcon");


            // These must be read before hideHint below moves the icons off screen; read
            // afterwards, they would hold the hidden positions and the hint could never come back
            // into view.
            initPosition_Next = arrowAnimation_Next.Target.RelativePos;
            initPosition_Prev = arrowAnimation_Prev.Target.RelativePos;

            hideHint();


        }

        public virtual void Dispose() {
            // The check covers a window manager that no longer exists.
            if (cuiWindowManager_Unity.get() != null) cuiWindowManager_Unity.get().OnKeyEvent -= HandleOnKeyEvent;
            TopWindow.destroy();
        }

        /// <summary>
        /// Acts only on an event no earlier handler has used, and only while this view is shown.
        /// Using the event keeps later handlers from turning a page too.
        /// </summary>
        private void HandleOnKeyEvent(cuiKeyEvent ev) {
            if (!ev.Used && topWindow.Show) {
                if (ev.key(Keycode.RIGHT) == cuiKeyEvent.KeyState.PRESS) {
                    gotoNextPage(null);
                    ev.use();
                } else if (ev.key(Keycode.LEFT) == cuiKeyEvent.KeyState.PRESS) {
                    gotoPrevPage(null);
                    ev.use();
                }
            }
        }

        /// <summary>
        /// Both are raised with this view as sender; without listeners, the buttons and keys have
        /// no effect.
        /// </summary>
        public event BookViewEvent onPreviousPageTurn;
        public event BookViewEvent onNextPageTurn;

        //IBookView
        //==========================
        public cuiWindow TopWindow {
            get {return topWindow;}
        }

        public Page CurrentPage {
            get { return currentPage; }
            // The old page's window is detached before the new one is inserted at index 0, so this
            // setter leaves at most one page window in the content pane. Setting null only
            // detaches the old window; the colors and page number keep their last values.
            set {
                if(currentPage != null) {
                    currentPage.TopWindow.Parent = null;
                }
                currentPage = value;
                updatePageFeatures();
                if(currentPage != null){
                    contentPane.insertSubWindowAt(currentPage.TopWindow, 0);
                }
            }
        }

        public bool TransparentPageNumberBackground {
            get { return transparentPageNumberBackground; }
            // The field starts true, but the number background keeps its layout value until this
            // setter runs. Setting false copies the current page color onto it.
            set { 
                transparentPageNumberBackground = value;
                if (!transparentPageNumberBackground) {
                    pageNumberBackground.ResourcePath = this.pageBackground.ResourcePath;
                } else {
                    pageNumberBackground.ResourcePath = string.Empty;
                }
            }
        }
        public string PageColor {
            get { return pageBackground.ResourcePath; }
            set {
                pageBackground.ResourcePath = value;
                if (!TransparentPageNumberBackground) {
                    pageNumberBackground.ResourcePath = value;
                }
            }
        }
        public string PageNumberColor {
            get { return pageNumber.Font.FontColor; }
            set { pageNumber.Font.FontColor = value; }
        }
        //==========================




        private void updatePageFeatures() {
            // A page's own colors win, an empty color falls back to the book's default, and with
            // no book the previous color stays. PageNumber is zero-based: page 0 shows as "1".
            if (this.currentPage != null) {
                if (currentPage.PageColor != string.Empty) {
                    PageColor = currentPage.PageColor;
                } else if(currentPage.Book != null) {
                    PageColor = currentPage.Book.DefaultPageColor;
                }
                if (currentPage.PageNumberColor != string.Empty) {
                    PageNumberColor = currentPage.PageNumberColor;
                } else if (currentPage.Book != null) {
                    PageNumberColor = currentPage.Book.DefaultPageNumberColor;
                }
                pageNumber.Value = (currentPage.PageNumber + 1).ToString();
            }
        }

        private void gotoNextPage(cuiButton sender) {
            if (onNextPageTurn != null) {
                onNextPageTurn(this);
            }
        }

        private void gotoPrevPage(cuiButton sender) { 
            if (onPreviousPageTurn != null) {
                onPreviousPageTurn(this);
            }
        }
        /// <summary>
        /// Both icons move from where they are now to outside their buttons, keeping y and size.
        /// The next arrow goes to x = 1.2 × its width and the previous arrow to x = −1.2 × its
        /// width; for a 40-wide icon that is 48 and −48.
        /// </summary>
        private void jumpArrowsOffOfScreen() {
            arrowAnimation_Next.clearAllKeys();
            arrowAnimation_Prev.clearAllKeys();
            // set up the animation
            arrowAnimation_Next.addRelativeKey(0, true, arrowAnimation_Next.Target.RelativePos, arrowAnimation_Next.Target.RelativeSize);
            arrowAnimation_Next.addKey(1, true, new Vector2i(1.2f * arrowAnimation_Next.Target.Size.x, arrowAnimation_Next.Target.Pos.y),
                                                arrowAnimation_Next.Target.Size);
            arrowAnimation_Next.Speed = 1; // go instantly into position

            arrowAnimation_Prev.addRelativeKey(0, true, arrowAnimation_Prev.Target.RelativePos,arrowAnimation_Prev.Target.RelativeSize);
            arrowAnimation_Prev.addKey(2, true, new Vector2i(-1.2f * arrowAnimation_Prev.Target.Size.x, arrowAnimation_Prev.Target.Pos.y),
                                                arrowAnimation_Prev.Target.Size);
            arrowAnimation_Prev.Speed = 1; // go instantly into position

            // start the animation
            arrowAnimation_Next.apply();
            arrowAnimation_Prev.apply();
        }

        /// <summary>
        /// Both icons return to their stored positions by key time 0.75. The next arrow gets one
        /// more key at 1.5 in the same place, so it stays visible until its animation ends and
        /// hideHint, subscribed below, sends both arrows off again.
        /// </summary>
        private void jumpArrowsOntoScreen() {
            arrowAnimation_Next.clearAllKeys();
            arrowAnimation_Prev.clearAllKeys();
            arrowAnimation_Next.addRelativeKey(0, true, arrowAnimation_Next.Target.RelativePos, arrowAnimation_Next.Target.RelativeSize);
            arrowAnimation_Next.addRelativeKey(.75f, true, initPosition_Next, arrowAnimation_Next.Target.RelativeSize);
            arrowAnimation_Next.addRelativeKey(1.5f, true, initPosition_Next, arrowAnimation_Next.Target.RelativeSize);
            arrowAnimation_Next.Speed = 1; // go instantly into position

            arrowAnimation_Prev.addRelativeKey(0, true, arrowAnimation_Prev.Target.RelativePos, arrowAnimation_Prev.Target.RelativeSize);
            arrowAnimation_Prev.addRelativeKey(.75f, true, initPosition_Prev,arrowAnimation_Prev.Target.RelativeSize);
            arrowAnimation_Prev.Speed = 1; // go instantly into position

            arrowAnimation_Next.apply();
            arrowAnimation_Prev.apply();
            arrowAnimation_Next.OnAnimationEnd += hideHint;
        }

        /// <summary>
        /// The parameter lets this method serve as an OnAnimationEnd handler. It removes its own
        /// subscription, so each subscription hides the arrows once.
        /// </summary>
        private void hideHint(cuiWindow sender = null) {
            arrowAnimation_Next.OnAnimationEnd -= hideHint;
            jumpArrowsOffOfScreen();
        }

        /// <summary>
        /// Both buttons' hover delegates call this, so hovering either button shows both arrows.
        /// </summary>
        private void showHint(cuiButton sender = null) {
            jumpArrowsOntoScreen();
        }
    }
}
