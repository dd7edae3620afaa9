/*
 * Brain tissue popup that is started with the window to wire and routes a click on any button
 * under it to onTakeMeasurement. The clicked button is passed as the sender, so listeners can
 * distinguish the tissue readings. The title is kept in the shared "Title" text entry, and
 * MeasurementPool holds a value set by its owner.
 */
using CyleTia;
using Castle;
using static Castle.Defines;
using Castle.Generics;
using System.Collections.Generic;
using UnityEngine;

public class DataCollectionPopUpController_BrainTissue : PageUIModel, DataCollectionPopUpInterface
{
    private DataCollectionSimController.measType measurementPool;
    public event OnButtonEvent onTakeMeasurement;

    public DataCollectionPopUpController_BrainTissue()
    {
    }

    public void start (cuiWindow TopWindow)
    {
        loadUI (TopWindow);
    }

    /// <summary>
    /// Returns null here, so buttons are found only through the window given to start.
    /// </summary>
    public cuiWindow TopWindow
    {
        get
        {
            return null;
        }
    }
    private void loadUI(cuiWindow TopWindow)
    {
        List<cuiButton> lb = TopWindow.getAllSubWindowsByType<cuiButton>();
        foreach (cuiButton b in lb)
        {
            b.onClickDelegate += this.buttonClickHandler;
        }
    }

    private void buttonClickHandler(cuiButton sender)
    {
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
