using UnityEngine;
using System.Xml.Serialization;

using Castle;
using Castle.Generics;
using CyleTia;
using Castle.Utilities;


public class AnalyzePostTreatmentController : AnalyzeDataController {

    public AnalyzePostTreatmentController() {
    }

    public override void start() {
        showBackground = true;
        // Checks answers against the post-treatment keys and, after a perfect score, moves on to
        // the treatment summary.
        answersDtText = "AnalyzeDataPostTreatment.CorrectRadio";
        base.start();
    }

    protected override void OnAllCorrect() {
        base.OnAllCorrect();
        Completed(this, "TreatmentSummary.Page2");
    }

    public int numCorrect {
        get { return correct; }
        set { correct = value; }
    }
}
