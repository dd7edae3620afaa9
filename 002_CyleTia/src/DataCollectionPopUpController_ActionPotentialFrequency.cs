/*
 * Action potential frequency popup whose start receives the window to wire instead of reading one
 * from its own TopWindow. Every button found under that window raises onTakeMeasurement with
 * itself as the sender. The title uses the shared "Title" text entry, and the measurement pool is
 * a plain stored value.
 */
using CyleTia;
using Castle;
using static Castle.Defines;
using Castle.Generics;
using System.Collections.Generic;
using UnityEngine;

public class DataCollectionPopUpController_ActionPotentialFrequency : PageUIModel, DataCollectionPopUpInterface
{
    private DataCollectionSimController.measType measurementPool;
    public event OnButtonEvent onTakeMeasurement;

    public DataCollectionPopUpController_ActionPotentialFrequency()
    {
    }

    public void start (cuiWindow TopWindow)
    {
        loadUI (TopWindow);
    }

    /// <summary>
    /// Inside this class, TopWindow resolves to this getter, which returns null; that is why start
    /// and loadUI work only on the window passed in.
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
