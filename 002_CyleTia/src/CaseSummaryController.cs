/*
 * Runs a case-summary page with four free-text answer fields. loadUI wires the fields, two hint
 * timers and the submit button, and the handlers then react to key presses, text changes, field
 * resizing and scrolling. While the page is visible, the timers pop up the fill, review and scroll
 * hint labels with grow-in animations, and each label appears only once. When a field grows, the
 * fields below it are moved down to stay stacked, and the spacer follows the bottom one. Submit is
 * shown only while every answer has at least five characters; pressing it locks the text, logs the
 * titled answers and reports the page as completed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle;
using static Castle.Defines;
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;
using UnityEngine;

public class CaseSummaryController : PageUIModel {
	// PRIVATES
	//    MISC
	Castle.cuiWindow spacer;
	cuiButton submit;

	//       TIMERS
	SimpleMainThreadTimer tutTimer;
	SimpleMainThreadTimer scrollTimer;

	//       ANIMATIONS
	cuiStylerAnimation animBox;
	cuiStylerAnimation animText;
	cuiStylerAnimation animSection;

	//       SCROLLER
	int scrollYOrig = 0;
	int typeYOrig = 0;
	int submitYOrig = 0;
	cuiScrollingWindow scroller;

	// PROPERTIES
	//    TUTORIAL
	[XmlIgnore]
	public bool fillBoxShown = false;
	
	/// <summary>
	/// These show-once flags and the hint windows are skipped by XML serialization. Nothing in this
	/// class clears the flags, so each hint animates at most once per controller.
	/// </summary>
	[XmlIgnore]
	public bool scrollBoxShown = false;
	
	[XmlIgnore]
	public bool ReviewBoxShown = false;

	[XmlIgnore]
	public Castle.cuiWindow FillWindow;
		
	[XmlIgnore]
	public Castle.cuiWindow ScrollWindow;
		
	[XmlIgnore]
	public Castle.cuiWindow ReviewWindow;

	//    USER ANSWERS
	List<cuiTextArea> textAreas = new List<cuiTextArea>();
	/// <summary>
	/// helpTexts[i] and fields[i] belong to the same field as textAreas[i]. loadUI fills all three
	/// in one pass, and the layout and help code index them interchangeably.
	/// </summary>
	List<cuiWindow> helpTexts = new List<cuiWindow>();
	cuiWindow[] fields = new cuiWindow[4];

	//    TYPING
	int _focusedSize;
	/// <summary>
	/// Counts text changes and wraps back to 0 on reaching 35.
	/// </summary>
	int charCounter = 0;
	/// <summary>
	/// Starts at 0 and keeps the last focused field whenever no field currently has focus.
	/// </summary>
	int _focusedTextAreaIndex = 0;
	bool _lockText = false;

	//    VARIOUS
	Dictionary<cuiWindow, Vector2f> lastSize = new Dictionary<cuiWindow, Vector2f>();

	// METHODS
	public override void start() {
		// loadUI must run before OnShow, because OnShow starts the timers that loadUI creates. The
		// direct call starts them for the current showing without waiting for a show event.
		loadUI();
		this.showBackground = true;

		TopWindow.onWindowShowEvent += OnShow;
		OnShow(TopWindow, true);
	}

	protected void loadUI() {
		
		// ShowTut fires after an interval of 2000 and ShowScroll after 5000. Both check
		// TopWindow.Show again before showing anything.
		tutTimer = new SimpleMainThreadTimer(2000, new Castle.Generics.Delegate(ShowTut));
		scrollTimer = new SimpleMainThreadTimer(5000, new Castle.Generics.Delegate(ShowScroll));

		animBox = new cuiStylerAnimation();
		animBox.Speed = 5;
		
		this.spacer = TopWindow.getWindowByName("ScrollWindowSpacer");
		this.FillWindow = TopWindow.getWindowByName("FillLabel");
		this.ScrollWindow = TopWindow.getWindowByName("ScrollLabel");
		this.ReviewWindow = TopWindow.getWindowByName("ReviewSecLabel");
		this.scroller = TopWindow.getWindowByName("ScrollContainer") as cuiScrollingWindow;
		this.scroller.onScrollPosChange += UpdateScroll;

		this.scrollYOrig = this.ScrollWindow.Pos.y;

		animText = new cuiStylerAnimation();
		animText.Speed = 5;

		TopWindow.OnKeyEvent += OnType;

		// Fields are named Field1 to Field4, so i-1 is the 0-based slot in fields, textAreas and
		// helpTexts.
		for (int i = 1; i <= 4; i++) {
			Castle.cuiWindow field = TopWindow.getWindowByName("Field" + i);
			fields[i-1] = field;
			cuiTextArea box = field.getWindowByName("TextField") as cuiTextArea;
			box.Text.OnValueChange += OnWriteResponse;
			textAreas.Add(box);
			helpTexts.Add(field.getWindowByName("PlaceText"));
			// The size event goes on the text area's grandparent. OnTextFieldGrow receives that
			// window as sender and walks down SubWindows[0] twice to find the text area again.
			box.Parent.Parent.OnSizeEvent += OnTextFieldGrow;
			// A field that already holds text starts with its placeholder hidden.
			if (box.Text.RawValue != string.Empty) {
				helpTexts[i-1].Show = false;
			}
			box.ContextWindow = TopWindow.getWindowByName("MobileContextWindow" + i);
		}

		this.submit = TopWindow.getWindowByName("Button") as cuiButton;
		this.submit.onReleaseDelegate += OnSubmit;
	}

	private void OnShow(cuiWindow sender, bool show) {
		if (show) {
			tutTimer.start();
			this.scrollTimer.start();
		}
		else if (TopWindow != null) { // For whatever reason this gets interrupted and TopWindow becomes null
			// animSection exists only after the first ShowReviewLabel, unlike animBox and
			// animText, which loadUI creates.
			if (animSection != null) {
				animSection.animation.stop(string.Empty);
			}
			animBox.animation.stop(string.Empty);
			animText.animation.stop(string.Empty);
			FillWindow.Show = false;
			ScrollWindow.Show = false;
			ReviewWindow.Show = false;
			tutTimer.stop();
			scrollTimer.stop();
		}
	}
	
	private void UpdateScroll(cuiWindow sender) {
		int offsetY = scroller.ScrollPos.y - scrollYOrig;
		// Once the content is scrolled 48 or more, the scroll hint is hidden. Scrolling back does
		// not restore it, because ShowScrollLabel acts only once.
		if(scroller.ScrollPos.y >= 48) {
			ScrollWindow.Show = false;
		}
	}
	
	private void ShowTut() {
		if (TopWindow.Show) {
			ShowFillLabel();
			ShowReviewLabel();
		}
	}

	private void ShowScroll() {
		if (TopWindow.Show) {
			ShowScrollLabel();
		}
	}

	public void ShowFillLabel() {
		if (!fillBoxShown) {
			FillWindow.Show = true;
			animBox.clearAllKeys();
			animBox.Target = FillWindow;
			this.animBox.Speed = 5;
			// The box grows from a 0.01 dot near the top to a 0.17 by 0.16 panel. The text keeps
			// the same rectangle in both keys, and only the boolean argument changes from false to
			// true.
			animBox.addRelativeKey(0.0f, true, new Vector2f(0.36, 0), new Vector2f(0.01, 0.01), Castle.cuiWindowAnimation.AnimationKey.MODE.NONE);
			animBox.addRelativeKey(1.0f, true, new Vector2f(0.32, -0.02), new Vector2f(0.17, 0.16), Castle.cuiWindowAnimation.AnimationKey.MODE.NONE);
			animBox.apply();
			
			animText.clearAllKeys();
			animText.Target = FillWindow.getWindowByName("Comment");
			animText.Speed = 5;
			animText.addRelativeKey(0.0f, false, new Vector2f(0.03f, 0.07f), new Vector2f(0.95f, 1f), Castle.cuiWindowAnimation.AnimationKey.MODE.NONE);
			animText.addRelativeKey(1.0f, true, new Vector2f(0.03f, 0.07f), new Vector2f(0.95f, 1f), Castle.cuiWindowAnimation.AnimationKey.MODE.NONE);
			animText.apply();
			fillBoxShown = true;
		}	
	}

	public void ShowScrollLabel() {
		if (!scrollBoxShown) {
			ScrollWindow.Show = true;
			animBox.clearAllKeys();
			animBox.Target = ScrollWindow;
			this.animBox.Speed = 5;
			animBox.addRelativeKey(0.0f, true, new Vector2f(0.8, 0.85), new Vector2f(0.01, 0.01), Castle.cuiWindowAnimation.AnimationKey.MODE.NONE);
			animBox.addRelativeKey(1.0f, true, new Vector2f(0.78, 0.82), new Vector2f(0.17, 0.16), Castle.cuiWindowAnimation.AnimationKey.MODE.NONE);
			animBox.apply();
			
			animText.clearAllKeys();
			animText.Target = ScrollWindow.getWindowByName("Comment");
			animText.Speed = 5;
			animText.addRelativeKey(0.0f, false, new Vector2f(0.03f, 0.07f), new Vector2f(0.95f, 1f), Castle.cuiWindowAnimation.AnimationKey.MODE.NONE);
			animText.addRelativeKey(1.0f, true, new Vector2f(0.03f, 0.07f), new Vector2f(0.95f, 1f), Castle.cuiWindowAnimation.AnimationKey.MODE.NONE);
			animText.apply();
			scrollBoxShown = true;
		}	
	}

	public void ShowReviewLabel() {
		if (!ReviewBoxShown) {
			// The section grows from a 0.01 dot at the right edge, halfway down its own rectangle,
			// to its current relative position and size. For example, pos (0.5, 0.2) and size
			// (0.3, 0.1) start at (0.8, 0.25).
			animSection = new cuiStylerAnimation();
			animSection.clearAllKeys();
			animSection.Target = ReviewWindow;
			this.animSection.Speed = 5;
			animSection.addRelativeKey(0.0f, true, ReviewWindow.RelativePos + new Vector2f(ReviewWindow.RelativeSize.x, ReviewWindow.RelativeSize.y / 2), new Vector2f(0.01, 0.01), Castle.cuiWindowAnimation.AnimationKey.MODE.NONE);
			animSection.addRelativeKey(1.0f, true, ReviewWindow.RelativePos, ReviewWindow.RelativeSize, Castle.cuiWindowAnimation.AnimationKey.MODE.NONE);
			// When the grow animation ends, OnAnimEnd shows the label's Comment child, so the text
			// appears only after the box is full size.
			animSection.OnAnimationEnd += OnAnimEnd;
			animSection.apply();
			ReviewBoxShown = true;
		}
	}

	private void OnAnimEnd(cuiWindow sender = null) {
		sender.getWindowByName("Comment").Show = true;
	}
	
	private void OnTextFieldGrow(cuiWindow sender) {
		if (sender != null) {
			// lastSize records each container's previous relative size. An event with an unchanged
			// size returns early, and the first event for a container only records it before the
			// relayout.
			if (lastSize.ContainsKey(sender)) {
				if (lastSize[sender] == sender.RelativeSize) {
					return;
				}
				lastSize[sender] = sender.RelativeSize;
			}
			else {
				lastSize.Add(sender, sender.RelativeSize);
			}
			FillWindow.Show = false;

			int index = textAreas.IndexOf(sender.SubWindows[0].SubWindows[0] as cuiTextArea);
			if (index < 0) {
				return;
			}

			// Each later field is placed under the previous one at its y plus the previous field's
			// content height plus 5% of the parent height. For example, y 100, height 80 and
			// parent 600 give 100 + 80 + 30 = 210.
			for (int i = index + 1; i < textAreas.Count; i++) {
				Vector2i maximum = onChildResizeRecursive(fields[i-1]);
				fields[i].Pos = new Vector2i(fields[i-1].Pos.x, fields[i-1].Pos.y + maximum.y + (int)(fields[i].Parent.Size.y * 0.05f));
				if (i == textAreas.Count - 1){
					// After the last field is moved, the spacer sits directly under it with no
					// gap, which marks the bottom of the scroll content.
					spacer.Pos = new Vector2i(fields[fields.Length-1].Pos.x, fields[fields.Length-1].Pos.y + onChildResizeRecursive(fields[fields.Length-1]).y);
				}
			}
			// If the grown field is itself the last one, the loop does nothing, so only the spacer
			// is moved.
			if (index + 1 == textAreas.Count) {
				Vector2i maximum = onChildResizeRecursive(fields[fields.Length-1]);
				spacer.Pos = new Vector2i(fields[fields.Length-1].Pos.x, fields[fields.Length-1].Pos.y + maximum.y);
			}
		}
	}

	/// <summary>
	/// Returns the width and height of the box that encloses all descendants, using each window's
	/// Pos and Size values as reported. A window with no children gives (0, 0).
	/// </summary>
	Vector2i onChildResizeRecursive(cuiWindow field) {
		if (field.SubWindows.Count > 0) {
			Vector2i minimum = field.SubWindows[0].Pos;
			Vector2i maximum = field.SubWindows[0].Pos+field.SubWindows[0].Size;
			for (int i = 0; i < field.SubWindows.Count; i++) {
				if (minimum.x > field.SubWindows[i].Pos.x) {
					minimum.x = field.SubWindows[i].Pos.x;
				}
				if (minimum.y > field.SubWindows[i].Pos.y) {
					minimum.y = field.SubWindows[i].Pos.y;
				}
				if (maximum.x < field.SubWindows[i].Pos.x+field.SubWindows[i].Size.x) {
					maximum.x = field.SubWindows[i].Pos.x+field.SubWindows[i].Size.x;
				}
				if (maximum.y < field.SubWindows[i].Pos.y+field.SubWindows[i].Size.y) {
					maximum.y = field.SubWindows[i].Pos.y+field.SubWindows[i].Size.y;
				}
				// The helper widens the same min/max corners with grandchildren at every depth.
				onChildResizeRecursiveHelper(field.SubWindows[i], ref minimum, ref maximum);
			}
			// maximum minus minimum. For example, children at y 0 (height 40) and y 50 (height 30)
			// give 80 - 0 = 80.
			return maximum + -1 * minimum;
		}
		return new Vector2i(0, 0);
	}

	void onChildResizeRecursiveHelper(cuiWindow child, ref Vector2i upperLeft, ref Vector2i lowerRight) {
		if (child.SubWindows.Count > 0) {
			foreach (cuiWindow grandChild in child.SubWindows) {
				if (upperLeft.x > grandChild.Pos.x) {
					upperLeft.x = grandChild.Pos.x;
				}
				if (upperLeft.y > grandChild.Pos.y) {
					upperLeft.y = grandChild.Pos.y;
				}
				if (lowerRight.x < grandChild.Pos.x+grandChild.Size.x) {
					lowerRight.x = grandChild.Pos.x+grandChild.Size.x;
				}
				if (lowerRight.y < grandChild.Pos.y+grandChild.Size.y) {
					lowerRight.y = grandChild.Pos.y+grandChild.Size.y;
				}
				onChildResizeRecursiveHelper(grandChild, ref upperLeft, ref lowerRight);
			}
		}
	}
		
	/// <summary>
	/// Any text change hides the fill hint and refreshes the tracked height of the field last found
	/// focused.
	/// </summary>
	private void OnWriteResponse(string str) {
		charCounter++;
		if (charCounter >= 35) {
			charCounter = 0;
		}
		if (FillWindow.Show) {
			FillWindow.Show = false;
		}
		focusedSize = textAreas[_focusedTextAreaIndex].Size.y;
	}

	/// <summary>
	/// Stores the value and logs only when the height actually changes.
	/// </summary>
	int focusedSize {
		get {
			return _focusedSize;
		}
		set {
			if (value != _focusedSize) {
				Debug.Log("Focusing size is new");
				_focusedSize = value;
			}
		}
	}

	/// <summary>
	/// Every key event on a visible page updates submit visibility, hides the focused field's
	/// placeholder and, for any key, hides the fill hint.
	/// </summary>
	private void OnType(cuiKeyEvent ev) {
		if (TopWindow.Show) {
			int index = FocusedTextAreaIndex;
			if (ev.isKey(Keycode.BACKSPACE, cuiKeyEvent.KeyState.DOWN)) {
			}
			ShowSubmit();
			HideHelp();
			if (ev.anyKey()) {
				FillWindow.Show = false;
			}
		}
	}

	/// <summary>
	/// The getter scans all fields and keeps the highest focused index. When none is focused, it
	/// returns the previous value.
	/// </summary>
	int FocusedTextAreaIndex {
		get {
			for (int i = 0; i < textAreas.Count; i++) {
				if (textAreas[i].Focused) {
					FocusedTextAreaIndex = i;
				}
			}
			return _focusedTextAreaIndex;
		}
		set {
			if (_focusedTextAreaIndex != value) {
				_focusedTextAreaIndex = value;
			}
		}
	}
	
	void HideHelp() {
		int index = FocusedTextAreaIndex;
		if (index >= 0 && helpTexts[index].Show) {
			helpTexts[index].Show = false;
		}
	}

	void ShowSubmit() {
		// Submit is hidden as soon as any field has fewer than 5 raw characters. Locked text
		// leaves the button as lockText set it.
		if (!lockText) {
			for (int i = 0; i < textAreas.Count; i++) {
			   if (textAreas[i].Text.RawValue.Length < 5) {
					submit.Show = false;
					return;
				}
			}
			submit.Show = true;
		}
	}
	
	/// <summary>
	/// Builds one block per field: the localized title from "CaseSummary.FieldN.Title", a colon,
	/// then the answer followed by a blank line.
	/// </summary>
	string combinedResponses {
		get {
			string answers = string.Empty;
			for (int i = 0; i < textAreas.Count; i++) {
				answers += dtManager.getDTManager().getTextValue("CaseSummary.Field" + (i + 1) + ".Title") + ":\n";
				answers += textAreas[i].Value + '\n' + '\n';
			}
			return answers;
		}
	}

	/// <summary>
	/// Locking makes every field read-only and hides submit; unlocking does the reverse.
	/// </summary>
	public bool lockText {
		get {
			return _lockText;
		}
		set {
			_lockText = value;

			for (int i = 0; i < textAreas.Count; i++){
				textAreas[i].ReadOnly = _lockText;
			}
			if (submit != null) {
				submit.Show = !_lockText;
			}
		}
	}

	/// <summary>
	/// The text is locked before Completed, so the answers cannot change after the page reports
	/// "CaseSummary.Page2".
	/// </summary>
	void OnSubmit(cuiButton sender) {
		lockText = true;
		Debug.Log(combinedResponses);
		Completed(this, "CaseSummary.Page2");
		MusicManager.playHUDFX(MusicManager.HUDFX.submitAnswer);
	}
}
