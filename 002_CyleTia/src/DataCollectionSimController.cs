using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

using Castle;
using Castle.Generics;

/// <summary>
/// Owns the site pop-ups and the data graph, moves the camera for auto-pilot, and raises isDone
/// once every table is filled.
/// </summary>
public class DataCollectionSimController {

    public enum measType { Admission, PostTreatment };
    cuiWindow TopWindow;

    [XmlIgnore]
    public DataCollectionDataGraphController dataGraph;
    string dtPrefix;
    [XmlIgnore]
    public CaseEnvironmentController heart;
    DataCollectionSimController.measType measurementPool;

    public bool neverShown = true;

    protected Dictionary<string, DataCollectionPopUpInterface> popUps = new Dictionary<string, DataCollectionPopUpInterface>();

    public ObservableEvent<string> OnCameraArrived = new ObservableEvent<string>();

    string nextPopup = string.Empty;
    public delegate void Done();
    public event Done isDone;

    public DataCollectionSimController() {
    }

    public void start(cuiWindow TopWindow) {
        // The keys must match the auto-pilot message text and the data table names.
        popUps["Synaptic"] = (DataCollectionPopUpInterface)new DataCollectionPopUpController_Synapse();
        popUps["PostSyn"] = (DataCollectionPopUpInterface)new DataCollectionPopUpController_ActionPotentialFrequency();
        popUps["Tissue"] = (DataCollectionPopUpInterface)new DataCollectionPopUpController_BrainTissue();
        dataGraph = new DataCollectionDataGraphController();
        loadUI(TopWindow);
    }

    /// <summary>
    /// The key must be one of the three registered in start, or the dictionary lookup throws.
    /// </summary>
    public void InitializePopup(string key, cuiWindow TopWindow) {
        popUps[key].start(TopWindow);
    }

    void OnShow(cuiWindow sender, bool show) {
        if (show && neverShown) {
            neverShown = false;
            heart.ClearAnimatorBools();
            heart.cameraAnimator.Play("Base Layer.Cam_Idle");
        }
    }

    public string DtPrefix {
        get { return dtPrefix; }
        set {
            dtPrefix = value;
            // dataGraph exists only after start, so this setter fails if it runs before start.
            dataGraph.DtPrefix = value;
        }
    }

    public DataCollectionSimController.measType MeasurementPool {
        get { return measurementPool; }
        set {
            measurementPool = value;
            // Pushes the pool down so that the pop-ups and the graph read from the same
            // measurement set.
            foreach(DataCollectionPopUpInterface popUp in popUps.Values) {
                popUp.MeasurementPool = value;
            }
            dataGraph.MeasurementPool = value;
        }
    }

    private void loadUI(cuiWindow TopWindow) {
        this.TopWindow = TopWindow;
        foreach (DataCollectionPopUpInterface popUp in popUps.Values) {
            popUp.onTakeMeasurement += TakeMeasurement;
        }
        dataGraph.OnAutoPilotEvent += OnAutoPilotEvent;

        LoadEnv();
    }

    /// <summary>
    /// The environment may not exist yet, so this tries again on each following frame until the
    /// singleton appears.
    /// </summary>
    private void LoadEnv() {
        if (CaseEnvironmentController.singleton != null) {
            heart = CaseEnvironmentController.singleton;
        }
        else {
            TopWindow.WindowManager.OnNextFrameUpdate += LoadEnv;
        }
    }

    void OnAutoPilotEvent(DataCollectionDataGraphController sender, string message) {
        AnimateCameraTo(message);
        // Removing the handler before adding it keeps exactly one subscription when auto-pilot is
        // pressed again.
        heart.onAnimEvent -= CameraArrived;
        heart.onAnimEvent += CameraArrived;
        nextPopup = message;
    }

    public void AnimateCameraTo(string message) {
        switch (message) {
            case "Synaptic":
                heart.MoveCameraToLocation1();
                break;
            case "PostSyn":
                heart.MoveCameraToLocation2();
                break;
            case "Tissue":
                heart.MoveCameraToLocation3();
                break;
            default:
                // Any unknown site sends the camera back to the start position.
                heart.GoToStart();
                break;
        }
    }

    void CameraArrived(string location) {
        // Animation events for other locations are ignored, and the handler stays subscribed until
        // the target location arrives.
        if (location == nextPopup) {
            heart.onAnimEvent -= CameraArrived;
            OnCameraArrived.fire(location);
        }
    }

    public delegate void measButton(string button);
    public event measButton takeMeasurement;

    void TakeMeasurement(cuiButton sender) {
        Debug.Log("takeMeasurement with " + sender.Name + " and message text as: " + sender.MessageText.RawValue);
        dataGraph.RecordMeasurement(sender.MessageText.RawValue);

        if (takeMeasurement != null) {
            takeMeasurement(sender.MessageText.RawValue);
        }
        CheckDone();
    }

    /// <summary>
    /// Runs after every measurement, so isDone fires again on each measurement once the tables are
    /// complete.
    /// </summary>
    void CheckDone() {
        if (dataGraph.completed) {
            Debug.Log("IsDone!!!!");
            if (isDone != null) {
                isDone();
            }
        }
    }

    void OnOptions() {

    }

}
