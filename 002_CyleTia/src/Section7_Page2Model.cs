/*
 * Plays the camera animation whenever the page is shown and marks it complete on the first
 * showing.
 */
using UnityEngine;
using Castle;
using Castle.Units;
using Castle.Generics;
using Castle.Utilities;

public class Section7_Page2Model : SimPage {

    public Section7_Page2Model() { }

    protected override void OnShow(cuiWindow sender, bool show) {
        
        if(show) {
            CaseEnvironmentController.otherSingleton.cameraAnimator.Play("Base Layer.SynapticCleftToExciatory_P2");
            if(!Completed) {
                Completed = true;
            }
        } else {
            HighlightPool.HideAll();
        }
    }
}
