/*
 * Synapse popup that, unlike the other popups, is not a page model and only implements the popup
 * interface. It is started with the window to wire and subscribes to every button found under it.
 * Each click logs the button name and message text, then raises onTakeMeasurement with the button.
 * Its title and measurement pool follow the same pattern as the other popups.
 */
using CyleTia;
using Castle;
using static Castle.Defines;
using Castle.Generics;
using System.Collections.Generic;
using UnityEngine;

public class DataCollectionPopUpController_Synapse : DataCollectionPopUpInterface
{

    private DataCollectionSimController.measType measurementPool;
    public event OnButtonEvent onTakeMeasurement;

    public DataCollectionPopUpController_Synapse()
    {
    }

    public void start (cuiWindow TopWindow)
    {
        loadUI(TopWindow);
    }


    private void loadUI(cuiWindow TopWindow)
    {
        List<cuiButton> lb = TopWindow.getAllSubWindowsByType<cuiButton>();
        foreach (cuiButton b in lb)
        {
            b.onClickDelegate += this.buttonClickHandler;
        }
    }
    /// <summary>
    /// Always returns null; the wired window exists only as the parameter to start.
    /// </summary>
    public cuiWindow TopWindow
    {
        get
        {
            return null;
        }
    }
    /// <summary>
    /// The log reads sender.MessageText.RawValue, so each clicked button is expected to carry
    /// message text.
    /// </summary>
    private void buttonClickHandler(cuiButton sender)
    {
        Debug.Log("popup: button clicked: " + sender.Name + "Message Text is: " + sender.MessageText.RawValue);
        if (onTakeMeasurement != null)
        {
            onTakeMeasurement(sender);
        }
    }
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
