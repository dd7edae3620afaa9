/*
 * Runs a drag-and-drop exercise inside a pop-up widget. start builds the runtime drag windows and
 * drop targets from the serialized Data and SnapDestinations, creating any window that is missing.
 * It forwards drag, snap, submit and reset input as the widget's own events, then replaces the
 * DragNDropController_v2, passing this widget to it. The Show* and LockAnswers setters act on
 * windows only once IsLoaded is true, so start calls the apply_ methods again after loading.
 * Generate and CleanGenerate describe the widget's windows as window data, either from the live
 * TopWindow or from a fresh one built from StyleSheet.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle.Generics;
using Castle.Serialization;
using Castle;
using CyleTia;
using CyleTia.Widgets;
using Attribute = Castle.Serialization.Attribute;

namespace CyleTia
{
	/// <summary>
	/// XmlType fixes the XML type name used when this widget is serialized, so it does not change
	/// if the class moves.
	/// </summary>
	[XmlType("CyleTia.DragNDropWidget_v2")]
	public class DragNDropWidget_v2 : PopUpWidget_v2
	{
		/// <summary>
		/// Layout read by CleanGenerate to find the templates named IncorrectExplanation,
		/// CorrectExplanation, ResetButton and SubmitButton.
		/// </summary>
		public string StyleSheet = "BookEditor/Resources/Layouts/Widgets/DragNDrop/ListStyle_Green.xml";

		[System.Xml.Serialization.XmlType("CyleTia.DragNDropWidget_v2.Mode")]
		public enum Mode {
			RetryUntilCorrect, Pretest_SingleAttempt
		}
		Mode _mode;

		public Mode mode
		{
			get { return _mode; }
			set { _mode = value; }
		}

		private int numberOfAttempts = 0;

		private AssessmentData assessment = new AssessmentData ();
		public AssessmentData Assessment {
			get { return assessment; }
			set {
				assessment = value;
			}
		}

		/// <summary>
		/// Not serialized; start rebuilds it in Data order, so after start dragWindows[i] belongs
		/// to Data[i]. generateTopWindowFromData appends to it as well.
		/// </summary>
		private List<cuiSnappableDraggableWindow> _dragWindows = new List<cuiSnappableDraggableWindow>();
		[XmlIgnore]
		public List<cuiSnappableDraggableWindow> dragWindows
		{
			get{ return _dragWindows; }
			set{ _dragWindows = value;}
		}
		/// <summary>
		/// Shared drop targets: any Data item with no dropWindowPaths of its own may snap to all of
		/// them.
		/// </summary>
		[XmlArray("SnapDestinationPaths")]
		[XmlArrayItem("DestinationPath")]
		public List<WindowPath> SnapDestinations = new List<WindowPath>();
		/// <summary>
		/// Runtime set of drop targets for every item, kept free of duplicates by Contains checks.
		/// </summary>
		private List<cuiWindow> _dropWindows = new List<cuiWindow>();
		[XmlIgnore]
		public List<cuiWindow> dropWindows
		{
			get{ return _dropWindows; }
			set{ _dropWindows = value;}
		}
		/// <summary>
		/// Names that apply_ShowCorrectWindow and apply_ShowInCorrectWindow look up under
		/// TopWindow.
		/// </summary>
		public string CorrectWindowName = "CorrectExplanation", IncorrectWindowName = "IncorrectExplanation";

		[Attribute ("EditorHide", "")]
		public int NumberOfAttempts {
			get {
				return numberOfAttempts;
			}
			set {
				numberOfAttempts = value;
			}
		}

		public bool SwitchButtonsOnDrop = false;

		/// <summary>
		/// Created at the end of start and disposed in end; the submit and reset handlers do
		/// nothing while it is null.
		/// </summary>
		CyleTia.Widgets.DragNDropController_v2 controller;
		[XmlIgnore]
		public CyleTia.Widgets.DragNDropController_v2 Controller {
			get{ return controller; }
		}

		/// <summary>
		/// One entry per draggable item; its order sets the pairing with dragWindows.
		/// </summary>
		private List<DragNDropData_v2> data = new List<DragNDropData_v2>();
		[XmlArray("Data")]
		[XmlArrayItem(typeof(DragNDropData_v2))]
		public List<DragNDropData_v2> Data
		{
			get{ return data; }
			set{ data = value; }
		}

		private bool allowResetPositionOnGrate = true;
		public bool AllowResetPositionOnGrade
		{
			get{ return allowResetPositionOnGrate; }
			set{ allowResetPositionOnGrate = value; }
		}

		/// <summary>
		/// Raises the base Done event with this widget as the sender.
		/// </summary>
		public void setDone() {
			Done.fire ((Widget)this);
		}
		
		public override void start ()
		{
			base.start ();

			if (Data != null){
				// Cleared first so that a repeated start does not keep windows from the previous
				// run.
				dropWindows.Clear();
				for (int i=0; i < SnapDestinations.Count; i++){
					cuiWindow detectDropWindow = SnapDestinations[i].resolve (Unit.WindowPathResolverDel);
					if (!dropWindows.Contains (detectDropWindow)){
						dropWindows.Add (detectDropWindow);
					}
				}

				dragWindows.Clear ();
				for (int i = 0; i < Data.Count; i++) {
					// Reuses an existing window under TopWindow's parent only if it is a
					// cuiSnappableDraggableWindow; otherwise a new one is created under TopWindow.
					cuiSnappableDraggableWindow dragWindow = TopWindow.Parent.getWindowByPath (data [i].DragWindowPath, false, false) as cuiSnappableDraggableWindow;
					if (dragWindow == null) {
						dragWindow = cuiFactory.makeCuiSnappableDraggableWindow ((string)data [i].DragWindowPath, new List<cuiAttributePair> (), new List<cuiWindowDataType> (), TopWindow);
					}

					// Removing each handler before adding it keeps a single subscription when
					// start runs again on a reused window.
					dragWindow.OnWindowDrag -= HandleOnWindowDrag;
					dragWindow.OnWindowSnap -= HandleOnWindowSnap;
					dragWindow.OnWindowDrag += HandleOnWindowDrag;
					dragWindow.OnWindowSnap += HandleOnWindowSnap;

					dragWindows.Add (dragWindow);

					data [i].DragWindowPath.resolve (Unit.WindowPathResolverDel);

					// With no drop paths of its own, the item may snap to every shared
					// destination; a destination that does not resolve is created under TopWindow.
					if (data [i].dropWindowPaths == null || data [i].dropWindowPaths.Count == 0) {
						for (int j = 0; j < SnapDestinations.Count; j++) {
							cuiWindow resolvedWindow = SnapDestinations [j].resolve (Unit.WindowPathResolverDel);
							if (resolvedWindow == null) {
								resolvedWindow = cuiFactory.makeCuiWindow ((string)SnapDestinations [j], new List<cuiAttributePair> (), new List<cuiWindowDataType> (), TopWindow);
							}

							if (!dropWindows.Contains (resolvedWindow)) {
								dropWindows.Add (resolvedWindow);
							}

							dragWindow.snapWindows.Add (resolvedWindow);
						}
					} else {

						for (int j = 0; j < data [i].dropWindowPaths.Count; j++) {
							cuiWindow resolvedWindow = data [i].dropWindowPaths [j].resolve (Unit.WindowPathResolverDel);
							if (resolvedWindow == null) {
								resolvedWindow = cuiFactory.makeCuiWindow ((string)data [i].dropWindowPaths [j], new List<cuiAttributePair> (), new List<cuiWindowDataType> (), TopWindow);
							}

							if (!dropWindows.Contains (resolvedWindow)) {
								dropWindows.Add (resolvedWindow);
							}

							// A drop path listed twice for one item still gives only one snap
							// target.
							if (!dragWindow.snapWindows.Contains (resolvedWindow)) {
								dragWindow.snapWindows.Add (resolvedWindow);
							}
						}

						for (int j = 0; j < data [i].correctDropPaths.Count; j++) {
							data [i].correctDropPaths [j].resolve (Unit.WindowPathResolverDel);
						}
					}

					// Restores a saved answer by matching droppedPosition to a snap window's Name,
					// e.g. "Slot2" among Slot1 and Slot2 snaps to Slot2 and restores its lock;
					// with no match the window stays where it is. An empty position resets the
					// window instead.
					if (Data [i].droppedPosition != null && Data [i].droppedPosition != string.Empty) {
						for (int j = 0; j < dragWindow.snapWindows.Count; j++) {
							if (dragWindow.snapWindows [j].Name == Data [i].droppedPosition) {
								dragWindow.SnappedTo = dragWindow.snapWindows [j];
								dragWindow.setSnapPos (dragWindow.snapWindows [j]);
								dragWindow.locked = Data [i].locked;
								break;
							}
						}
					} else {
						dragWindow.reset ();
					}

					if (lockAnswers) {
						Debug.Log (dragWindows[i].Name + " : " + dragWindows[i].Pos);
					}
				}

				// Cleared so that a button from an earlier start is not kept if the lookup below
				// finds none.
				submitButton = null;
				if (submitButtonPath == null || String.IsNullOrEmpty(submitButtonPath.str)) {
					submitButton = TopWindow.getWindowByName ("SubmitButton") as cuiButton;
				} else {
					List<cuiButton> buttons = TopWindow.Parent.getAllSubWindowsByType<cuiButton>();
					List <cuiButton> sublist = new List<cuiButton>();

					// A non-empty path has the form "parent/path#index": slashes become ':' to
					// match getPathToParent, and the index picks among buttons with that path,
					// e.g. "Panel/Buttons#1" takes the second button under "Panel:Buttons". A
					// suffix that is not a number makes Convert.ToInt32 throw.
					string[] splitPath = submitButtonPath.str.Split (new char[]{'#'});

					sublist = buttons.FindAll (button => (string)button.getPathToParent (TopWindow.Parent) == splitPath[0].Replace('/', ':'));
					
					int submitIndex = (splitPath.Length > 1) ? Convert.ToInt32 (splitPath [1]) : 0;
					if (submitIndex >= 0 && submitIndex < sublist.Count) {

						submitButton = sublist [submitIndex];
					}
					
					// An index out of range, or no matching button, falls back to resolving the
					// whole path.
					if (submitButton == null) {
						submitButton = submitButtonPath.resolve (Unit.WindowPathResolverDel) as cuiButton;
					}
				}

				if (submitButton != null) {
					submitButton.onReleaseDelegate -= HandleonReleaseDelegate;
					submitButton.onReleaseDelegate += HandleonReleaseDelegate;
					// The ShowSubmitButton setter may have run before the button was found, so the
					// stored flag is applied here.
					submitButton.Show = ShowSubmitButton;
				}

				// The reset button is found only by its name; there is no path for it.
				resetButton = TopWindow.getWindowByName("ResetButton") as cuiButton;
				if (resetButton != null) {
					resetButton.onReleaseDelegate -= HandleOnReset;
					resetButton.onReleaseDelegate += HandleOnReset;

					resetButton.Show = ShowResetButton;
				}

				// Fires before the controller is replaced, so listeners still see the previous
				// controller, or null on the first start.
				if (OnLoad != null) {
					OnLoad.fire (this);
				}
			} else {
				Debug.LogWarning ("DragNDropWidget Data is null!");
			}

			// Runs even when Data is null, applying flags that were set before the windows
			// existed.
			apply_LockAnswers ();
			apply_ShowCorrectWindow ();
			apply_ShowInCorrectWindow ();

			// The old controller is disposed first, so a restart never leaves two controllers
			// attached to the widget.
			if (controller != null){
				controller.Dispose();
				controller = null;
			}
			controller = new CyleTia.Widgets.DragNDropController_v2(this);
		}

		/// <summary>
		/// Snaps every drag window to the window named by its Data entry's droppedPosition, then
		/// unsubscribes itself from TopWindow.OnUpdateEvent, so each subscription runs it once.
		/// </summary>
		private void OnUpdate(){
			for (int i = 0; i < dragWindows.Count; i++){
				Debug.Log(dragWindows.Count + " : " + Data.Count + " : " + Data[i].droppedPosition);
				HandleOnWindowSnap(dragWindows[i], TopWindow.getWindowByName(Data[i].droppedPosition));
				if (i < dragWindows[i].snapWindows.Count){
					// Centres the window on a target: target position + target size/2 - own
					// size/2, e.g. 100 + 60/2 - 40/2 = 110.
					dragWindows[i].ScreenPos = dragWindows[i].snapWindows[i].ScreenPos + dragWindows[i].snapWindows[i].Size / 2 - dragWindows[i].Size / 2;
				}
			}
			
			TopWindow.OnUpdateEvent -= OnUpdate;
		}

		/// <summary>
		/// Only disposes the controller; windows, event subscriptions and lists stay in place until
		/// the next start.
		/// </summary>
		public override void end ()
		{
			if (controller != null){
				controller.Dispose();
				controller = null;
			}
		}

		/// <summary>
		/// Locks both the runtime window and its Data entry, so the lock is saved; the Data entry
		/// is matched by the last element of DragWindowPath.List. A name with no match makes Find
		/// return null and the assignment throw.
		/// </summary>
		public void lockDragWindow(string name){
			dragWindows.Find (s => s.Name == name).locked = true;
			data.Find (s => s.DragWindowPath.List [s.DragWindowPath.List.Length - 1] == name).locked = true;
		}

		/// <summary>
		/// Fired from HandleOnWindowSnap with the dropped window; the snap target is not passed on.
		/// </summary>
		[XmlIgnore]
		public Castle.Generics.ObservableEvent<DragNDropWidget_v2, cuiSnappableDraggableWindow> OnDrop = new Castle.Generics.ObservableEvent<DragNDropWidget_v2, cuiSnappableDraggableWindow>();
		[XmlIgnore]
		public Castle.Generics.ObservableEvent<DragNDropWidget_v2, cuiDraggableWindow> OnDrag = new Castle.Generics.ObservableEvent<DragNDropWidget_v2, cuiDraggableWindow>();

		[XmlIgnore]
		public Castle.Generics.ObservableEvent<DragNDropWidget_v2> OnLoad = new Castle.Generics.ObservableEvent<DragNDropWidget_v2>();
		[XmlIgnore]
		public Castle.Generics.ObservableEvent<DragNDropWidget_v2> OnSubmit = new Castle.Generics.ObservableEvent<DragNDropWidget_v2>();
		[XmlIgnore]
		public Castle.Generics.ObservableEvent<DragNDropWidget_v2> OnReset = new Castle.Generics.ObservableEvent<DragNDropWidget_v2>();

		void HandleOnWindowDrag (cuiDraggableWindow sender)
		{
			if (OnDrag != null) {
				OnDrag.fire (this, sender);
			}
		}

		void HandleOnWindowSnap (cuiSnappableDraggableWindow sender, cuiWindow snapTo)
		{
			if (OnDrop != null){
				OnDrop.fire (this, sender);
			}
		}

		/// <summary>
		/// Empty means look up "SubmitButton" by name; see start for the "path#index" form.
		/// </summary>
		public Castle.Generics.WindowPath submitButtonPath = new Castle.Generics.WindowPath();

		/// <summary>
		/// Public so that code can submit without a button press; it still needs a live controller.
		/// </summary>
		public void HandleOnSubmit_Delegate(){
			if (controller != null && OnSubmit != null){
				OnSubmit.fire (this);
			}
		}

		/// <summary>
		/// Any release is taken as a submit, with no check of the sender, unlike HandleOnReset.
		/// </summary>
		public void HandleonReleaseDelegate(cuiButton sender){
			if (controller != null){
				HandleOnSubmit_Delegate();
			}
		}
		
		public void HandleOnReset_Delegate(){
			if (controller != null && OnReset != null){
				OnReset.fire (this);
			}
		}

		/// <summary>
		/// Only the reset button found in start can trigger OnReset.
		/// </summary>
		public void HandleOnReset(Castle.cuiButton sender){
			if (controller != null && sender == resetButton) {
				HandleOnReset_Delegate ();
			}
		}

		string _correctExplanation = null;		
		public string correctExplanation{
			get{ return _correctExplanation; }
			set{
				_correctExplanation = value;
				// Also writes the value into the ".CorrectExplanation" text entry, which
				// CleanGenerate binds to the correct-explanation label.
				dtManager.getDTManager().getText(".CorrectExplanation", true).RawValue = _correctExplanation;
			}
		}

		string _incorrectExplanation = null;
		public string incorrectExplanation{
			get{ return _incorrectExplanation; }
			set{
				_incorrectExplanation = value;
				// Same as correctExplanation, for the ".IncorrectExplanation" entry.
				dtManager.getDTManager().getText(".IncorrectExplanation", true).RawValue = _incorrectExplanation;
			}
		}

		public dtTextAlias CorrectTally = new dtTextAlias();
		public dtTextAlias IncorrectTally = new dtTextAlias();


		/// <summary>
		/// Builds a new top window that fills its parent, and fills it from the StyleSheet
		/// templates. If a name appears twice, the last template wins. mainText stays empty and
		/// etcText gets the two explanation texts. A null explanation gives the label text "
		/// correct explanation", because C# treats a null string as empty when joining.
		/// </summary>
		public bool CleanGenerate (out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{     
			Debug.Log("GENERATE DNDWIDGET");

			mainText = new List<dtTextInterface> ();
			etcText = new List<dtTextInterface> ();

			cuiWindow myTopWindow = cuiWindow.makeWindow (null, "DragNDrop.TopWindow");
			myTopWindow.RelativeSize = new Castle.Units.Vector2f(1,1);
			
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML ();
			reader.loadFromPath (StyleSheet, null);
			
			cuiWindowDataType submitButtonDataType = null;
			cuiWindowDataType resetButtonDataType = null;
			cuiWindowDataType incorrectWindowDataType = null;
			cuiWindowDataType correctWindowDataType = null;
			
			foreach (cuiWindowDataType windowDataType in reader.getWindowsDataType ()) {
				if (windowDataType.Name == "IncorrectExplanation") {
					incorrectWindowDataType = windowDataType;
				}
				
				if (windowDataType.Name == "CorrectExplanation") {
					correctWindowDataType = windowDataType;
				}
				
				if (windowDataType.Name == "ResetButton") {
					resetButtonDataType = windowDataType;
				}
				
				if (windowDataType.Name == "SubmitButton") {
					submitButtonDataType = windowDataType;
				}
			}
			
			cuiFactory.make (resetButtonDataType, myTopWindow);
			cuiFactory.make (submitButtonDataType, myTopWindow);
			cuiWindow correctWindow = cuiFactory.make (correctWindowDataType, myTopWindow);
			correctWindow.Name = "CorrectExplanation";
			cuiLabel correctExplanationText = correctWindow.getWindowByType <cuiLabel>();
			correctExplanationText.Text = (dtText.makeText (".CorrectExplanation", correctExplanation + " correct explanation", false));
			etcText.Add (correctExplanationText.Text);
			

			cuiWindow incorrectWindow = cuiFactory.make (incorrectWindowDataType, myTopWindow);
			incorrectWindow.Name = "IncorrectExplanation";
			cuiLabel incorrectExplanationText = incorrectWindow.getWindowByType <cuiLabel>();
			incorrectExplanationText.Text = (dtText.makeText (".IncorrectExplanation", incorrectExplanation + " incorrect explanation", false));
			etcText.Add (incorrectExplanationText.Text);
			
			// The Data windows are added to the new top window before it is turned into window
			// data.
			wdt = generateTopWindowFromData (myTopWindow).getWindowData ();
			
			return true;
		}

		/// <summary>
		/// Once a TopWindow exists, it and the current text managers are reused. Otherwise a clean
		/// window is built.
		/// </summary>
		public bool Generate (out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{     
			Debug.Log("ReGENERATE DNDWIDGET");
			if (TopWindow != null){
				mainText = MainTextManager.getAllText ();
				etcText = EtcTextManager.getAllText (); 
			
				wdt = generateTopWindowFromData (TopWindow).getWindowData ();
				return true;
			}

			return CleanGenerate (out wdt, out mainText, out etcText);
		}
		
		/// <summary>
		/// Adds whatever Data and SnapDestinations windows newTopWindow lacks. New drag windows get
		/// a relative position and size of 0.1 and join dragWindows. New drop windows hold the
		/// green button prefab. New destinations are 50x50 and hold a centred DropLocation_Window
		/// layout. Snap targets are added here without a duplicate check.
		/// </summary>
		private cuiWindow generateTopWindowFromData(cuiWindow newTopWindow){
			foreach (var data in Data) {
				Debug.Log("DRAG WINDOW: " + data.DragWindowPath.str);
				cuiSnappableDraggableWindow dragWindow = newTopWindow.getSubWindowByName (data.DragWindowPath.str) as cuiSnappableDraggableWindow;
				if (dragWindow == null) {
					dragWindow = cuiFactory.makeCuiSnappableDraggableWindow (data.DragWindowPath.str, new List<cuiAttributePair> (), new List<cuiWindowDataType> (), newTopWindow);
					dragWindow.RelativePos_Height = new Castle.Units.Vector2f(0.1f, 0.1f);
					dragWindow.RelativeSize_Height = new Castle.Units.Vector2f(0.1f, 0.1f);
					dragWindows.Add (dragWindow);	
				} 
				
				foreach (string dropWindowPath in data.dropWindowPaths) {
					Debug.Log("DROP WINDOW: " + dropWindowPath);
					cuiWindow dropWindow = newTopWindow.getSubWindowByName (dropWindowPath);
					if (dropWindow == null) {
						dropWindow = cuiFactory.makeCuiWindow(dropWindowPath, new List<cuiAttributePair> (), new List<cuiWindowDataType> (), newTopWindow);
						dropWindow.RelativePos_Height = new Castle.Units.Vector2f(0.1f, 0.1f);
						
						cuiGameObjectWindow mainWindow = cuiGameObjectWindow.makeGameObjectWindow (dropWindow, "Libraries/Guide/Resources/NewGUI/Buttons/Zoom_ForestGreen.prefab", "Drop");
						mainWindow.RelativeSize =  new Castle.Units.Vector2f (1, 1);
					}
					
					if (!dropWindows.Contains (dropWindow)) {
						dropWindows.Add (dropWindow);
					}
					
					dragWindow.snapWindows.Add (dropWindow);
				}
			}

			Debug.Log("SNAP DESTINATIONs: " + SnapDestinations.Count);
			foreach (string destinationPath in SnapDestinations) {
				Debug.Log("SNAP DESTINATION: " + destinationPath);
				cuiWindow destinationWindow = newTopWindow.getSubWindowByName (destinationPath);
				
				// The drop-location layout is loaded again for every destination, even when the
				// destination window already exists.
				cuiLayoutReader_XML dropWindowReader = new cuiLayoutReader_XML ();
				dropWindowReader.loadFromPath ("BookEditor/Resources/Layouts/Widgets/DragNDrop/DropLocation_Window.xml", null);
				
				if (destinationWindow == null) {
					destinationWindow = cuiFactory.makeCuiWindow (destinationPath, new List<cuiAttributePair> (), new List<cuiWindowDataType> (), newTopWindow);
					destinationWindow.Size = new Castle.Units.Vector2i(50, 50);
					cuiWindow dropWindow = dropWindowReader.getTopWindow ();
					dropWindow.Parent = destinationWindow;
					cuiStylerAnchor anchor = new cuiStylerAnchor ();
					anchor.Horizontal = Castle.Defines.AlignmentHorizontal.CENTER;
					anchor.Vertical = Castle.Defines.AlignmentVertical.MIDDLE;
					anchor.Target = dropWindow;
				}
			}
			
			return newTopWindow;
		}

		private bool showIncorrectWindow;
		[Attribute ("EditorHide", "")]
		public bool ShowIncorrectWindow
		{
			get { return showIncorrectWindow; }
			set
			{ 
				showIncorrectWindow = value;
				// Shows or hides the window at once if the layout is loaded; otherwise start
				// applies it.
				apply_ShowInCorrectWindow ();
			}
		}

		[XmlIgnore]
		public ObservableEvent OnAnswered = new ObservableEvent ();	

		[XmlIgnore]
		public ObservableEvent<Widget> OnCorrect = new ObservableEvent<Widget>();
		
		bool showCorrectWindow;
		[Attribute ("EditorHide", "")]
		public bool ShowCorrectWindow
		{
			get { return showCorrectWindow; }
			set
			{ 
				showCorrectWindow = value;
				apply_ShowCorrectWindow ();
				
				// Fired on every set to true, even if the window was already shown.
				if (value && OnCorrect != null) {
					OnCorrect.fire (this);
				}
			}
		}

		bool showResetButton;
		[Attribute("EditorHide", "")]
		public bool ShowResetButton{
			get{ return showResetButton; } set
			{ 
				showResetButton = value;
				// A null resetButton just keeps the flag; start applies it once the button is
				// found.
				if (resetButton != null) {
					resetButton.Show = value; 
				}
			}
		}

		cuiButton resetButton;

		bool showSubmitButton;
		[Attribute("EditorHide", "")]
		public bool ShowSubmitButton{
			get{ return showSubmitButton; } set{ 
				showSubmitButton = value; 
				
				if (submitButton != null){
					submitButton.Show = value;
				}

				if (showSubmitButton && OnAnswered != null) {
					OnAnswered.fire ();
				}

			}
		}

		[XmlIgnore]
		public Castle.Generics.ObservableEvent<DragNDropWidget_v2> OnAllAnswersFilled = new Castle.Generics.ObservableEvent<DragNDropWidget_v2>();

		cuiButton submitButton;

		bool lockAnswers = false;
		[Attribute("EditorHide", "")]
		public bool LockAnswers{
			get{ return lockAnswers; } 
			set{ 
				lockAnswers = value;
				apply_LockAnswers ();

			}
		}
		/// <summary>
		/// Can only lock: windows that are already locked, for example by lockDragWindow or
		/// restored Data, stay locked when LockAnswers is set to false.
		/// </summary>
		void apply_LockAnswers(){
			if (IsLoaded) {
				foreach (cuiSnappableDraggableWindow window in dragWindows) {
					if (!window.locked){
						window.locked = lockAnswers;
					}
				}
			}
		}

		void apply_ShowInCorrectWindow(){
			if (IsLoaded) {
				// A missing window is ignored, so the flag waits for a layout that contains it.
				cuiWindow incorrectExplanationWindow = TopWindow.getWindowByName(IncorrectWindowName);
				if (incorrectExplanationWindow != null){
					incorrectExplanationWindow.Show = ShowIncorrectWindow;
				}
			}
		}

		void apply_ShowCorrectWindow(){
			if (IsLoaded) {
				cuiWindow correctExplanationWindow = TopWindow.getWindowByName(CorrectWindowName);
				if (correctExplanationWindow != null){
					correctExplanationWindow.Show = ShowCorrectWindow;
				}
			}
		}
	}
}
