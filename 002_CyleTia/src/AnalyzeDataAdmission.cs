using UnityEngine;
using System.Xml.Serialization;

using Castle;
using Castle.Generics;
using Castle.Utilities;
using CyleTia;

public class AnalyzeDataAdmission : AnalyzeDataController {
    SimpleMainThreadTimer showRadioTut;

    cuiWindow tutRadios;
    cuiWindow tutCheckAnswers;
    cuiWindow tutTryAgain;

    cuiScrollingWindow scrollingWinodw;
    public bool ShowedCheckTutorialOnce = false;

    public AnalyzeDataAdmission() {
    }

    /// <summary>
    /// Checks answers against keys "AnalyzeDataAdmission.CorrectRadio0" to "…3".
    /// </summary>
    public override void start() {
        this.showBackground = true;
        answersDtText = "AnalyzeDataAdmission.CorrectRadio";
        // The tutorial timer restarts each time the page is shown and stops on the first radio
        // click.
        showRadioTut = new SimpleMainThreadTimer(10000, OnTutTimer);
        tutRadios = TopWindow.getWindowByName("MeasureLabel");
        tutCheckAnswers = TopWindow.getWindowByName("CheckLabel");
        tutTryAgain = TopWindow.getWindowByName("ReviewLabel");
        TopWindow.OnShowEvent += OnShow;
        base.start();
    }

    void OnShow(cuiWindow sender, bool show) {
        if (show) {
            showRadioTut.start();
        } else {
            showRadioTut.stop();
        }
    }

    protected override void OnClickRadio(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum) {
        base.OnClickRadio(sender, button, buttonNum);
        showRadioTut.stop();
    }

    void OnScrollTimer() {
    }

    void OnTutTimer() {
    }

    protected override void ShowCheckAnswersButton(bool show) {
        base.ShowCheckAnswersButton(show);
        if (show && ShowedCheckTutorialOnce == false) {
            ShowedCheckTutorialOnce = true;
        }
    }

    public int numCorrect {
        get { return correct; }
        set { correct = value; }
    }

    protected override void CheckAnswersClick(cuiWindow sender) {
        base.CheckAnswersClick(sender);
    }

    protected override void OnAllCorrect() {
        base.OnAllCorrect();

        // Moves to the diagnosis page only once every answer is correct.
        Completed(this, "Diagnosis.Page1");
    }
}
