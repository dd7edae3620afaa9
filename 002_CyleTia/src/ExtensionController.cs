/*
 * Lets the student switch a pump animation between a normal and an abnormal state. loadUI finds
 * the PumpToxin object's Animator and the two buttons. Each button shows its own box label, hides
 * the other one and plays the matching Animator state. Each handler sets its own flag true just
 * before testing it, so the branch inside always runs.
 */
using UnityEngine;
using Castle;
using Castle.Generics;

public class ExtensionController : PageUIModel
{
	public delegate void ExtensionController_ButtonEvent( ExtensionController sender );

        private cuiWindow InteractiveArea;
        private cuiWindow PumpToxinView;
        private cuiWindow abnormalWindow;
        private cuiWindow normalWindow;
        private cuiWindow BoxLabelNormal;
        private cuiWindow BoxLabelAbnormal;
        private Animator DATAnimator;
        private cuiGameObjectWindow PumpToxin;

	private cuiButton normal;
	private cuiButton abnormal;
	private cuiButton check;

        private cuiWindow response;
        private dtTextInterface grade;
        private cuiRadioButtonTable choices;

	public event ExtensionController_ButtonEvent submitButtonEvent;

        /// <summary>
        /// After any click exactly one of these is true; before the first click both are false.
        /// </summary>
        private bool clickedNormal;
        private bool clickedAbnormal;
    
    //------------------------------------------------------------------------
    
	public override void start() {
		
		// Set before loadUI so the page opens with its background.
		showBackground = true;
		
        loadUI();
        
    }

    void loadUI() {

        InteractiveArea = TopWindow.getWindowByName("InteractiveArea");

        PumpToxinView = InteractiveArea.getWindowByName("PumpToxinView");

        PumpToxin = PumpToxinView.getWindowByName("PumpToxin") as cuiGameObjectWindow;
        DATAnimator = PumpToxin.UnityGameObject.GetComponent<Animator>();

        normalWindow = InteractiveArea.getWindowByName("PumpNormalButton");
        abnormalWindow = InteractiveArea.getWindowByName("PumpAbnormalButton");

        normal = normalWindow.getWindowByName("Button") as cuiButton;
        normal.onClickDelegate += OnNormal;
        abnormal = abnormalWindow.getWindowByName("Button") as cuiButton;
        abnormal.onClickDelegate += OnAbnormal;
        BoxLabelNormal = PumpToxinView.getWindowByName("BoxLabelNormal");
        BoxLabelAbnormal = PumpToxinView.getWindowByName("BoxLabelAbnormal");

        
    }

    void OnNormal(cuiButton sender){
        clickedNormal = true;
        clickedAbnormal = false;
        Debug.Log("OnNormal State Activated");

        if (clickedNormal) { 
            BoxLabelNormal.Show = true;
            BoxLabelAbnormal.Show = false;
            
                // Plays the state by its full path, including the "Base Layer." layer prefix.
                DATAnimator.Play("Base Layer.DAT_Transport");
                }
    }

    void OnAbnormal(cuiButton sender){
        clickedNormal = false;
        clickedAbnormal = true;
        Debug.Log("OnAbnormal State Activated");

        if (clickedAbnormal) {
            BoxLabelNormal.Show = false;
            BoxLabelAbnormal.Show = true;
           

                // Restarts from the inhibitor state even if the normal animation is still running.
                DATAnimator.Play("Base Layer.DAT_AddInhibitor");
                }
    }
    
    
}
