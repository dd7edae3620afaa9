/*
 * Builds a desktop menu bar from an XML layout and turns clicks on its buttons into RequestQuit,
 * RequestTOC or RequestBack events, chosen by each button's label text. The ContextButton property
 * shows at most one of the Back and TOC buttons. One cuiStylerAnimation, aimed at the bar's first
 * subwindow, slides the bar onto the screen and, while AutoHide is on, slides it off again when
 * that animation ends. Once the bar is off-screen, hovering an invisible full-size hint button
 * slides it back. jumpOntoScreen and hideHint pass control to each other through OnAnimationEnd,
 * and hideHint unsubscribes itself so each slide-off runs only once.
 */
using System;
using UnityEngine;
using Castle;
using Castle.Units;
using CyleTia.View.MenuBar;


namespace CyleTia.Book {
	public class SimpleMenuBarView_Desktop : MenuBarView, IDisposable {
		private MenuBarView_ContextButton contextButton;
		protected cuiWindow menuBar;
		protected cuiButton back;
		protected cuiButton toc;
		private cuiButton hint;

		private bool autoHide;

		/// <summary>
		/// Position the slide-in animation returns the bar to. Nothing in this class changes it, so
		/// the bar always comes back to (0,0).
		/// </summary>
		private Vector2i initPosition = new Vector2i(0, 0);
		private cuiStylerAnimation animation = new cuiStylerAnimation();

		public event MenuBarViewEvent RequestBack;
		public event MenuBarViewEvent RequestTOC;
		public event MenuBarViewEvent RequestQuit;

		public SimpleMenuBarView_Desktop() {
			dtManager.loadSourceFromResource("Libraries/MenuBar/Resources/Layouts/PrefabPaths.xml");

			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromResource("Libraries/MenuBar/Resources/Layouts/TopBar.xml");

			this.menuBar = reader.getTopWindow();
			// The animation moves the layout's first child window, not the top window itself.
			this.animation.Target = this.menuBar.SubWindows[0];

			// Every button in the layout routes to onButton, which dispatches on its label text,
			// so a new layout button needs a matching label to do anything.
			foreach (cuiButton button in this.menuBar.getAllSubWindowsByType<cuiButton>()) {
				button.onClickDelegate += this.onButton;
			}

			this.back = this.menuBar.getWindowByName("Back") as cuiButton;
			this.toc = this.menuBar.getWindowByName("TOC") as cuiButton;

			// Covers the whole bar area (relative size 1,1) and is shown only while the bar is
			// off-screen, so hovering where the bar was brings it back.
			this.hint = cuiButton.makeButton(this.menuBar, string.Empty, "HintDetect");
			this.hint.RelativeSize = new Vector2f(1, 1);
			this.hint.onHoverDelegate += this.showHint;

			// Going through the property hides both Back and TOC at start.
			this.ContextButton = MenuBarView_ContextButton.NONE;
		}

		public virtual void Dispose() {
			this.TopWindow.destroy();
		}

		public MenuBarView_ContextButton ContextButton {
			get { return this.contextButton; }
			set {
				this.contextButton = value;

				// Both buttons are hidden first so that switching context never leaves the
				// previous button visible. NONE, or any other value, keeps both hidden.
				this.back.Show = false;
				this.toc.Show = false;

				if (this.contextButton == MenuBarView_ContextButton.BACK) {
					this.back.Show = true;
				}

				if (this.contextButton == MenuBarView_ContextButton.TOC) {
					this.toc.Show = true;
				}
			}
		}

		public cuiWindow TopWindow { get { return this.menuBar; } }

		public bool AutoHide {
			get { return this.autoHide; }
			set { 
				this.autoHide = value;

                // Turning AutoHide off drops a pending hide, so the bar stays where it is. Turning
                // it on replays the slide-in, which subscribes hideHint again.
                if (!this.autoHide) {
                	this.animation.OnAnimationEnd -= this.hideHint;
                } else {
                	this.jumpOntoScreen();
                }
			}
		}

		public void show() { this.jumpOntoScreen(); }

		protected void onButton(cuiButton sender) {
			Debug.Log("button: " + sender.MessageText.Value);
			// Labels are lower-cased before matching, so "Quit" and "QUIT" both raise RequestQuit.
			// Any other label only gets logged.
			switch (sender.MessageText.Value.ToLower()) {
			case "quit": if (this.RequestQuit != null) this.RequestQuit(this); break;

			case "toc": if (this.RequestTOC != null) this.RequestTOC(this); break;

			case "back": if (this.RequestBack != null) this.RequestBack(this); break;
			}
		}

		private void jumpOffOfScreen() {
			this.hint.Show = true;

			this.animation.clearAllKeys();

			this.animation.addRelativeKey(0.0f, true, this.animation.Target.RelativePos, this.animation.Target.RelativeSize);
			// At time 1 the bar sits 1.1 times its own height above the top. For example, a 40 px
			// bar ends at y = -44, fully hidden with a small margin.
			this.animation.addKey(1.0f, true, new Vector2i(0.0f, -1.1f * this.animation.Target.Size.y), this.animation.Target.Size);

			this.animation.Speed = 1.0f;
			this.animation.apply();
		}

		private void jumpOntoScreen() {
			this.hint.Show = false;

			this.animation.clearAllKeys();

			// Starting from the current position lets a slide that is already half done continue
			// smoothly. The keys at 1 and 3 both hold initPosition, so the bar stays put for two
			// time units before the animation ends and an auto-hide can begin.
			this.animation.addKey(0.0f, true, this.animation.Target.Pos, this.animation.Target.Size);
			this.animation.addKey(1.0f, true, this.initPosition, this.animation.Target.Size);
			this.animation.addKey(3.0f, true, this.initPosition, this.animation.Target.Size);

			this.animation.Speed = 1.0f;
			this.animation.apply();

			if (this.AutoHide) {
				this.animation.OnAnimationEnd += this.hideHint;
			}
		}

		private void hideHint(cuiWindow sender = null) {
			// Unsubscribing first keeps the end of the slide-off animation from starting yet
			// another hide.
			this.animation.OnAnimationEnd -= this.hideHint;

			this.jumpOffOfScreen();
		}

		private void showHint(cuiButton sender = null) {
			this.jumpOntoScreen();
		}
	}
}
