/*
 * Runs a page of five buttons that open either an enlarged image or one of two videos. loadUI
 * finds the child windows by name, hooks buttons 1 to 5 to bigImageClick, writes yesterday's date
 * into a localized text and shows button 1's image. bigImageClick sends buttons "4" and "5" to
 * ShowVideo and every other button to ShowImage. Each path shows one panel, hides the other and
 * sets the panel title from a key built from the button name.
 */
using Castle.Utilities;
using UnityEngine;
using Castle;

public class SymptomsController : PageUIModel {
    private SimpleMainThreadTimer endTimer;

    private cuiButton B1;

    [System.Xml.Serialization.XmlIgnore]
    protected cuiTexturedWindow bigImageWindow;
    protected cuiWindow bigVideoPanel;
    protected cuiWindow bigImagePanel;

    private cuiMovieTexturedWindow movieWindow_1;
    private cuiMovieTexturedWindow movieWindow_2;

    private dtTextInterface date;
    private cuiLabel bigPicDate;
    private cuiLabel bigVideoDate;

    public override void start() {
        loadUI();
    }

    protected void loadUI() {
        // The null check makes loadUI run its setup once, so a repeated start does not subscribe
        // bigImageClick to the buttons a second time.
        if (bigImagePanel == null) {
            // all the image overlays
            bigImagePanel = TopWindow.getWindowByName("PatientPic");
            bigVideoPanel = TopWindow.getWindowByName("PatientVideo");
            bigImageWindow = (cuiTexturedWindow)bigImagePanel.getWindowByName("BackgroundImage");

            // all the buttons
            B1 = (cuiButton)TopWindow.getWindowByName("1");
            // B1 is kept as a field because its image is the default shown after loading and
            // whenever the page is shown.
            B1.onClickDelegate += bigImageClick;

            cuiButton B2 = (cuiButton)TopWindow.getWindowByName("2");
            B2.onClickDelegate += bigImageClick;

            cuiButton B3 = (cuiButton)TopWindow.getWindowByName("3");
            B3.onClickDelegate += bigImageClick;

            cuiButton B4 = (cuiButton)TopWindow.getWindowByName("4");
            B4.onClickDelegate += bigImageClick;

            cuiButton B5 = (cuiButton)TopWindow.getWindowByName("5");
            B5.onClickDelegate += bigImageClick;

            // the labels
            bigPicDate = bigImagePanel.getWindowByName("Title") as cuiLabel;
            bigVideoDate = bigVideoPanel.getWindowByName("Title") as cuiLabel;

            // the videos
            movieWindow_1 = bigVideoPanel.getWindowByName("Video_1") as cuiMovieTexturedWindow;
            movieWindow_2 = bigVideoPanel.getWindowByName("Video_2") as cuiMovieTexturedWindow;

            // setting date
            date = dtManager.getDTManager().getText("Symptoms.Date", true);
            // AddDays(-1) moves back across month and year boundaries.
            System.DateTime yesterday = System.DateTime.Today.AddDays(-1);
            // Month and Day are integers, so the text is month/day/year with no zero padding,
            // whatever the current culture.
            string adjustedDate = yesterday.Month + "/" + yesterday.Day;
            adjustedDate += "/" + yesterday.Year;
            date.RawValue = adjustedDate;

            ShowImage(B1);
        }
    }

    /// <summary>
    /// Showing the page starts the timer and resets the view to the first image; hiding it stops
    /// the timer only while TopWindow exists.
    /// </summary>
    void OnShow(cuiWindow sender, bool show) {
        if (show) {
            endTimer.start();
            ShowImage(B1);
        } else if (TopWindow != null) {
            endTimer.stop();
        }
    }

    protected virtual void bigImageClick(cuiWindow sender) {
        if (sender.Name != "5" && sender.Name != "4") {
            ShowImage(sender);
        } else {
            ShowVideo(sender.Name);
        }
    }

    private void ShowImage(cuiWindow sender) {
        // The clicked button's own BackgroundImage texture path is reused as the source for the
        // enlarged image.
        cuiTexturedWindow image = (cuiTexturedWindow)sender.getWindowByName("BackgroundImage");

        bigVideoPanel.Show = false;
        bigImagePanel.Show = true;

        // Both movies are stopped so neither keeps playing behind the image panel.
        movieWindow_1.stop("");
        movieWindow_2.stop("");

        bigImageWindow.setResourcePath(image.TexturePath);
        // For sender "2" the key is "Symptoms.ImagePanel.Label2".
        bigPicDate.Text = dtManager.getDTManager().getText("Symptoms.ImagePanel.Label" + sender.Name, true);
    }

    private void ShowVideo(string num) {
        // "5" plays Video_2 and "4" plays Video_1, stopping the other one first; any other value
        // changes nothing.
        if (num == "5") {
            bigVideoPanel.Show = true;
            bigImagePanel.Show = false;
            movieWindow_1.Show = false;
            movieWindow_2.Show = true;
            movieWindow_1.stop("");
            movieWindow_2.play("");
            bigVideoDate.Text = dtManager.getDTManager().getText("Symptoms.ImagePanel.Label" + num, true);
        } else if (num == "4") {
            bigVideoPanel.Show = true;
            bigImagePanel.Show = false;
            movieWindow_1.Show = true;
            movieWindow_2.Show = false;
            movieWindow_2.stop("");
            movieWindow_1.play("");
            bigVideoDate.Text = dtManager.getDTManager().getText("Symptoms.ImagePanel.Label" + num, true);
        }
    }

    private void CompletePage() {
        if (TopWindow.Show) {
        }
        Completed(this, "Manual");
    }
}
