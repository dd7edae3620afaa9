/*
 * Plays the Video window whenever the page is shown and, until complete, starts a timer created
 * with 5000 whose callback marks the page complete and moves to CaseSummary.Page3. Hiding the page
 * stops both the video and the timer. Once complete is true, showing the page again replays the
 * video without starting the timer.
 */
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Utilities;

public class PrognosisController : PageUIModel
{
	public delegate void PrognosisController_ButtonEvent( PrognosisController sender );

    private cuiButton play;
    private cuiMovieTexturedWindow movie;
    private SimpleMainThreadTimer timer;

    public bool complete = false;

    //------------------------------------------------------------------------
    
	public override void start() {

        showBackground = true;
		
        loadUI();
        
    }

    void loadUI() {

        TopWindow.OnShowEvent += OnShow;
        // Hidden right after subscribing so the show at the end fires OnShow and starts the video.
        TopWindow.Show = false;

        // The timer must exist before the Show below, because OnShow starts it without a null
        // check.
        timer = new SimpleMainThreadTimer(5000, OnTimer);

        movie = TopWindow.getWindowByName("Video") as cuiMovieTexturedWindow;
        TopWindow.Show = true;
    }

    void OnShow(cuiWindow sender, bool show)
    {
        if (show)
        {
            if (movie != null) movie.play(string.Empty);
            // complete is set only by OnTimer, so the timer runs again on each show until it has
            // fired once.
            if (!complete) timer.start();
        }
        else
        {
            if (movie != null) movie.stop(string.Empty);
            if (timer != null) timer.stop();
        }
    }

    private void OnTimer()
    {
        complete = true;
        Completed(this, "CaseSummary.Page3");
    }
   
    
}
