/*
 * Types the PatientHistory.Intro text into IntroLabel one character at a time from TopWindow's
 * update event. When the text is complete, it shows the video, patient info and timeline panels
 * and fires TextFinishedWriting. start looks up widgets only once and, while readText is true,
 * removes and re-adds the handler so repeated starts keep a single subscription. Setting completed
 * jumps straight to the full text, and CompletePage moves on to Symptoms.Page1.
 */
using UnityEngine;

using Castle;
using Castle.Generics;
using Castle.Utilities;

public class PatientHistoryController : PageUIModel
{
    private cuiMovieTexturedWindow movieWindow;
    private string readString;
    private cuiLabel introLabel;
    private cuiWindow historyPanel, timelinePanel;
    
    private SimpleMainThreadTimer endTimer, tutTimer;
    private bool readText = true;
    /// <summary>
    /// Seconds to wait between revealed characters.
    /// </summary>
    private float readTextSpeed = 0.05f;

    private bool _completed;
    /// <summary>
    /// Time gathered since the last character was added; it is reset on each step.
    /// </summary>
    private float textTime;

    private bool _showPanels;
    public ObservableEvent TextFinishedWriting = new ObservableEvent();

    public override void start()
    {
        if (introLabel == null)
        {
            readString = dtManager.getDTManager().getText("PatientHistory.Intro").RawValue;
            introLabel = TopWindow.getWindowByName("IntroLabel") as cuiLabel;
            movieWindow = TopWindow.getWindowByName("Video") as cuiMovieTexturedWindow;
            historyPanel = TopWindow.getWindowByName("PatientInfoPanel");
            timelinePanel = TopWindow.getWindowByName("TimeLinePanel");
        }

        if(readText)
        {
            TopWindow.OnUpdateEvent -= ReadTextAnimation;
            TopWindow.OnUpdateEvent += ReadTextAnimation;
        }
        // Reapplies saved panel visibility on every start.
        showPanels = _showPanels;
    }

    public bool completed
    {
        get { return _completed; }
        set
        {
            // Only true has an effect beyond storing the value: it stops further typing steps and
            // writes the full text.
            _completed = value;
            if (_completed)
            {
                readText = false;
                introLabel.Text.RawValue = readString;
            }
        }
    }

    /// <summary>
    /// On show, if the history panel is hidden, a timer created with 3000 calls ShowPanels; on
    /// hide, the video stops.
    /// </summary>
    void OnShow(cuiWindow sender, bool show) 
    {
        if (show)
        {
            if (!historyPanel.Show)
            {
                SimpleMainThreadTimer timer = new SimpleMainThreadTimer(3000, ShowPanels);
                timer.start();
            }
        }
        else
        {
            if (movieWindow != null) movieWindow.stop(string.Empty);
        }
    }

    void ReadTextAnimation()
    {
        textTime += Time.deltaTime;
        if (textTime >= readTextSpeed)
        {
            // Reveals one more character per readTextSpeed seconds (0.05 s, about 20 per second);
            // the else branch sets the full text with the last character.
            if (introLabel.Text.RawValue.Length + 1 < readString.Length)
            {
                // Remove(n) keeps the first n characters. A label "He" against "Hello" becomes
                // "Hel"; at "Hell", 5 < 5 fails and the else branch writes "Hello".
                introLabel.Text.RawValue = readString.Remove(introLabel.Text.RawValue.Length + 1);
                textTime = 0;
            }
            else
            {
                readText = false;
                introLabel.Text.RawValue = readString;
                showPanels = true;
                TopWindow.OnUpdateEvent -= ReadTextAnimation;
                TextFinishedWriting.fire();
            }
        }

    }


    void ShowPanels()
    {
        Debug.Log("show panels");
        // endTimer is started only if it has been set.
        if (endTimer != null) endTimer.start();
        showPanels = true;
    }

    public bool showPanels
    {
        get { return _showPanels; }
        set
        {
            // The three panels are changed only when the video window exists, and in that case the
            // other two panels are also expected to exist.
            _showPanels = value;
            if (movieWindow != null)
            {
                movieWindow.Show = _showPanels;
                historyPanel.Show = _showPanels;
                timelinePanel.Show = _showPanels;
            }
        }
    }

    private void CompletePage()
    {
        // Writes the full intro text before leaving the page.
        completed = true;
        if (TopWindow.Show) 
        {
        }
        Completed(this, "Symptoms.Page1");
    }
}
