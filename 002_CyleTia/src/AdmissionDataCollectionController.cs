using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

using Castle;
using Castle.Generics;
using Castle.Utilities;
using CyleTia;



/// <summary>
/// Admission stage of data collection, which reads admission values and then moves on to the next
/// page.
/// </summary>
public class AdmissionDataCollectionController : DataCollectionController {
    SimpleMainThreadTimer showNavigationTut;
    SimpleMainThreadTimer showPatientMuscleTut;

    private string destination;
    SimpleMainThreadTimer takeMeasurementTutTimer;
    SimpleMainThreadTimer finishMeasurementTutTimer;

    List<string> ionsCollected = new List<string>();

    public AdmissionDataCollectionController() {
    }

    public override void loadDtText() {
        base.loadDtText();
        // The prefix and pool choose which text keys this stage fills and reads.
        simController.DtPrefix = "AdmissionDataCollection";
        simController.MeasurementPool = DataCollectionSimController.measType.Admission;
    }

    public override void OnDone() {
        base.OnDone();
        HideAllTutorialWindows();
        StopAllTutorialTimers();
        Completed(this, "DataCollection.Page4");
    }

    void OnShow(cuiWindow sender, bool show) {
        if (show) {
            showPatientMuscleTut.start();
        } else {
            StopAllTutorialTimers();
            HideAllTutorialWindows();
            // Hiding the page also stops the environment controller.
            simController.heart.Stop();
        }
    }

    void OnShowPatientMuscleTimer() {
        if (TopWindow.Show) {
        }
    }

    void OnShowNavigationTutTimer() {
        if (TopWindow.Show) {
        }
    }

    void OnAutoPilot(DataCollectionDataGraphController sender, string message) {
        HideAllTutorialWindows();
        StopAllTutorialTimers();

        // Removing the handler before adding it avoids a duplicate subscription when the learner
        // picks sites again.
        simController.heart.onAnimEvent -= OnCameraArrivedEvent;
        simController.heart.onAnimEvent += OnCameraArrivedEvent;

        destination = message;
    }

    void OnCameraArrivedEvent(string s) {
        // Unsubscribes on the first animation event whatever its location, so the tutorial timer
        // starts only once per trip.
        simController.heart.onAnimEvent -= OnCameraArrivedEvent;
        switch (s) {
            case "Synaptic":
                break;
            case "PostSyn":
                break;

            case "Tissue":
                break;
        }

        takeMeasurementTutTimer.start();
    }

    void ChainTissueTutorialWindows(cuiWindow sender = null) {
    }

    void OnTakeMeasurementTutTimer() {
        if (TopWindow.Show) {
            switch (destination) {
                case "Synaptic":
                    break;

                case "PostSyn":
                    break;

                case "Tissue":
                    break;
            }
        }
    }

    void OnFinishTakeMeasurment() {
    }

    void HideAllTutorialWindows() {
    }

    void StopAllTutorialTimers() {
    }
}
