/*
 * Reuses the data-collection page for post-treatment measurements. loadDtText switches the shared
 * simController to the PostTreatmentDataCollection prefix and the PostTreatment measurement pool
 * after base setup. OnDone adds completion toward TreatmentSummary.Page1.
 */
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Utilities;

public class PostTreatmentDataCollectionController : DataCollectionController
{
    private SimpleMainThreadTimer showNavigationTut;

    public override void loadDtText()
    {
        base.loadDtText();


        simController.DtPrefix = "PostTreatmentDataCollection";
        simController.MeasurementPool = DataCollectionSimController.measType.PostTreatment;
    }

    /// <summary>
    /// Hiding the page stops the navigation timer if it exists and always stops
    /// simController.heart.
    /// </summary>
    void OnShow(cuiWindow sender, bool show)
    {
        if (show)
        {
            if (showNavigationTut != null) showNavigationTut.start();
        }
        else
        {
            if (showNavigationTut != null) showNavigationTut.stop();
            simController.heart.Stop();
        }
    }

    void OnShowNavigationTutTimer()
    {
    }

    void OnAutoPilot(DataCollectionDataGraphController sender, string message)
    {
    }

    public override void OnDone()
    {
        base.OnDone();
        Completed(this, "TreatmentSummary.Page1");

    }
}
