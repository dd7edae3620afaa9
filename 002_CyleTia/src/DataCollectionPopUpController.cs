/*
 * Generic measurement popup page. When started, it attaches one handler to every button under its
 * window, and any click raises onTakeMeasurement with the clicked button. The title is read and
 * written through the shared text manager under the key "Title". MeasurementPool only stores a
 * value for other code to read.
 */
using CyleTia;
using Castle;
using static Castle.Defines;
using Castle.Generics;
using System.Collections.Generic;
using UnityEngine;

public class DataCollectionPopUpController : PageUIModel, DataCollectionPopUpInterface
{
    private DataCollectionSimController.measType measurementPool;
    public event OnButtonEvent onTakeMeasurement;

    public DataCollectionPopUpController()
    {
    }

    public override void start()
    {
        loadUI();
    }



    private void loadUI()
    {
        List<cuiButton> lb = TopWindow.getAllSubWindowsByType<cuiButton>();
        foreach (cuiButton b in lb)
        {
            // Every button in the popup raises the same event, so listeners tell buttons apart by
            // the sender.
            b.onClickDelegate += this.buttonClickHandler;
        }
    }

    private void buttonClickHandler(cuiButton sender)
    {
        Debug.Log("popup: button clicked: " + sender.Name + "Message Text is: " + sender.MessageText.RawValue);
        if (onTakeMeasurement != null)
        {
            onTakeMeasurement(sender);
        }
    }
    /// <summary>
    /// Uses the fixed key "Title" through dtManager.getDTManager() rather than anything in this
    /// popup's window.
    /// </summary>
    public string PanelTitle
    {
        get
        {
            return (dtManager.getDTManager().getText("Title") as dtText).RawValue;
        }
        set
        {
            (dtManager.getDTManager().getText("Title") as dtText).RawValue = value;
        }
    }
    public DataCollectionSimController.measType MeasurementPool
    {
        get
        {
            return this.measurementPool;
        }
        set
        {
            this.measurementPool = value;
        }
    }
}
