/*
 * Builds a drag-and-drop exercise from the serialized Data. On start it looks up each named drag
 * window and its drop windows in the layout, registers the drops as snap targets, restores any
 * saved drop and lock, and wires the submit and reset buttons. Snaps, submits and resets are
 * passed on as OnDrop, OnSubmit and OnReset to listeners such as the DragNDropController made at
 * the end of start. The Show* and LockAnswers properties store their value but reach the windows
 * only once the layout is loaded, so start re-applies them after the windows are found.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;

namespace CyleTia.Widgets
{
	/// <summary>
	/// Drag-and-drop widget (first version): each DragNDropData names a drag window and the drop
	/// windows it may snap to, all found by name in the widget's layout. DragNDropController
	/// grades the drops; DragNDropWidget_v2 is its successor with window paths.
	/// </summary>
	[XmlType("CyleTia.Widgets.DragNDropWidget")]
	public class DragNDropWidget : LayoutWidget, iDragNDropWidget
	{
		[System.Xml.Serialization.XmlType("CyleTia.DragNDropWidget.Mode")]
		public enum Mode
		{
			Student, Pretest_SingleAttempt
		}
		public Mode mode;

		private AssessmentData assessment = new AssessmentData();
		public AssessmentData Assessment { get { return assessment; } set { assessment = value; } }

		private List<DragNDropData> data = new List<DragNDropData>();
		[XmlArray("Data")]
		[XmlArrayItem(typeof(DragNDropData))]
		public List<DragNDropData> Data { get { return data; } set { data = value; } }

		private int numberOfAttempts;
		[Castle.Serialization.Attribute("EditorHide", "")]
		public int NumberOfAttempts { get { return numberOfAttempts; } set { numberOfAttempts = value; } }

		public bool AllowResetPositionOnGrade = true;
		public string CorrectWindowName = "CorrectExplanation", IncorrectWindowName = "IncorrectExplanation";

		/// <summary>
		/// Rebuilt on every start in Data order, skipping entries whose drag window is missing, so
		/// an index here need not match an index into Data.
		/// </summary>
		private List<cuiSnappableDraggableWindow> _dragWindows = new List<cuiSnappableDraggableWindow>();
		[XmlIgnore]
		public List<cuiSnappableDraggableWindow> dragWindows { get { return _dragWindows; } }
		/// <summary>
		/// Holds each drop window once, even when several Data entries share it.
		/// </summary>
		private List<cuiWindow> _dropWindows = new List<cuiWindow>();
		[XmlIgnore]
		public List<cuiWindow> dropWindows { get { return _dropWindows; } }

		/// <summary>
		/// Fired on every snap of any registered drag window, with the window that snapped.
		/// </summary>
		[XmlIgnore]
		public ObservableEvent<DragNDropWidget, cuiSnappableDraggableWindow> OnDrop = new ObservableEvent<DragNDropWidget, cuiSnappableDraggableWindow>();
		[XmlIgnore]
		public ObservableEvent<DragNDropWidget> OnLoad = new ObservableEvent<DragNDropWidget>();
		[XmlIgnore]
		public ObservableEvent<DragNDropWidget> OnSubmit = new ObservableEvent<DragNDropWidget>();
		[XmlIgnore]
		public ObservableEvent<DragNDropWidget> OnReset = new ObservableEvent<DragNDropWidget>();

		private DragNDropController controller;
		private cuiButton submitButton;
		private cuiButton resetButton;

		public DragNDropWidget() : base()
		{
		}

		public void setDone()
		{
			Done.fire(this);
		}

		/// <summary>
		/// Finds the drag and drop windows named by Data (in Data's order), restores saved drops,
		/// wires the "SubmitButton" and "ResetButton" children, then makes the controller.
		/// </summary>
		public override void start()
		{
			base.start();
			// Cleared because start can run again on the same widget; without this the lists would
			// grow with duplicates.
			dragWindows.Clear();
			dropWindows.Clear();
			for (int i = 0; i < Data.Count; i++)
			{
				cuiSnappableDraggableWindow drag = TopWindow.getWindowByName(Data[i].DragWindowName) as cuiSnappableDraggableWindow;
				if (drag == null)
				{
					UnityEngine.Debug.LogError("DragNDropWidget: no drag window named " + Data[i].DragWindowName);
					continue;
				}
				// Removing the handler before adding it keeps one subscription per window when
				// start runs more than once.
				drag.OnWindowSnap -= HandleOnWindowSnap;
				drag.OnWindowSnap += HandleOnWindowSnap;
				dragWindows.Add(drag);
				for (int j = 0; j < Data[i].dropWindowNames.Count; j++)
				{
					cuiWindow drop = TopWindow.getWindowByName(Data[i].dropWindowNames[j]);
					// A missing drop window is skipped without a log, unlike a missing drag
					// window.
					if (drop == null)
					{
						continue;
					}
					if (!dropWindows.Contains(drop))
					{
						dropWindows.Add(drop);
					}
					if (!drag.snapWindows.Contains(drop))
					{
						drag.snapWindows.Add(drop);
					}
					// Restores the saved drop: when this drop's name equals droppedPosition, the
					// drag window is snapped there and takes the saved lock flag. Drag windows
					// without a matching drop keep their lock state.
					if (drop.Name == Data[i].droppedPosition)
					{
						drag.SnappedTo = drop;
						drag.setSnapPos(drop);
						drag.locked = Data[i].locked;
					}
				}
			}

			submitButton = TopWindow.getWindowByName("SubmitButton") as cuiButton;
			if (submitButton != null)
			{
				submitButton.onReleaseDelegate -= HandleOnSubmit;
				submitButton.onReleaseDelegate += HandleOnSubmit;
				// Re-applies the stored flag, since a ShowSubmitButton set before the button was
				// found only stored it.
				submitButton.Show = showSubmitButton;
			}
			resetButton = TopWindow.getWindowByName("ResetButton") as cuiButton;
			if (resetButton != null)
			{
				resetButton.onReleaseDelegate -= HandleOnReset;
				resetButton.onReleaseDelegate += HandleOnReset;
				resetButton.Show = showResetButton;
			}
			// Runs after the loop so the lock reaches the drag windows just found;
			// apply_LockAnswers does nothing before the layout is loaded.
			apply_LockAnswers();
			// Assigning the properties their own fields pushes the stored values to the
			// explanation windows, which showWindow skipped while the layout was not loaded.
			ShowCorrectWindow = showCorrectWindow;
			ShowIncorrectWindow = showIncorrectWindow;

			// Any controller from an earlier start is disposed first so only one stays attached.
			if (controller != null)
			{
				controller.Dispose();
				controller = null;
			}
			controller = new DragNDropController(this);
			// Fired last, so listeners see the windows and the controller in place.
			OnLoad.fire(this);
		}

		public override void end()
		{
			base.end();
			if (controller != null)
			{
				controller.Dispose();
				controller = null;
			}
		}

		private void HandleOnWindowSnap(cuiSnappableDraggableWindow sender, cuiWindow snapTo)
		{
			OnDrop.fire(this, sender);
		}

		private void HandleOnSubmit(cuiButton sender)
		{
			// Submit and reset are passed on only between start and end, while a controller
			// exists.
			if (controller != null)
			{
				OnSubmit.fire(this);
			}
		}

		private void HandleOnReset(cuiButton sender)
		{
			if (controller != null)
			{
				OnReset.fire(this);
			}
		}

		private bool lockAnswers;
		[Castle.Serialization.Attribute("EditorHide", "")]
		public bool LockAnswers { get { return lockAnswers; } set { lockAnswers = value; apply_LockAnswers(); } }
		private void apply_LockAnswers()
		{
			if (!IsLoaded)
			{
				return;
			}
			// This only ever locks: a window that is already locked stays locked even when
			// LockAnswers is set to false, so a restored locked answer is not unlocked here.
			foreach (cuiSnappableDraggableWindow window in dragWindows)
			{
				if (!window.locked)
				{
					window.locked = lockAnswers;
				}
			}
		}

		private bool showSubmitButton;
		[Castle.Serialization.Attribute("EditorHide", "")]
		public bool ShowSubmitButton
		{
			get { return showSubmitButton; }
			set { showSubmitButton = value; if (submitButton != null) { submitButton.Show = value; } }
		}

		private bool showResetButton;
		[Castle.Serialization.Attribute("EditorHide", "")]
		public bool ShowResetButton
		{
			get { return showResetButton; }
			set { showResetButton = value; if (resetButton != null) { resetButton.Show = value; } }
		}

		private bool showCorrectWindow;
		[Castle.Serialization.Attribute("EditorHide", "")]
		public bool ShowCorrectWindow
		{
			get { return showCorrectWindow; }
			set { showCorrectWindow = value; showWindow(CorrectWindowName, value); }
		}

		private bool showIncorrectWindow;
		[Castle.Serialization.Attribute("EditorHide", "")]
		public bool ShowIncorrectWindow
		{
			get { return showIncorrectWindow; }
			set { showIncorrectWindow = value; showWindow(IncorrectWindowName, value); }
		}

		private void showWindow(string name, bool show)
		{
			if (!IsLoaded)
			{
				return;
			}
			cuiWindow window = TopWindow.getWindowByName(name);
			if (window != null)
			{
				window.Show = show;
			}
		}
	}
}
