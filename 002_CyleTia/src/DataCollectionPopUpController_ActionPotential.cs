/*
 * Action potential popup page that raises onTakeMeasurement for any button click under its window.
 * Before subscribing, it prefixes each button's name with the window name, so senders from this
 * popup can be told apart from identically named buttons elsewhere. Its title and measurement pool
 * work like those of the other popups.
 */
using CyleTia;
using Castle;
using static Castle.Defines;
using Castle.Generics;
using System.Collections.Generic;
using UnityEngine;

public class DataCollectionPopUpController_ActionPotential : PageUIModel, DataCollectionPopUpInterface
{
    private DataCollectionSimController.measType measurementPool;
    public event OnButtonEvent onTakeMeasurement;

    public DataCollectionPopUpController_ActionPotential()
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
            // A button named "Go" under a window named "AP" becomes "AP:Go". Running loadUI again
            // adds the prefix again.
            b.Name = TopWindow.Name + ":" + b.Name;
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
