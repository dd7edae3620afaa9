/*
 * Runs a case-summary page where the learner writes answers into several text areas, restores
 * saved answers, and submits them as one metric. doneLoading turns the serialized window paths
 * into live windows, hooks edit, focus, key and scroll events, and anchors each field under the
 * previous answer container. The windows must be resolved there before start or OnShow run. Typing
 * is counted so that textAnswers is refreshed and serialized at intervals. Two timers animate
 * tutorial labels, each at most once per shown flag. Submitting locks the text, marks the page
 * completed, and sends every question with its answer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

using CyleTia;

using Castle;
using static Castle.Defines;
using Castle.Utilities;
using Castle.Units;
using Castle.Generics;
using Castle.Serialization;

using System.Xml;
using System.Xml.Serialization;


[System.Xml.Serialization.XmlTypeAttribute("CaseSummaryModel_v3")]
public class CaseSummaryModel_v3 : Page
{
    #region Serialize

    /// <summary>
    /// Resolved from SubmitButtonPath in doneLoading; if that fails, ShowSubmit looks up a window
    /// named "SubmitButton" instead.
    /// </summary>
    private cuiButton submit;

    /// <summary>
    /// tutTimer calls ShowFillLabel after 2000 ms and scrollTimer calls ShowReviewLabel after 5000
    /// ms; OnShow starts both when the page is shown and stops them when it is hidden.
    /// </summary>
    private SimpleMainThreadTimer tutTimer;
    private SimpleMainThreadTimer scrollTimer;

    /// <summary>
    /// animBox drives the label animations; each Show*Label call clears its keys and retargets it,
    /// so a later call replaces an animation still running.
    /// </summary>
    private cuiStylerAnimation      animBox;
    private cuiStylerAnimation      animText;
    private int typeYOrig;
    private int submitYOrig;
    
    private cuiScrollingWindow      scroller;

	/// <summary>
	/// These are public fields, so XML serialization keeps them; once one is true, the matching
	/// Show*Label call does nothing.
	/// </summary>
	[Castle.Serialization.Attribute("EditorHide", "", null)]
	public bool fillBoxShown = false;
	[Castle.Serialization.Attribute("EditorHide", "", null)]
	public bool reviewBoxShown = false;
	[Castle.Serialization.Attribute("EditorHide", "", null)]
	public bool scrollBoxShown = false;

    [System.Xml.Serialization.XmlIgnoreAttribute]
    public cuiWindow FillWindow;
    [System.Xml.Serialization.XmlIgnoreAttribute]
    public cuiWindow ScrollWindow;
    [System.Xml.Serialization.XmlIgnoreAttribute]
    public cuiWindow ReviewWindow;

    
    /// <summary>
    /// Serialized configuration, resolved in doneLoading. Index i in TextAreas, HelpTexts,
    /// ContextWindows, QuestionStrings and textAnswers all refer to the same question.
    /// </summary>
    public List<WindowPath> FieldWindows = new List<WindowPath>();
    public List<WindowPath> TextAreaContainers = new List<WindowPath>();
    public List<WindowPath> TextAreas = new List<WindowPath>();
    public List<WindowPath> HelpTexts = new List<WindowPath>();
    public List<WindowPath> ContextWindows = new List<WindowPath>();

    [System.Xml.Serialization.XmlArray("QuestionStrings")]
    [System.Xml.Serialization.XmlArrayItem("System.String", typeof(string))]
    public List<string> QuestionStrings = new List<string>();

    /// <summary>
    /// If this path is empty or does not resolve to a cuiScrollingWindow, the window named
    /// "ScrollContainer" is used.
    /// </summary>
    public WindowPath ScrollingWindowPath = new WindowPath();
    public WindowPath SubmitButtonPath = new WindowPath();

    /// <summary>
    /// Fired on every scroll-position change while the position is at or past the threshold, not
    /// just the first time.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute]
    public ObservableEvent OnScrolledDown = new ObservableEvent();

    /// <summary>
    /// Live windows resolved from the path lists. A path that fails in the text-area, container or
    /// help loops is skipped, so later entries move down one index.
    /// </summary>
    private List<cuiWindow> fields = new List<cuiWindow>();
    private List<cuiTextArea> textAreas = new List<cuiTextArea>();
    private List<cuiWindow> textAreaContainers = new List<cuiWindow>();
    private List<cuiWindow> helpTexts = new List<cuiWindow>();
    private List<cuiWindow> contextWindows = new List<cuiWindow>();

    #endregion

    #region Page

    
    public CaseSummaryModel_v3() : base("Case Summary", "Libraries/CaseStudy/Resources/Layouts/CaseSummary_v3.xml", "Libraries/CaseStudy/Resources/Text/CaseSummary_v3_MainText.xml", string.Empty)
	{
		UID = "CaseSummaryModel";
		showBackground = true;
	}
    /// <summary>
    /// The order matters: fields and textAreaContainers must be filled before setupStylers and
    /// setupScrollWindow_DummySubwindow read them, and lockText is applied last so that it reaches
    /// the resolved text areas and button.
    /// </summary>
    protected override void doneLoading()
    {
        TopWindow.onWindowShowEvent += OnShow;

        // Field windows are required: a bad path is rethrown with the path, message and stack
        // trace, while the other lists below swallow their failures.
        for (int i = 0; i < FieldWindows.Count; i++)
        {
            try
            {
                cuiWindow win = FieldWindows[i].resolve(WindowPathResolverDel);
                fields.Add(win);
            }
            catch(System.Exception err)
            {
                throw new System.Exception("CaseSummaryModel_v3 Exception - Invalid path as FieldWindowPath: " + FieldWindows[i].ToString() + "\n" + err.Message + "\n" + err.StackTrace);
            }
        }

        tutTimer = new SimpleMainThreadTimer(2000, ShowFillLabel);
        scrollTimer = new SimpleMainThreadTimer(5000, ShowReviewLabel);
        animBox = new cuiStylerAnimation();
        animBox.Speed = 5.0f;
        FillWindow = TopWindow.getWindowByName("FillLabel");
        ScrollWindow = TopWindow.getWindowByName("ScrollLabel");
        ReviewWindow = TopWindow.getWindowByName("ReviewSecLabel");
        scroller = ScrollingWindowPath.resolve(WindowPathResolverDel) as cuiScrollingWindow;
        if(scroller == null || ScrollingWindowPath.str == string.Empty)
        {
            scroller = TopWindow.getWindowByName("ScrollContainer") as cuiScrollingWindow;
        }
        if(scroller != null)
        {
            scroller.onScrollPosChange += UpdateScroll;
        }
        animText = new cuiStylerAnimation();
        animText.Speed = 5.0f;
        TopWindow.OnKeyEvent += OnType;

        // These three lists are rebuilt from scratch on each load.
        textAreas.Clear();
        helpTexts.Clear();
        textAreaContainers.Clear();
        for (int i = 0; i < TextAreas.Count; i++ )
        {
            try
            {
                cuiTextArea area = TextAreas[i].resolve(WindowPathResolverDel) as cuiTextArea;
                area.onTextEditDelegate += OnWriteResponse;
                area.OnParentEvent += OnTextFieldGrow;
                area.onWindowFocus += new OnWindowFocus(textArea_onWindowFocus);
                textAreas.Add(area);
                // A saved answer is restored only when textAnswers already has an entry for every
                // area added so far. Otherwise an empty slot is appended so SaveText can write
                // textAnswers[i]. With no saved answers and 3 areas, three empty strings are
                // appended.
                if (textAnswers.Count >= textAreas.Count && textAnswers.Count > 0)
                {
                    area.Text.RawValue = textAnswers[i];
                }
                else
                {
                    textAnswers.Add(string.Empty);
                }

                // Context windows are optional; only the first ContextWindows.Count areas get one.
                if (ContextWindows.Count > i && ContextWindows.Count > 0)
                {
                    area.ContextWindow = ContextWindows[i].resolve(WindowPathResolverDel);
                }

                // A page that was already submitted reopens read-only.
                if (isCompleted)
                {
                    area.ReadOnly = true;
                }
            }
            catch (System.Exception) { }
        }
        for (int i = 0; i < TextAreaContainers.Count; i++)
        {
            try
            {
                cuiWindow container = TextAreaContainers[i].resolve(WindowPathResolverDel);
                textAreaContainers.Add(container);
                Debug.Log("add TextAreaContainer" + TextAreaContainers[i].str);
            }
            catch (System.Exception) { }
        }
        for (int i = 0; i < HelpTexts.Count; i++)
        {
            try
            {
                helpTexts.Add(HelpTexts[i].resolve(WindowPathResolverDel));
                // A help hint stays hidden once the page is completed or the matching area already
                // holds restored text.
                if (isCompleted || textAreas[i].Text.RawValue != string.Empty)
                {
                    helpTexts[i].Show = false;
                }
            }
            catch (System.Exception) { }
        }
        try
        {
            submit = SubmitButtonPath.resolve(WindowPathResolverDel) as cuiButton;
            submit.onReleaseDelegate += OnSubmit;
            submit.onWindowShowEvent += debugShowSubmit;
        }
        catch (System.Exception) { }
        setupStylers();
        setupScrollWindow_DummySubwindow();

        lockText = lockText; //just to have the setter update
    }
    /// <summary>
    /// create anchor styler between adjacent backgrounds
    /// </summary>
    private void setupStylers()
    {
        // The loop starts at 1, so field 0 keeps its layout position. Field i is anchored under
        // container i-1: with 3 fields, field 1 goes under container 0 and field 2 under container
        // 1. A styler already named StylerSpaceName is reused and only its Source is reset.
        for (int i = 1; i < fields.Count; i++)
        {
            // set anchor to bottom of the previous text area container
            cuiStylerAnchorTo anchor = fields[i].getStylerByName(StylerSpaceName) as cuiStylerAnchorTo;
            if (anchor == null)
            {
                anchor = new cuiStylerAnchorTo();
                anchor.Horizontal = AlignmentHorizontal.LEFT;
                anchor.Vertical = AlignmentVertical.BOTTOM;
                anchor.RelativeOffset = new Vector2f(0.0f, -1.2f);
                anchor.Target = fields[i];
            }
            anchor.Source = textAreaContainers[i - 1];
            anchor.apply();
        }
    }
    //required for last spacing plugin adjacent to picture
    //could alternatively be included in TextFieldContainer3_0 but this would produce unused children in other layouts
    private const string StylerSpaceName = "CaseSummary_Spacing";
    /// <summary>
    /// This has the same value as StylerSpaceName.
    /// </summary>
    private const string ScrollWindow_DummySubwindowName = "CaseSummary_Spacing";
    /// <summary>
    /// Gets or creates a full-width padding window 0.01 high inside the scroller, then anchors it
    /// to the bottom of the last text-area container. This needs at least one container.
    /// </summary>
    private void setupScrollWindow_DummySubwindow()
    {
        cuiWindow bottompadding = scroller.getSubWindowByName(ScrollWindow_DummySubwindowName);
        if(bottompadding == null)
        {
            bottompadding = cuiWindow.makeWindow(scroller, ScrollWindow_DummySubwindowName);
            bottompadding.RelativePos_Width = new Vector2f(1.0f, 0.01f);
        }
        cuiStylerAnchorTo anchor = textAreaContainers[textAreaContainers.Count-1].getStylerByName(StylerSpaceName) as cuiStylerAnchorTo;
        if(anchor == null)
        {
            anchor = new cuiStylerAnchorTo();
            anchor.Horizontal = AlignmentHorizontal.LEFT;
            anchor.Vertical = AlignmentVertical.BOTTOM;
            anchor.RelativeOffset = new Vector2f(0.0f, 0.0f);
            anchor.Target = bottompadding;
        }
        anchor.Source = textAreaContainers[textAreaContainers.Count-1];
        anchor.apply();
    }

    private void debugShowSubmit(cuiWindow sender, bool show)
    {
        Debug.Log("submit button is shown: " + show);
    }
    /// <summary>
    /// Runs the show path directly, which starts both timers and refreshes the help and submit
    /// state, without waiting for TopWindow's show event.
    /// </summary>
    public override void start()
    {
        Debug.Log("starting case summary: top is Loaded: " + IsLoaded);
        Debug.Log("starting case summary: " + TopWindow.Name);

        OnShow(TopWindow, true);
    }
    /// <summary>
    /// Timers restart on every show, but each label still animates only once because of its shown
    /// flag; hiding the page also hides the fill and scroll labels.
    /// </summary>
    private void OnShow(cuiWindow sender, bool show)
    {
        Debug.Log("OnShow: " + sender.Name + ", show: " + show);
        if (show)
        {
            tutTimer.start();
            scrollTimer.start();
            HideHelpCheckAll();
            ShowSubmit();
        }
        else if (TopWindow != null)
        {
            if (FillWindow != null)
			{
				FillWindow.Show = false;
			}
			if (ScrollWindow != null)
			{
				ScrollWindow.Show = false;
			}
            tutTimer.stop();
            scrollTimer.stop();
        }
    }
    /// <summary>
    /// detect scroll down to end, hide label and fire event
    /// </summary>
    /// <param name="sender"></param>
    private void UpdateScroll(cuiWindow sender)
    {
        // Any vertical scroll position of 48 or more counts as scrolled down.
        if(scroller != null && scroller.ScrollPos.y >= 48)
        {
            if(ScrollWindow != null)
            {
                ScrollWindow.Show = false;
            }
            OnScrolledDown.fire();
        }
    }
    /// <summary>
    /// Grows the review label from a 0.01 by 0.01 box placed one label-width to the right of its
    /// position up to its layout position and size. Each call adds another OnAnimationEnd handler.
    /// </summary>
    public void ShowReviewLabel()
    {
        if (ReviewWindow != null && !reviewBoxShown)
        {
            animBox.clearAllKeys();
            animBox.Target = ReviewWindow;
            animBox.Speed = 5.0f;
            animBox.addRelativeKey(0.0f, true, ReviewWindow.RelativePos + new Vector2f(ReviewWindow.RelativeSize.x, 0.0f), new Vector2f(0.01, 0.01), cuiWindowAnimation.AnimationKey.MODE.NONE);
            animBox.addRelativeKey(1.0f, true, ReviewWindow.RelativePos, ReviewWindow.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.NONE);
            animBox.OnAnimationEnd += OnTutorialBoxAnimFinished;
            animBox.apply();
            reviewBoxShown = true;
        }
    }
    /// <summary>
    /// When the animation ends, the label's child window named "Comment" is shown.
    /// </summary>
    private void OnTutorialBoxAnimFinished(cuiWindow sender = null)
    {
        sender.getWindowByName("Comment").Show = true;
    }
    /// <summary>
    /// Same pattern as ShowReviewLabel, but the start key is computed from RelativeSize plus half
    /// its width and its full height. It runs once, from tutTimer.
    /// </summary>
    public void ShowFillLabel()
    {
        if (FillWindow != null && !fillBoxShown)
        {
            animBox.clearAllKeys();
            animBox.Target = FillWindow;
            animBox.Speed = 5.0f;
            animBox.addRelativeKey(0.0f, true, FillWindow.RelativeSize + new Vector2f(FillWindow.RelativeSize.x / 2.0f, FillWindow.RelativeSize.y), new Vector2f(0.01, 0.01), cuiWindowAnimation.AnimationKey.MODE.NONE);
            animBox.addRelativeKey(1.0f, true, FillWindow.RelativePos, FillWindow.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.NONE);
            animBox.OnAnimationEnd += OnTutorialBoxAnimFinished;
            animBox.apply();
            fillBoxShown = true;
        }
    }
    /// <summary>
    /// Grows the scroll label out of its centre point, RelativePos plus half of RelativeSize, up to
    /// its full layout size.
    /// </summary>
    public void ShowScrollLabel()
    {
        if (ScrollWindow != null && !scrollBoxShown)
        {
            animBox.clearAllKeys();
            animBox.Target = ScrollWindow;
            animBox.Speed = 5.0f;
            animBox.addRelativeKey(0.0f, true, ScrollWindow.RelativePos + new Vector2f(ScrollWindow.RelativeSize.x / 2.0f, ScrollWindow.RelativeSize.y / 2.0f), new Vector2f(0.01, 0.01), cuiWindowAnimation.AnimationKey.MODE.NONE);
            animBox.addRelativeKey(1.0f, true, ScrollWindow.RelativePos, ScrollWindow.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.NONE);
            animBox.OnAnimationEnd += OnTutorialBoxAnimFinished;
            animBox.apply();
            scrollBoxShown = true;
        }
    }
    /// <summary>
    /// Only a change in the last text area scrolls the view to the bottom (percent 0,1); any other
    /// sender gives an index that is not the last one.
    /// </summary>
    private void OnTextFieldGrow(cuiWindow sender)
    {
        if(sender!=null)
        {
            int index = textAreas.IndexOf((cuiTextArea)sender);
            if (index == textAreas.Count - 1)
            {
                scroller.scrollPercent(new Vector2f(0, 1));
            }
        }
    }

    /// <summary>
    /// Gaining focus after 30 or more edits saves the answers, serializes them and resets the
    /// count.
    /// </summary>
    private void textArea_onWindowFocus(cuiWindow sender, bool focused)
    {
        if (focused && charCounter >= 30)
        {
            charCounter = 0;
            SaveText();
            RequestSerialize();
        }
    }
    /// <summary>
    /// Returns the size of the box around every descendant's Pos and Size. For children at (0,0)
    /// size (10,5) and at (20,3) size (5,10), upperLeft is (0,0), lowerRight is (25,13) and the
    /// result is (25,13). A window with no children gives (0,0).
    /// </summary>
    private Vector2i onChildResizeRecursive(cuiWindow field)
    {
        if(field.SubWindows.Count > 0)
        {
            Vector2i upperLeft = field.SubWindows[0].Pos;
            Vector2i lowerRight = field.SubWindows[0].Pos + field.SubWindows[0].Size;
            for (int i = 0; i < field.SubWindows.Count; i++)
            {
                cuiWindow child = field.SubWindows[i];
                if (upperLeft.x > child.Pos.x)
                {
                    upperLeft.x = child.Pos.x;
                }
                if (upperLeft.y > child.Pos.y)
                {
                    upperLeft.y = child.Pos.y;
                }
                if (lowerRight.x < child.Pos.x + child.Size.x)
                {
                    lowerRight.x = child.Pos.x + child.Size.x;
                }
                if (lowerRight.y < child.Pos.y + child.Size.y)
                {
                    lowerRight.y = child.Pos.y + child.Size.y;
                }
                onChildResizeRecursiveHelper(child, ref upperLeft, ref lowerRight);
            }
            return lowerRight - upperLeft;
        }
        return new Vector2i(0, 0);
    }
    /// <summary>
    /// Folds every deeper descendant into the same bounds, depth first, through the ref parameters.
    /// </summary>
    private void onChildResizeRecursiveHelper(cuiWindow child, ref Vector2i upperLeft, ref Vector2i lowerRight)
    {
        if(child.SubWindows.Count > 0)
        {
            for (int i = 0; i < child.SubWindows.Count; i++)
            {
                cuiWindow subChild = child.SubWindows[i];
                if (upperLeft.x > subChild.Pos.x)
                {
                    upperLeft.x = subChild.Pos.x;
                }
                if (upperLeft.y > subChild.Pos.y)
                {
                    upperLeft.y = subChild.Pos.y;
                }
                if (lowerRight.x < subChild.Pos.x + subChild.Size.x)
                {
                    lowerRight.x = subChild.Pos.x + subChild.Size.x;
                }
                if (lowerRight.y < subChild.Pos.y + subChild.Size.y)
                {
                    lowerRight.y = subChild.Pos.y + subChild.Size.y;
                }
                onChildResizeRecursiveHelper(subChild, ref upperLeft, ref lowerRight);
            }
        }
    }
    /// <summary>
    /// Runs on each edit. charCounter feeds the save on focus change; charCounter2 starts a save
    /// plus metric only after more than 30 edits and while the connection queue holds fewer than 2
    /// packets. Otherwise it keeps counting and tries again on the next edit.
    /// </summary>
    private void OnWriteResponse(cuiTextControl sender, string str)
    {
        if (FillWindow != null && FillWindow.Show)
        {
            FillWindow.Show = false;
        }
        charCounter++;

        charCounter2++;
        //determine whether we have enough bandwidth, if so continually request the nodeValues to be set with the textArea text
        if (charCounter2 > 30 && CyviNia.inst != null && CyviNia.inst.sable != null && CyviNia.inst.sable.castleConnection != null && CyviNia.inst.sable.castleConnection.PacketQueueLength < 2)
        {
            SaveText();
            SendMetric();
            charCounter2 = 0;
        }
        // Storing the focused area's height lets the focusedSize setter notice that the field
        // grew.
        focusedSize = textAreas[_focusedTextAreaIndex].Size.y;

    }

    private int _focusedSize;
    /// <summary>
    /// Any height change, larger or smaller, calls OnTextFieldGrow before the new height is stored.
    /// </summary>
    private int focusedSize
    {
        get { return _focusedSize; }
        set
        {
            if (value != _focusedSize)
            {
                OnTextFieldGrow(textAreas[_focusedTextAreaIndex]);
                _focusedSize = value;
            }
        }
    }

    /// <summary>
    /// Reading FocusedTextAreaIndex can itself save and serialize if focus has moved. Tab moves
    /// focus forward and stops at the last area without wrapping.
    /// </summary>
    private void OnType(cuiKeyEvent ev)
    {
        if (TopWindow.Show)
        {
            int index = FocusedTextAreaIndex;
            if (ev.isKey(Keycode.TAB, cuiKeyEvent.KeyState.DOWN))
            {
                int target = index;
                if (index + 1 < textAreas.Count)
                {
                    target = index + 1;
                    textAreas[target].WindowManager.FocusedWindow = textAreas[target];
                }
            }
            ShowSubmit();
            HideHelp();
        }
    }

    private int _focusedTextAreaIndex;

    /// <summary>
    /// The getter scans every area and takes the last focused one. If none is focused it keeps the
    /// previous index. The setter saves and serializes only when the index changes, so switching
    /// areas keeps the answers stored.
    /// </summary>
    private int FocusedTextAreaIndex
    {
        get
        {
            for (int i = 0; i < textAreas.Count; i++)
            {
                if (textAreas[i].Focused)
                {
                    FocusedTextAreaIndex = i;
                }
            }
            return _focusedTextAreaIndex;
        }

        set
        {
            if (_focusedTextAreaIndex != value)
            {
                _focusedTextAreaIndex = value;
                SaveText();
                RequestSerialize();
            }
        }
    }

    /// <summary>
    /// Hides the hint of whichever area has focus once the user types.
    /// </summary>
    private void HideHelp()
    {
        int index = FocusedTextAreaIndex;
        if (index >= 0 && helpTexts.Count > index)
        {
            if (helpTexts[index].Show)
            {
                helpTexts[index].Show = false;
            }
        }
    }

    /// <summary>
    /// This needs textAreas to have at least helpTexts.Count entries; it checks Text.Value, where
    /// the other checks use RawValue.
    /// </summary>
    private void HideHelpCheckAll()
    {
        for (int i = 0; i < helpTexts.Count; i++)
        {
            if (textAreas[i].Text.Value != string.Empty)
            {
                helpTexts[i].Show = false;
            }
        }
    }

    /// <summary>
    /// While the page is unlocked, the button shows only if every area holds at least 5 raw
    /// characters; answers of 7 and 4 characters keep it hidden. With no areas it is shown. While
    /// locked, it is left as it is.
    /// </summary>
    private void ShowSubmit()
    {
        if(!lockText)
        {
            if (submit == null)
            {
                submit = TopWindow.getWindowByName("SubmitButton") as cuiButton;
            }
            foreach (cuiTextArea ta in textAreas)
            {
                if (ta.Text.RawValue.Length < 5)
                {
                    submit.Show = false;
                    return;
                }
            }

            submit.Show = true;
        }
    }

    /// <summary>
    /// Builds "Q1:\nA1\n\nQ2:\nA2\n\n", one heading per text area. A missing or null question
    /// string is logged and written as "NULL:".
    /// </summary>
    private string combinedResponses
    {
        get
        {
            string value = string.Empty;
            for(int i = 0 ; i < textAreas.Count ; i++)
            {
                if(i < QuestionStrings.Count && QuestionStrings[i] != null)
                {
                    value += QuestionStrings[i] + ":\n";
                }
                else
                {
                    Debug.LogError("Missing QuestionString definition. Index: " + i);
                    value += "NULL:\n";
                }
                
                value += textAreas[i].Value + "\n\n";
            }
            return value;
        }
    }
    /// <summary>
    /// Copies each area's Value into textAnswers by index; an index out of range is logged instead
    /// of thrown.
    /// </summary>
    private void SaveText()
    {
        Debug.Log("SAVE TEXT");
        for (int i = 0; i < textAreas.Count; i++)
        {
            try
            { 
                textAnswers[i] = textAreas[i].Value;
            }
            catch (System.Exception err)
            {
                Debug.LogError(err.ToString()); 

            }
        }
    }

    private bool _lockText;
	[Castle.Serialization.Attribute("EditorHide", "", null)]
    public bool lockText
    {
        get{ return _lockText; }
        set
        {
            _lockText = value;
            foreach (cuiTextArea ta in textAreas)
            {
                ta.ReadOnly = _lockText;
            }
            if(submit != null)
            {
                Debug.Log("lockText SubmitButton: " + submit.Show);
                submit.Show = !_lockText;
                Debug.Log("lockText SubmitButton done: " + submit.Show);
            }
        }
        
    } 
    /// <summary>
    /// The text is locked first so no edits come in, and isCompleted is set before the metric is
    /// sent and the state is serialized.
    /// </summary>
    private void OnSubmit(cuiButton sender)
    {
        if (ReviewWindow != null)
        {
            ReviewWindow.Show = false;
        }
        lockText = true;
        Debug.Log("CaseSummary OnSubmit " + metricUID + ":" + combinedResponses);
        isCompleted = true;
        SendMetric();
        SaveText();
        RequestSerialize();
    }

    /// <summary>
    /// Event id passed to cmManager by SendMetric.
    /// </summary>
    public string metricUID = string.Empty;

	[Castle.Serialization.Attribute("EditorHide", "", null)]
    public List<string> textAnswers = new List<string>();

    /// <summary>
    /// charCounter counts edits since the last save on focus; charCounter2 counts edits since the
    /// last throttled save.
    /// </summary>
    int charCounter = 0;
    int charCounter2 = 0;

    /// <summary>
    /// Each call sends the full combined text of every question and answer as a cumulative
    /// user-progress event.
    /// </summary>
    private void SendMetric()
    {
        cmManager.get().addEvent(metricUID,
            cmEvent.EventClass.USER_PROGRESS,
            cmEvent.EventPriority.MID,
            cmEvent.EventInstance.CUMULATIVE,
            "case summary ",
            combinedResponses
        );
    }

    
    public float TextFieldVerticalSpace_Percent = 0.05f;

    #endregion
}
