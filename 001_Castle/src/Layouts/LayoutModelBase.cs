/*
 * Lazily builds a UI layout and its two text sources from resource paths, and tears them down on
 * Dispose. Reading TopWindow calls loadTopWindow, which loads the text managers, reads the layout
 * XML at LayoutPath and builds the top window. It then runs the loadUI hook, raises OnLoadUI and
 * notifies LayoutModelManager. destroy works in reverse: the manager is told before the window is
 * destroyed, and then both text managers are destroyed. Setting a different LayoutPath drops the
 * built window, so the next TopWindow read rebuilds it.
 */
using System;

using System.Xml.Serialization;
using Castle;

namespace Castle.Layouts {
	public class LayoutModelEventArgs : EventArgs {
		public LayoutModelEventArgs() 
			: base() {}
	}

	/// <summary>
	/// Generic un-typed class for layout Models. You can override this 
	/// to make a logic-free layout data model.
	/// </summary>
	public class LayoutModelBase : LayoutModel, LayoutModelReadonly, IDisposable, iGloballyUniqueID {
		public delegate void LayoutModelBaseDel (LayoutModel sender);

		protected string uid = string.Empty;
		public LayoutModelBase() {}

		/// <summary>
		/// The finalizer does not run destroy(), because tearing down the UI and text sources
		/// must not happen on the garbage collector's thread. Call Dispose() instead.
		/// </summary>
		~LayoutModelBase() { }

		#region IDisposable Members
		public virtual void Dispose() { 
			this.destroy();
		}

		#endregion

		public void destroy() {
			destroyTopWindow ();
			unloadTextSource ();
		}

		/// <summary>
		/// Reflects only the top window, so text managers can still be loaded while this is false,
		/// for example after LayoutPath changes.
		/// </summary>
		public bool IsLoaded {
			get {
				return topWindow != null;
			}
		}

		[XmlIgnore]
		public cuiWindow TopWindow
		{
			get {
				if (topWindow == null) {
					loadTopWindow();
				}
				// Can still be null when loading threw before the window was assigned, because
				// loadTopWindow logs the exception and does not rethrow it.
				return topWindow;
			}
		}

		public void loadTopWindow ()
		{
			if (topWindow == null) {
				try {
					// Text sources are loaded before the layout is read and before loadUI runs, so
					// derived loadUI code can use MainTextManager and EtcTextManager.
					loadTextSource ();
					cuiLayoutReader_XML layoutReader = new cuiLayoutReader_XML ();
					layoutReader.loadFromResource (LayoutPath);
					topWindow = layoutReader.getTopWindow ();
					loadUI ();
					if (OnLoadUI != null) {
						OnLoadUI (this);
					}
					LayoutModelManager.Send_OnLoadLayout (this, new LayoutModelEventArgs ());
				} catch (System.Exception e) {
					UnityEngine.Debug.LogError ("SampleProject.Page Exception: " + e.Message + " \n" + e.StackTrace);
				}
			}
		}

		[XmlAttribute()]
		public string UID {
			get {
				return uid;
			} set {
				uid = value;
			}
		}

		public void generateGUID ()
		{
			UID = Guid.NewGuid ().ToString ();
		}

		#region OnLoadUI
		public event LayoutModelBaseDel OnLoadUI;
		#endregion

		#region UI and loading
		/// <summary>
		/// This get called after the page loads. Extend this method in
		/// derived classes.
		/// </summary>
		protected virtual void loadUI ()
		{
		}

		public void destroyTopWindow ()
		{
			if (topWindow != null) {
				LayoutModelManager.Send_OnDestroyLayout (this, new LayoutModelEventArgs ());
				topWindow.destroy ();
				topWindow = null;
			}
		}

		private cuiWindow topWindow;

		string layoutPath = string.Empty;

		public string LayoutPath {
			get { 
				// Backslashes are rewritten to forward slashes and stored back, so Layouts\Menu
				// becomes Layouts/Menu.
				return layoutPath = layoutPath.Replace ("\\", "/"); 
			}
			set {
				// Only a real change drops the built window; the text managers stay loaded and no
				// OnDestroyLayout is sent here.
				if (layoutPath != value) {
					layoutPath = value;
					if (topWindow != null) {
						topWindow.destroy ();
					}
					topWindow = null;
				}
			}
		}

		string mainTextPath = string.Empty;

		[XmlElement("MainTextPath")]
		public string MainTextPath {
			get { 
				return mainTextPath = mainTextPath.Replace ("\\", "/"); 
			}
			set { mainTextPath = value; }
		}

		string etcTextPath = string.Empty;

		[XmlElement("EtcTextPath")]
		public string EtcTextPath {
			get { 
				return etcTextPath = etcTextPath.Replace ("\\", "/"); 
			}
			set { etcTextPath = value; }
		}

		#endregion

		#region Language
		dtSourceManager mainTextManager = null;

		[XmlIgnore]
		public dtSourceManager MainTextManager {
			get {
				if (mainTextManager == null) {
					// With an empty MainTextPath this stays null, so every read calls
					// createTextManager again and returns null.
					mainTextManager = createTextManager (MainTextPath);
				}
				return mainTextManager;
			}
		}
		dtSourceManager etcTextManager = null;

		[XmlIgnore]
		public dtSourceManager EtcTextManager {
			get {
				if (etcTextManager == null) {
					etcTextManager = createTextManager (EtcTextPath);
				}
				return etcTextManager;
			}
		}

		protected dtSourceManager createTextManager (string path)
		{
			dtSourceManager output = null;
			// An empty path yields null rather than a manager. Otherwise the resource is read
			// first, and the manager is linked to the shared dtManager before it reads that
			// source.
			if (path != string.Empty) {
				//load MainTextManager from MainText..			
				dtReader_CSharpXML reader = new dtReader_CSharpXML ();
				reader.loadFromResource (path);
				output = new dtSourceManager (path);
				output.linkManager (dtManager.getDTManager ());
				output.readSourceFile (reader);
			}
			return output;
		}

		public void loadTextSource ()
		{
			if (etcTextManager == null) {
				etcTextManager = createTextManager (EtcTextPath);
			}
			if (mainTextManager == null) {
				mainTextManager = createTextManager (MainTextPath);
			}
		}

		public void unloadTextSource ()
		{
			if (etcTextManager != null) {
				etcTextManager.destroy ();
			}
			if (mainTextManager != null) {
				mainTextManager.destroy ();
			}
			// Both fields are cleared even when a manager was already null, so the next access or
			// loadTopWindow creates fresh managers.
			etcTextManager = null;
			mainTextManager = null;
		}
		#endregion
	}
}
