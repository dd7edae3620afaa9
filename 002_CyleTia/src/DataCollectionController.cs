/*
 * Drives a data collection page in which a simulation controller moves a camera between three
 * sites (synapse, post-synapse and brain tissue), each with its own popup. start builds that
 * controller once, binds the three popups and the HUD graph by their paths, and subscribes to its
 * arrival, autopilot, measurement and done events. Autopilot events record the current
 * destination. Measurement events use that destination to set the matching measured flags, lock or
 * unlock the autopilot buttons, and fire the tutorial event for the next unmeasured site. The
 * active panel is pushed to the data graph, and the camera is animated there once the simulation
 * is ready.
 */
using System.Xml.Serialization;
using Castle;
using Castle.Layouts;
using CyleTia;
using Castle.Generics;
using UnityEngine;

public class DataCollectionController : PageUIModel
{
    /// <summary>
    /// Last autopilot target. OnTakeMeasurement reads this, not the measurement message, to decide
    /// which site was measured.
    /// </summary>
    private string destination;

    public ObjectPath HudUIWidgetPath = new ObjectPath();
    public ObjectPath SynapticPopupWidgetPath = new ObjectPath();
    public ObjectPath PostSynPopupWidgetPath = new ObjectPath();
    public ObjectPath TissuePopupWidgetPath = new ObjectPath();
    //dtAlias text factories
    public dtTextAlias SynapticMeasurementText = new dtTextAlias();
    public dtTextAlias PotentialsMeasurementText = new dtTextAlias();
    public dtTextAlias TerminalsMeasurementText = new dtTextAlias();
    public dtTextAlias TissueDopamineMeasurementText = new dtTextAlias();

    /// <summary>
    /// Progress flags. The tissue site counts as done only when both the terminals and dopamine
    /// flags are true.
    /// </summary>
    public bool measuredSyn;
    public bool measuredPostSyn;
    public bool measuredTerminals;
    public bool measuredDopamine;

    /// <summary>
    /// Excluded from XML serialization, so it is rebuilt by start rather than restored.
    /// </summary>
    [XmlIgnore]
    public DataCollectionSimController simController;

    private bool _completed;



    public DataCollectionController()
    {
    }

    public override void start()
    {
        // The null check makes setup and event subscription happen once, even if start runs again.
        if (simController == null)
        {
            this.simController = new DataCollectionSimController();
            this.simController.isDone += this.OnDone;
            this.simController.start(TopWindow);
            // Popups are registered under the same site names that the autopilot and camera events
            // use.
            this.simController.InitializePopup("Synaptic",
				                               SynapticPopupWidgetPath.get<LayoutModel>().TopWindow);
            this.simController.InitializePopup("PostSyn",
				                               PostSynPopupWidgetPath.get<LayoutModel>().TopWindow);
            this.simController.InitializePopup("Tissue",
				                               TissuePopupWidgetPath.get<LayoutModel>().TopWindow);

            this.simController.dataGraph.start(HudUIWidgetPath.get<LayoutModel>().TopWindow);

            this.simController.OnCameraArrived += this.OnCameraArrived;
            this.simController.dataGraph.OnAutoPilotEvent += this.SimController_dataGraph_OnAutoPilotEvent;
            this.simController.takeMeasurement += this.OnTakeMeasurment;
        }

        this.loadDtText();
        // Reapplies any panel stored before the simulation existed, now that the setter can reach
        // the data graph and camera.
        ActivePanel = _activePanel;        
    }

    /// <summary>
    /// Records the destination and locks autopilot buttons while that site is unmeasured. For
    /// example, flying to Synaptic with measuredSyn false locks them. For Tissue they are locked
    /// only while neither tissue measurement has been taken.
    /// </summary>
    void SimController_dataGraph_OnAutoPilotEvent(DataCollectionDataGraphController sender, string message)
    {
        this.OnAutoPilotClick.fire();      
        destination = message;
        switch(destination)
        {
        case "Synaptic":
            simController.dataGraph.LockAutoPilotButtons(!measuredSyn);
            break;
        case "PostSyn":
            simController.dataGraph.LockAutoPilotButtons(!measuredPostSyn);
            break;
        case "Tissue":
            simController.dataGraph.LockAutoPilotButtons(!measuredTerminals && !measuredDopamine);
            break;
        }   
        _activePanel = destination;

    }

    /// <summary>
    /// Fires the tutorial event for the first unfinished site, in the order synapse, post-synapse,
    /// tissue. It does nothing once completed is true.
    /// </summary>
    private void ShowNavigateNextTutorial()
    {
        if (!completed)
        {
            if (!measuredSyn)
            {
                Debug.Log("NavigateSynapse.fire ()");
                this.NavigateSynapse.fire();
                return;
            }
            if (!measuredPostSyn)
            {
                Debug.Log("NavigatePostSynapse.fire ()");
                this.NavigatePostSynapse.fire();
                return;
            }
            if (!measuredTerminals || !measuredDopamine)
            {
                Debug.Log("NavigateBrainTissue.fire ()");
                this.NavigateBrainTissue.fire();
                return;
            }
        }
    }

    /// <summary>
    /// Plays the measurement sound, then records progress for the current destination. For Tissue,
    /// the message tells the two readings apart: after "Tissue.0" and then "Tissue.1", both flags
    /// are true, so the buttons unlock and the tutorial moves on.
    /// </summary>
    protected virtual void OnTakeMeasurment( string message )
    {
        MusicManager.playHUDFX(MusicManager.HUDFX.takeMeasurement);
        Debug.Log("Message: " + message);
        switch(destination)
        {
        case "Synaptic":
            this.measuredSyn = true;
            this.ShowNavigateNextTutorial();
            simController.dataGraph.LockAutoPilotButtons(!measuredSyn);
            break;
        case "PostSyn":
            this.measuredPostSyn = true;
            this.ShowNavigateNextTutorial();
            simController.dataGraph.LockAutoPilotButtons(!measuredPostSyn);
            break;
        case "Tissue":
            if (message == "Tissue.0")
            {
                this.measuredTerminals = true;
            }
            else if (message == "Tissue.1")
            {
                this.measuredDopamine = true;
            }
            if (this.measuredTerminals && this.measuredDopamine)
            {
                simController.dataGraph.LockAutoPilotButtons(false);
                this.ShowNavigateNextTutorial();
            }
            break;
        }
        
    }

    private void loadUI()
    {
        Debug.Log("loading UI for DataCollectionController");
    }

    /// <summary>
    /// Fires the arrival event for the site and stores it in the field directly, which avoids the
    /// ActivePanel setter and the camera animation it would start.
    /// </summary>
    private void OnCameraArrived( string location )
    {
        switch (location)
        {
        case "Synaptic":
            this.ArrivedSynaptic.fire();
            break;
        case "PostSyn":
            this.ArrivedPostSynaptic.fire();
            break;
        case "Tissue":
            this.ArrivedTissue.fire();
            break;
        }
        _activePanel = location;
    }

    public virtual void loadDtText()
    {
    }

    public virtual void OnDone()
    {
        Debug.Log("DCC OnDone()");
        this._completed = true;
    }

    /// <summary>
    /// The getter returns _completed, which only OnDone sets. The setter only passes the value on
    /// to the data graph once the simulation exists.
    /// </summary>
    public bool completed
    {
        get
        {
            return this._completed;
        }
        set
        {
            if (simController != null)
            {
                simController.dataGraph.completed = value;			 
            }
        }
    }

    [Castle.Serialization.Attribute("EditorHide")]
    public ObservableEvent OnAutoPilotClick = new ObservableEvent();
    [Castle.Serialization.Attribute("EditorHide")]
    public ObservableEvent NavigateSynapse = new ObservableEvent();
    [Castle.Serialization.Attribute("EditorHide")]
    public ObservableEvent NavigatePostSynapse = new ObservableEvent();
    [Castle.Serialization.Attribute("EditorHide")]
    public ObservableEvent NavigateBrainTissue = new ObservableEvent();
    [Castle.Serialization.Attribute("EditorHide")]
    public ObservableEvent ArrivedSynaptic = new ObservableEvent();
    [Castle.Serialization.Attribute("EditorHide")]
    public ObservableEvent ArrivedPostSynaptic = new ObservableEvent();
    [Castle.Serialization.Attribute("EditorHide")]
    public ObservableEvent ArrivedTissue = new ObservableEvent();

    private string loc;

    private string _activePanel = string.Empty;
    /// <summary>
    /// Reads the panel from the data graph once started, and an empty string before that.
    /// </summary>
    [Castle.Serialization.Attribute("EditorHide")]
    public string ActivePanel
    {
        get
        {
            if (simController != null)
            {
                return simController.dataGraph.ActivePanel;
            }
            return string.Empty;
        }
        // The value is always stored; it reaches the data graph and camera only after start has
        // created the simulation controller.
        set
        {
            _activePanel = value;
            //if it has been started yet
            if (simController != null)
            {
                simController.dataGraph.ActivePanel = value;
                loc = value;

                AnimateTo();
            }
        }
    }

    /// <summary>
    /// If the simulation's heart is not ready yet, another attempt is scheduled for the next frame
    /// update. This repeats until the camera can be animated to loc.
    /// </summary>
    private void AnimateTo()
    {
        if (simController.heart != null)
        {
            simController.AnimateCameraTo(loc);
        } else
        {
            TopWindow.WindowManager.OnNextFrameUpdate += AnimateTo;
        }
    }

}
