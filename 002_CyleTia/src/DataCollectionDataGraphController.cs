using UnityEngine;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

using Castle;
using Castle.Generics;
using Castle.Units;

using UnityEngine.EventSystems;

/// <summary>
/// Keeps the measurement data tables and the three auto-pilot buttons in step, and raises
/// OnAutoPilotEvent when the learner picks a site.
/// </summary>
public class DataCollectionDataGraphController : BarGraphCommunicator {
    public delegate void AutoPilotEvent(DataCollectionDataGraphController sender, string message);
    public event AutoPilotEvent OnAutoPilotEvent;

    cuiRadioButtonTable autoPilotRadioButtons;
    Dictionary<cuiWindow, List<cuiLabel>> tableAreas = new Dictionary<cuiWindow, List<cuiLabel>>();
    cuiWindow activeTable;
    /// <summary>
    /// Sized for three auto-pilot buttons; loadUI fills one slot per radio button window, so a
    /// fourth button would run past the end of the array.
    /// </summary>
    cuiButton[] icons = new cuiButton[3];

    cuiRadioButton moveButton;
    cuiButton labelsButton;

    public DataCollectionSimController.measType measurementPool;

    string dtPrefix;

    public DataCollectionDataGraphController() {
    }

    public void start(cuiWindow TopWindow) {
        loadUI(TopWindow);
    }

    private void loadUI(cuiWindow TopWindow) {
        MoveButton = TopWindow.getWindowByName("MoveButton") as cuiRadioButton;
        LabelsButton = TopWindow.getWindowByName("LabelsButton") as cuiRadioButton;
        autoPilotRadioButtons = TopWindow.getWindowByName("AutoPilotRadioButtons") as cuiRadioButtonTable;

        // Each table window's Name is the key that ActivePanel and DtPrefix match against, so it
        // has to equal the radio button message text ("Synaptic", "PostSyn", "Tissue").
        cuiWindow table = TopWindow.getWindowByName("Synaptic");
        List<cuiLabel> labels = new List<cuiLabel>();
        labels.Add(table.getWindowByPath("DataTableBackground:DataTable:ContentWindow:Table2x2:Cell(1,1):Range:BulletLabel", false, false) as cuiLabel);
        tableAreas.Add(table, labels);

        table = TopWindow.getWindowByName("PostSyn");
        labels = new List<cuiLabel>();
        labels.Add(table.getWindowByPath("DataTableBackground:DataTable:ContentWindow:Table2x2:Cell(1,1):Range:BulletLabel", false, false) as cuiLabel);
        tableAreas.Add(table, labels);
        // Tissue has two data tables, so its label list holds two entries and its text keys end in
        // ".0" and ".1".
        table = TopWindow.getWindowByName("Tissue");
        labels = new List<cuiLabel>();
        labels.Add(table.getWindowByPath("DataTableBackground:DataTable:ContentWindow:Table2x2:Cell(1,1):Range:BulletLabel", false, false) as cuiLabel);
        labels.Add(table.getWindowByPath("DataTableBackground:DataTable2:ContentWindow:Table2x2:Cell(1,1):Range:BulletLabel", false, false) as cuiLabel);
        tableAreas.Add(table, labels);

        for (int i = 0; i < autoPilotRadioButtons.RadioButtonWindows.Count; i++) {
            icons[i] = ((cuiWindow)autoPilotRadioButtons.RadioButtonWindows[i]).getWindowByName("Icon") as cuiButton;
        }
        // Handlers are added, not replaced, so calling start twice would make every click fire
        // twice.
        MoveButton.onClickDelegate += ToggleMoveButtonOn;
        MoveButton.onReleaseDelegate += ToggleMoveButtonOff;
        LabelsButton.onClickDelegate += ToggleLabelsButtonOn;
        LabelsButton.onReleaseDelegate += ToggleLabelsButtonOff;
        autoPilotRadioButtons.onButtonEvent += AutoPilotRadioButtonEvent;
    }

    [XmlIgnore]
    public cuiRadioButton MoveButton {
        get { return moveButton; }
        set { moveButton = value; }
    }

    [XmlIgnore]
    public cuiButton LabelsButton {
        get { return labelsButton; }
        set { labelsButton = value; }
    }

    void AutoPilotRadioButtonEvent(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum) {
        for (int i = 0; i < icons.Length; i++) {
            icons[i].State = cuiButton.ButtonState.Normal;
        }
        // buttonNum indexes icons directly and must stay within the three slots.
        icons[buttonNum].State = cuiButton.ButtonState.Depressed;

        ActivePanel = button.MessageText.Value;
        if (OnAutoPilotEvent != null) {
            OnAutoPilotEvent(this, ActivePanel);
        }
    }

    /// <summary>
    /// Getting returns the radio group's current message, but setting only shows the matching table
    /// and highlights the matching button; it does not change the group's selection.
    /// </summary>
    public string ActivePanel {
        get {
            return autoPilotRadioButtons.CurrentMessage;
        }
        set {
            foreach (cuiWindow table in tableAreas.Keys) {
                // Every table whose name does not match is hidden, so a value that matches none
                // hides them all and leaves activeTable as it was.
                table.Show = table.Name == value;
                if (table.Name == value) {
                    activeTable = table;
                }
            }

            for (int i = 0; i < autoPilotRadioButtons.RadioButtonWindows.Count; i++) {
                cuiRadioButton button = autoPilotRadioButtons.getButton(i);
                if (button.MessageText.Value == value) {
                    button.State = cuiButton.ButtonState.Hover;
                }
                else {
                    button.State = cuiButton.ButtonState.Normal;
                }
                if (button.MessageText.Value == value) {
                    continue;
                }
            }
        }
    }

    public void EndBarGraph() {
    }

    public DataCollectionSimController.measType MeasurementPool {
        get { return measurementPool; }
        set {
            measurementPool = value;
        }
    }

    cuiLabel getLabel(cuiWindow parent) {
        cuiLabel label = parent.getSubWindowByName("BulletLabel") as cuiLabel;
        return label;
    }

    /// <summary>
    /// Setting this rebinds every table label to text keyed prefix.table.index, for example
    /// "AdmissionDataCollection.Tissue.1", so the prefix must be set after loadUI.
    /// </summary>
    public string DtPrefix {
        get { return dtPrefix; }
        set {
            dtPrefix = value;
            foreach (KeyValuePair<cuiWindow, List<cuiLabel>> area in tableAreas) {
                foreach (cuiLabel label in area.Value) {
                    label.Text = dtManager.getDTManager().getText(dtPrefix + "." + area.Key.Name + "." + area.Value.IndexOf(label),true);
                }
            }
        }
    }

    /// <summary>
    /// messageText has the form table.index. The measured value is copied from messageText.pool
    /// (for example "Tissue.1.Admission") into the slot under the current prefix.
    /// </summary>
    public void RecordMeasurement(string messageText) {
        Debug.Log(messageText);
        dtTextInterface text = dtManager.getDTManager().getText(dtPrefix + "." + messageText, true);
        text.RawValue = dtManager.getDTManager().getText(messageText + "." + measurementPool.ToString(), true).RawValue;
    }

    private void HighlightCells(cuiWindow[] cells) {
    }

    private void HighlightCell(cuiWindow cell) {
    }

    private void FillCell(Table table, bool plasmaMem, Vector2i cellIndex) {
    }

    private void FillTable(Table table, bool plasmaMem) {
    }

    private void ClearTable(Table table) {
    }

    private void ChangeLabel(cuiLabel label, dtTextInterface text) {
        label.Text = text;
    }

    void ToggleMoveButtonOn(cuiButton sender) {
        Debug.Log("MoveButton: On");
    }

    void ToggleMoveButtonOff(cuiButton sender) {
        Debug.Log("MoveButton: Off");
    }

    void ToggleLabelsButtonOn(cuiButton sender) {
        Debug.Log("LabelsButton: On");
    }

    void ToggleLabelsButtonOff(cuiButton sender) {
        Debug.Log("LabelsButton: Off");
    }

    /// <summary>
    /// True only when every tracked label has text; one empty label keeps it false.
    /// </summary>
    [XmlIgnore]
    public bool completed {
        get {
            bool retval = true;
            foreach (KeyValuePair<cuiWindow, List<cuiLabel>> table in tableAreas) {
                foreach (cuiLabel label in table.Value) {
                    Debug.Log(label.Name + ": " + label.Text.RawValue);
                    if (label.Text.RawValue == string.Empty) {
                        retval = false;
                    } 
                }
            }
            return retval;
        }

        // Setting this to true refills all four slots from the current pool, so DtPrefix and
        // MeasurementPool must already be set.
        set {
            if (value == true) {
                Debug.Log("deserialize complete");
                RecordMeasurement("Synaptic.0");
                RecordMeasurement("PostSyn.0");
                RecordMeasurement("Tissue.0");
                RecordMeasurement("Tissue.1");
            }
        }
    }

    public void LockAutoPilotButtons(bool toLock) {
        autoPilotRadioButtons.ReadOnly = toLock;
    }
}
