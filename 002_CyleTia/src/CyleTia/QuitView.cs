/*
 * A quit dialog loaded from a fixed layout. It registers its top window with the window manager,
 * hidden, and finds by name a message label, Retry and Close buttons and a progress spinner.
 * gotoInProgressMessage shows the spinner with no buttons and the saving text.
 * gotoFailedSaveMessage shows the buttons without the spinner and the failure text. The class
 * attaches no handlers to the buttons and exposes them through properties instead.
 */
using UnityEngine;
using Castle;

namespace CyleTia {
	public class QuitView {
		public const string SavingMessage = "Sending save data to\nBrightleaf Learning\n\nDo not turn off device.";
		public const string FailedMessage = "Cloud Save Failed.\n\nYour data has been saved locally.";

		private cuiWindowManagerMulti_Unity3DOrtho mgr;

		public string layoutPath { get { return "BookEditor_SharedAssets/Resources/StandardLayouts/QuitView.xml"; } }

		private ExpandWindowAnimator showAnim = new ExpandCenter_OutWindowAnimator();

		private bool show = false;
		/// <summary>
		/// Setting true also removes the window from the manager and adds it again, so that it is
		/// registered last.
		/// </summary>
		public bool Show { 
			get { return this.show; }
			set {
				this.topWindow.Show = value;
				this.show = value;
				
				if (this.topWindow.Show) {
					this.mgr.removeTopWindow(this.topWindow);
					this.mgr.addTopWindow(this.topWindow);
				}
			}
		}

		private cuiButton retryButton;
		private cuiButton closeButton;
		private cuiWindow progressSpinner;
		private cuiLabel messageLabel;
		private cuiWindow topWindow;

		public QuitView(cuiWindowManagerMulti_Unity3DOrtho mgr) {
			this.mgr = mgr;

			cuiLayoutReader_XML layoutReader = new cuiLayoutReader_XML();
			layoutReader.loadFromResource(this.layoutPath);

			this.topWindow = layoutReader.getTopWindow();
			// Starts hidden because the show field starts false.
			this.topWindow.Show = this.show;

			this.messageLabel = this.topWindow.getWindowByName("StatusMessage") as cuiLabel;

			this.retryButton = this.topWindow.getWindowByName("RetryButton") as cuiButton;
			this.closeButton = this.topWindow.getWindowByName("CloseButton") as cuiButton;

			this.progressSpinner = this.topWindow.getWindowByName("ProgressSpinner");

			this.showAnim.Target = this.topWindow;

			this.mgr.addTopWindow(this.topWindow);
		}

		/// <summary>
		/// Sets the window's Show flag directly rather than the Show property, so the show field
		/// and the manager registration are left unchanged.
		/// </summary>
		public void gotoInProgressMessage() {
			this.topWindow.Show = true;
			this.RetryButton.Show = false;
			this.CloseButton.Show = false;
			this.ProgressSpinner.Show = true;
			this.Message = QuitView.SavingMessage;
		}

		/// <summary>
		/// Like gotoInProgressMessage, this bypasses the Show property.
		/// </summary>
		public void gotoFailedSaveMessage() {
			this.topWindow.Show = true;
			this.RetryButton.Show = true;
			this.CloseButton.Show = true;
			this.ProgressSpinner.Show = false;
			this.Message = QuitView.FailedMessage;
		}

		public string Message {
			get {
				return this.messageLabel.Value;
			}

			set {
				this.messageLabel.Value = value;
			}
		}

		public cuiWindow TopWindow { get { return this.topWindow; } }

		public cuiButton RetryButton { get { return this.retryButton; } }

		public cuiButton CloseButton { get { return this.closeButton; } }

		public cuiWindow ProgressSpinner { get { return this.progressSpinner; } }
	}
}
