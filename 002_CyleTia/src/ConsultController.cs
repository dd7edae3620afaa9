/*
 * Runs a click-through consultation page in which the user picks one of three conditions with
 * radio buttons and then steps through a fixed sequence of patient animations, labels, movie clips
 * and synapse close-ups by pressing Continue. loadUI, called from start, looks up every window by
 * name, wires the buttons and show events, and starts a tutorial timer. Each radio handler clears
 * the view, records which condition is active and rewinds the step counter. onContinue then
 * redraws the stage for the current step and advances it. When the last step of each of the three
 * conditions has been reached, it fires the page's completion callback once.
 */
using System;
using System.Xml.Serialization;
using Castle;
using static Castle.Defines;
using Castle.Utilities;
using UnityEngine;
using Castle.Units;
using Castle.Generics;


/// <summary>
/// Every window, button and animator field stays null until start runs loadUI, so no handler may
/// run before that.
/// </summary>
public class ConsultController: PageUIModel
{
	private cuiLabel explanationPlaceholder;
	private cuiWindow ThreeChoices;
	private cuiWindow ButtonContentWindow;
	private cuiWindow ConditionMeas0;
	private cuiWindow ConditionMeas1;
	private cuiWindow ConditionMeas2;
	private cuiTexturedWindow SchizoPatientImage;
	private cuiTexturedWindow WilsonsPatientImage;
	private cuiTexturedWindow ParkinsonsPatientImage;
	private cuiGameObjectWindow PatientImage;
	private cuiTexturedWindow MagnifyObjectBackground;
	private cuiMovieTexturedWindow Video;
	private cuiGameObjectWindow MagnifyObject;
	private cuiGameObjectWindow MagnifySynapse;
	private cuiGameObjectWindow MovieLine1;
	private cuiGameObjectWindow MovieLine2;
	private cuiButton continueButton;
	private cuiButton replayButton;
	private Animator vesicle_Grp;
	private Animator PatientImageController;
	private cuiWindow MovieOutline;
	/// <summary>
	/// Fires ShowBrain 3000 ms after it is started. BrainOnShow starts and stops it as the
	/// WilsonsOne label window is shown or hidden.
	/// </summary>
	private SimpleMainThreadTimer scrollTimer;
	cuiStylerAnimation animBox;
	cuiStylerAnimation animText;
	
	private cuiGameObjectWindow PatientFrontView;
	private cuiGameObjectWindow PatientQuarterView;
	private cuiGameObjectWindow PatientProfileView;
	private cuiGameObjectWindow PatientProfileBrainView;
	
	private cuiButton Radio0;
	private cuiButton Radio1;
	private cuiButton Radio2;
	
	private cuiRadioButtonGroup RadioButtonGroup;
	
	private cuiWindow Labels;
	private cuiWindow CommentBox;
	
	private cuiWindow ParkinsonsZero;
	private cuiWindow ParkinsonsOne;
	private cuiWindow ParkinsonsTwo;
	private cuiWindow ParkinsonsThree;
	private cuiWindow ParkinsonsFour;
	private cuiWindow ParkinsonsFive;
	private cuiWindow ParkinsonsSix;
	
	
	private cuiWindow WilsonsZero;
	private cuiWindow WilsonsOne;
	private cuiWindow WilsonsTwo;
	private cuiWindow WilsonsThree;
	private cuiWindow WilsonsFour;
	private cuiWindow WilsonsFive;
	private cuiWindow WilsonsSix;
	private cuiWindow WilsonsSeven;
	
	private cuiWindow SchizoZero;
	private cuiWindow SchizoOne;
	private cuiWindow SchizoTwo;
	private cuiWindow SchizoThree;
	private cuiWindow SchizoFour;
	private cuiWindow SchizoFive;
	private cuiWindow SchizoSix;
	
	/// <summary>
	/// Records which walkthroughs have reached their final step. Index 0 is set by the Wilsons path
	/// (Radio0), 1 by the Schizo path (Radio1) and 2 by the Parkinsons path (Radio2). Only loadUI
	/// clears it, so progress survives replays and switching between conditions.
	/// </summary>
	private bool[] conditionMeasurements = new bool[3];
	
	
	
	
	/// <summary>
	/// Each radio handler sets exactly one of the three condition flags, and onContinue tests them
	/// in the order Wilsons, Parkinsons, Schizo. Before any selection all three are false, so every
	/// case of the switch does nothing.
	/// </summary>
	private bool clickedWilsons;
	private bool clickedParkinsons;
	private bool clickedSchizo;
	private bool clickedReplay;
	
	public event ConsultController_ButtonEvent submitButtonEvent;
	public delegate void ConsultController_ButtonEvent(ConsultController sender);
	
	SimpleMainThreadTimer tutTimer;
	
	
	public bool complete; //true when DataCollection completed and callback has been sent

	
	public ConsultController ()
	{
		
		
	}
	
	/// <summary>
	/// Turns on the page background and then builds the UI. All later handlers depend on the
	/// lookups made here.
	/// </summary>
	public override void start ()
	{
		showBackground = true;
		loadUI();
	}
	
	/// <summary>
	/// Windows are fetched by name with casts. A name that is missing or of the wrong type gives
	/// null (for the `as` casts) or an InvalidCastException (for the direct casts), and the later
	/// handlers would then fail on use.
	/// </summary>
	private void loadUI(){	
		scrollTimer = new SimpleMainThreadTimer(3000, new Castle.Generics.Delegate(ShowBrain));
		
		animBox = new cuiStylerAnimation();
		animBox.Speed = 5f;
		MagnifyObjectBackground = (cuiTexturedWindow)TopWindow.getWindowByName("MagnifyObjectBackground");
		
		PatientImage = (cuiGameObjectWindow)TopWindow.getWindowByName("PatientImage");
		
		Video = (cuiMovieTexturedWindow)TopWindow.getWindowByName("Video");
		
		MagnifyObject = (cuiGameObjectWindow)TopWindow.getWindowByName("MagnifyObject");
		
		MagnifySynapse = (cuiGameObjectWindow)TopWindow.getWindowByName("MagnifySynapse");
		
		MovieOutline = TopWindow.getWindowByName("MovieOutline");
		
		MovieLine1 = (cuiGameObjectWindow)TopWindow.getWindowByName("MovieLine1");
		MovieLine2 = (cuiGameObjectWindow)TopWindow.getWindowByName("MovieLine2");
		
		ThreeChoices = TopWindow.getWindowByName("ThreeChoices");
		
		explanationPlaceholder = TopWindow.getWindowByName("PinkLabel") as cuiLabel;
		
		continueButton = TopWindow.getWindowByName("ContinueButton") as cuiButton;
		// Continue drives onContinue, and Replay restarts the current condition from step 0. Both
		// receive the clicked button as sender.
		continueButton.onClickDelegate += new SenderDelegate<cuiButton>(this.onContinue);
		
		replayButton = TopWindow.getWindowByName("ReplayButton") as cuiButton;
		replayButton.onClickDelegate += new SenderDelegate<cuiButton>(this.Replay);
		
		
		// These Animators come from the Unity objects behind MagnifySynapse and PatientImage.
		// onContinue plays named states on them, so those windows must have been found above.
		vesicle_Grp = MagnifySynapse.UnityGameObject.GetComponent<Animator>();
		PatientImageController = PatientImage.UnityGameObject.GetComponent<Animator>();
		
		PatientFrontView = (cuiGameObjectWindow)TopWindow.getWindowByName("PatientFrontView");
		
		PatientQuarterView = (cuiGameObjectWindow) TopWindow.getWindowByName("PatientQuarterView");
		
		PatientProfileView = (cuiGameObjectWindow)TopWindow.getWindowByName("PatientProfileView");
		
		PatientProfileBrainView = (cuiGameObjectWindow)TopWindow.getWindowByName("PatientProfileBrainView");
		
		
		
		ConditionMeas0 = TopWindow.getWindowByName("ConditionMeas0");
		
		// Each radio button sits inside its own ConditionMeas window and is looked up there rather
		// than in TopWindow.
		Radio0 = ConditionMeas0.getWindowByName("Radio0") as cuiButton;
		Radio0.onClickDelegate += new SenderDelegate<cuiButton>(this.onWilsonsSelect); 
		
		ConditionMeas1 = TopWindow.getWindowByName("ConditionMeas1");
		Radio1 = ConditionMeas1.getWindowByName("Radio1") as cuiButton;
		Radio1.onClickDelegate += new SenderDelegate<cuiButton>(this.onSchizoSelect); 
		
		ConditionMeas2 = TopWindow.getWindowByName("ConditionMeas2");
		Radio2 = ConditionMeas2.getWindowByName("Radio2") as cuiButton; 
		Radio2.onClickDelegate += new SenderDelegate<cuiButton>(this.onParkinsonsSelect);
		
		Labels = TopWindow.getWindowByName("Labels");
		
		ParkinsonsZero = Labels.getWindowByName("Parkinsons.0");
		ParkinsonsOne = Labels.getWindowByName("Parkinsons.1");
		ParkinsonsTwo = Labels.getWindowByName("Parkinsons.2");
		ParkinsonsThree = Labels.getWindowByName("Parkinsons.3");
		ParkinsonsFour = Labels.getWindowByName("Parkinsons.4");
		ParkinsonsFive = Labels.getWindowByName("Parkinsons.5");
		ParkinsonsSix = Labels.getWindowByName("Parkinsons.6");
		
		
		WilsonsZero = Labels.getWindowByName("Wilsons.0");
		WilsonsOne = Labels.getWindowByName("Wilsons.1");
		WilsonsTwo = Labels.getWindowByName("Wilsons.2");
		WilsonsThree = Labels.getWindowByName("Wilsons.3");
		WilsonsFour = Labels.getWindowByName("Wilsons.4");
		WilsonsFive = Labels.getWindowByName("Wilsons.5");
		WilsonsSix = Labels.getWindowByName("Wilsons.6");
		WilsonsSeven = Labels.getWindowByName("Wilsons.7");
		
		SchizoZero = Labels.getWindowByName("Schizo.0");
		SchizoOne = Labels.getWindowByName("Schizo.1");
		SchizoTwo = Labels.getWindowByName("Schizo.2");
		SchizoThree = Labels.getWindowByName("Schizo.3");
		SchizoFour = Labels.getWindowByName("Schizo.4");
		SchizoFive = Labels.getWindowByName("Schizo.5");
		SchizoSix = Labels.getWindowByName("Schizo.6");
		
		// The array is already all false when created; this loop resets it explicitly each time
		// loadUI runs.
		for(int i=0; i<conditionMeasurements.Length; i++){
			conditionMeasurements[i]=false;
		}
		
		// ShowTut is scheduled 4000 ms after load. PageOnShow stops this timer if the page is
		// hidden first.
		tutTimer = new SimpleMainThreadTimer(4000, new Castle.Generics.Delegate(this.ShowTut));
		tutTimer.start();
	
		// Page visibility controls the tutorial timer, and WilsonsOne visibility controls the
		// brain-label scroll timer.
		TopWindow.OnShowEvent+= new OnWindowShow(PageOnShow); 
		WilsonsOne.OnShowEvent += new OnWindowShow(BrainOnShow);
		
		// All three condition choices are made visible at load, with no condition selected yet.
		ConditionMeas0.Show = true;
		ConditionMeas1.Show = true;
		ConditionMeas2.Show = true;
	}
	
	/// <summary>
	/// Handles the WilsonsOne show event and is also called directly with show false, which simply
	/// stops scrollTimer. The sender argument is not read.
	/// </summary>
	void BrainOnShow(cuiWindow sender, bool show){
		if (show) {
			scrollTimer.start();
		} else { 
			scrollTimer.stop();
		}
		
	}
	
	/// <summary>
	/// Only hiding the page matters here: it stops the tutorial timer so that ShowTut no longer
	/// fires for a page that is off screen.
	/// </summary>
	void PageOnShow(cuiWindow sender, bool show){
		if (show) {
		
		} else { 
			tutTimer.stop();
		}
	}
	
	void ShowTut(){
		if(!clickedWilsons && !clickedParkinsons && !clickedSchizo ){
			
			
		}
	}
	
	/// <summary>
	/// Public view of _step. onContinue reads and increments the backing field directly, so the two
	/// always agree.
	/// </summary>
	public int  step {
		get { return _step;}
		set { _step = value;}
	}
	private int _step = 0;
	
	/// <summary>
	/// Restarts the selected condition without re-selecting it. The clicked flags are left as they
	/// are, step is set to 0, and onContinue is called immediately, so case 0 is drawn at once and
	/// _step ends at 1.
	/// </summary>
	private void Replay(cuiButton sender){
		
		Debug.Log("Replay State Activated");
		ReplayShow = false;
		continueButton.Show = true;
		step = 0;
		resetAllDiseases();
		onContinue(sender);
	}
	
	/// <summary>
	/// Guards against replayButton being null. Reading gives false and writing is ignored until
	/// loadUI has found the button.
	/// </summary>
	public bool ReplayShow {
		get {
			return replayButton != null && replayButton.Show;
		}
		set {
			if (replayButton != null) replayButton.Show = value;
		}
	}
	
	/// <summary>
	/// Keeps the one-time label animation flag out of XmlSerializer output. Nothing shown resets
	/// it, so the grow animation runs at most once per controller.
	/// </summary>
	[XmlIgnore]
	public bool brainLabelBoxShown = false;
	
	/// <summary>
	/// The scroll timer callback. It only shows the brain label while the page itself is visible.
	/// </summary>
	void ShowBrain(){
		if(TopWindow.Show){
			ShowBrainLabel();
			
		}
	}
	
	/// <summary>
	/// Shows WilsonsOne and animates it between two relative keys, at time 0.0 and 1.0, with
	/// ease-in-out at speed 5. The second key's size-like vector (0.26, 0.19) is far larger than
	/// the first (0.01, 0.01), so the box grows out from a point.
	/// </summary>
	public void ShowBrainLabel(){
		if(!brainLabelBoxShown){
			WilsonsOne.Show = true;
			// Old keys are cleared before new ones are added, so repeated setup does not stack
			// keyframes onto the animation.
			animBox.clearAllKeys();
			animBox.Target = WilsonsOne;
			animBox.Speed = 5f;
			animBox.addRelativeKey(0.0f,true, new Vector2f(0.415,0.425), new Vector2f(0.01,0.01), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
				    					animBox.addRelativeKey(1.0f,true, new Vector2f(0.395,0.395), new Vector2f(0.26,0.19), cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
				    					animBox.apply();
			brainLabelBoxShown = true;
		}	
	}
	
	/// <summary>
	/// Selecting a condition clears everything on stage, hides the explanation label and shows the
	/// patient in the front-view idle pose. It rewinds step to 0 without drawing step 0; the first
	/// Continue press then runs case 0.
	/// </summary>
	private void onWilsonsSelect(cuiButton sender){
		resetAllDiseases();
		explanationPlaceholder.Show = false;
		Debug.Log("onWilsonsSelect State Activated");
		
		PatientImage.Show = true;
		PatientImageController.Play("Base Layer.Idle_FrontView");
		
		clickedWilsons = true;
		clickedSchizo = false;
		clickedParkinsons = false;
		continueButton.Show = true;
		step = 0;
		// The other two radio buttons are returned to Normal by hand, so at most one choice looks
		// selected.
		Radio1.State = Castle.cuiButton.ButtonState.Normal; 		
		Radio2.State = Castle.cuiButton.ButtonState.Normal; 
	}
	
	/// <summary>
	/// Same sequence as onWilsonsSelect, but it makes Schizo the active condition and resets Radio0
	/// and Radio2.
	/// </summary>
	private void onSchizoSelect(cuiButton sender){
		resetAllDiseases();
		explanationPlaceholder.Show = false;
		Debug.Log("onSchizoSelect State Activated");
		
		PatientImage.Show = true;
		PatientImageController.Play("Base Layer.Idle_FrontView");
		
		clickedWilsons = false;
		clickedSchizo = true;
		clickedParkinsons = false;
		continueButton.Show = true;
		step = 0;
	
		Radio0.State = Castle.cuiButton.ButtonState.Normal; 		
		Radio2.State = Castle.cuiButton.ButtonState.Normal; 
		
	}
	
	/// <summary>
	/// Same sequence as onWilsonsSelect, but it makes Parkinsons the active condition and resets
	/// Radio0 and Radio1.
	/// </summary>
	private void onParkinsonsSelect(cuiButton sender){
		resetAllDiseases();
		explanationPlaceholder.Show = false;
		Debug.Log("onParkinsonsSelect State Activated");
		
		PatientImage.Show = true;
		PatientImageController.Play("Base Layer.Idle_FrontView");
		
		clickedWilsons = false;
		clickedSchizo = false;
		clickedParkinsons = true;
		continueButton.Show = true;
		step = 0;
	
		Radio0.State = Castle.cuiButton.ButtonState.Normal; 		Radio1.State = Castle.cuiButton.ButtonState.Normal; 
		
	}
	
	/// <summary>
	/// Draws the stage for _step and then increments it. Each case rebuilds its view from scratch
	/// after resetAllDiseases, so only what that step sets stays visible. Wilsons runs cases 0 to
	/// 8, while Parkinsons and Schizo end at case 7. A step with no matching case still resets the
	/// view and advances the counter.
	/// </summary>
	private void onContinue(cuiButton sender){
		// Clearing first lets each case show only its own windows. The cost is that windows reset
		// does not touch, such as MagnifyObjectBackground, carry over between steps.
		resetAllDiseases();
		
		Debug.Log("onContinue "+_step);
		switch(_step)
		{
		// Step 0 is the introduction: front-view patient, the condition's first label, Continue
		// visible, and the replay, movie and magnifier backgrounds hidden.
		case 0:
			if(clickedWilsons){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_FrontView");
			// Hides the final label of the previous run. resetAllDiseases does not clear the last
			// Parkinsons (5–6) or Schizo (4–6) labels.
			WilsonsSeven.Show = false;
			WilsonsZero.Show = true;
			Debug.Log("WILSONS TEST");
			continueButton.Show = true;
			ReplayShow = false;
			MovieOutline.Show = false;
			Video.Show = false;
			// resetAllDiseases never hides this background. Once step 4 shows it, it stays up
			// until step 0 of a later run hides it here.
			MagnifyObjectBackground.Show = false;
			}
			
			else if(clickedParkinsons){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_FrontView");
			ParkinsonsSix.Show = false;
			ParkinsonsZero.Show = true;
			Debug.Log("PARKINSONS TEST");
			continueButton.Show = true;
			ReplayShow = false;
			Video.Show = false;
			MovieOutline.Show = false;
			MagnifyObjectBackground.Show = false;
			}
			
			else if(clickedSchizo){
			PatientImageController.Play("Base Layer.Idle_FrontView");
			PatientImage.Show = true;
			SchizoSix.Show = false;
			SchizoZero.Show = true;
			Debug.Log("SCHIZO TEST");
			continueButton.Show = true;
			ReplayShow = false;
			MovieOutline.Show = false;
			Video.Show = false;
			MagnifyObjectBackground.Show = false;
			}
		break;
		
		// Step 1 removes the intro label and plays the head-turn animation. It is the same for all
		// three conditions.
		case 1:
		if(clickedWilsons){
			WilsonsZero.Show = false;
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.PatientHeadTurn");
			Debug.Log("WILSONS.CLICKED2");
			
		}
		
		else if(clickedParkinsons){
			Debug.Log("Parkinsons.CLICKED2");
			ParkinsonsZero.Show = false;
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.PatientHeadTurn");
			
		}
		
		else if(clickedSchizo){
			SchizoZero.Show = false;
			Debug.Log("SCHIZO.CLICKED2");
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.PatientHeadTurn");
			
			
		}
	
		break;
		
		// Step 2 shows the first explanatory label and plays the reveal animation on the patient.
		// This reveal state is shared by all three conditions.
		case 2:
		if(clickedWilsons){
			WilsonsZero.Show = false;
			WilsonsOne.Show = true;
			// This keeps the brain-label scroll timer stopped even if showing WilsonsOne on the
			// line before started it through BrainOnShow. As a result, ShowBrainLabel is not
			// triggered from this step.
			BrainOnShow(WilsonsOne, false);
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.RevealSubstantiaNigra");
			Debug.Log("WILSONS.CLICKED2");
			
		}
		
		else if(clickedParkinsons){
			Debug.Log("Parkinsons.CLICKED2");
			ParkinsonsZero.Show = false;
			ParkinsonsOne.Show = true;
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.RevealSubstantiaNigra");
			
		}
		else if(clickedSchizo){
			SchizoZero.Show = false;
			SchizoOne.Show = true;
			Debug.Log("SCHIZO.CLICKED2");
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.RevealSubstantiaNigra");
			
		}
		break;
		
		
		// Step 3 switches the patient to the brain view and starts the movie. The stop, path
		// change and play sequence loads a fresh clip. All three branches set the same texture
		// path here.
		case 3:
		if(clickedWilsons){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			WilsonsOne.Show = false;
			WilsonsTwo.Show = true;
			MovieOutline.Show = true;
			Video.Show = true;
			Video.stop();
			Video.TexturePath= "ZENVERA/ZENVERA_Parkinsons_Normal";
			Video.play();
			MovieLine1.Show = true;
		}
		
		else if(clickedParkinsons){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			ParkinsonsOne.Show = false;
			ParkinsonsTwo.Show = true;
			Video.Show = true;
			Video.stop();
			Video.TexturePath= "ZENVERA/ZENVERA_Parkinsons_Normal";
			Video.play();
			MovieOutline.Show = true;
			MovieLine1.Show = true;
		}
		
		else if(clickedSchizo){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			SchizoOne.Show = false;
			SchizoTwo.Show = true;
			Video.Show = true;
			Video.stop();
			Video.TexturePath = "ZENVERA/ZENVERA_Parkinsons_Normal";
			Video.play();
			MovieOutline.Show = true;
			MovieLine1.Show = true;
		}
		break;
		
		// Step 4 adds the magnified synapse and its background and plays the shared VesicleGrp
		// state. Video.play() is called without changing the path, so the step-3 clip continues to
		// be used.
		case 4:
		if(clickedWilsons){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			WilsonsTwo.Show = false;
			WilsonsThree.Show = true;
			MagnifyObject.Show = true;
			MagnifySynapse.Show = true;
			vesicle_Grp.Play("Base Layer.VesicleGrp");
			Video.Show = true;
			Video.play();
			MovieOutline.Show = true;
			MagnifyObjectBackground.Show = true;
			MovieLine1.Show = true;
			MovieLine2.Show = true;
		}
	
		else if(clickedParkinsons){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			ParkinsonsTwo.Show = false;
			ParkinsonsThree.Show = true;
			MagnifyObject.Show = true;
			MagnifySynapse.Show = true;
			vesicle_Grp.Play("Base Layer.VesicleGrp");
			Video.Show = true;
			Video.play();
			MovieOutline.Show = true;
			MagnifyObjectBackground.Show = true;
			MovieLine1.Show = true;
			MovieLine2.Show = true;
		}
		
		else if(clickedSchizo){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			SchizoTwo.Show = false;
			SchizoThree.Show = true;
			MagnifyObject.Show = true;
			MagnifySynapse.Show = true;
			vesicle_Grp.Play("Base Layer.VesicleGrp");
			Video.Show = true;
			Video.play();
			MovieOutline.Show = true;
			MagnifyObjectBackground.Show = true;
			MovieLine1.Show = true;
			MovieLine2.Show = true;
		
		}
		break;
		
		// From step 5 the branches diverge. Wilsons and Schizo play their own vesicle states,
		// while Parkinsons keeps the vesicle animator as it was and swaps the movie to the Dying
		// clip instead.
		case 5:
		if(clickedWilsons){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			WilsonsThree.Show = false;
			WilsonsFour.Show = true;
			MagnifyObject.Show = true;
			MagnifySynapse.Show = true;
			vesicle_Grp.Play("Base Layer.Vesicle_WilsonsDisease");
			Video.Show = true;
			Video.play();
			MovieOutline.Show = true;
			MovieLine1.Show = true;
			MovieLine2.Show = true;
		}
	
		else if(clickedParkinsons){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			ParkinsonsThree.Show = false;
			ParkinsonsFour.Show = true;
			Video.Show = true;
			Video.stop();
			Video.TexturePath = "ZENVERA/ZENVERA_Parkinsons_Dying";
			Video.play();
			MagnifyObject.Show = true;
			MagnifySynapse.Show = true;
			
			MovieOutline.Show = true;
			MovieLine1.Show = true;
			MovieLine2.Show = true;
		}
		
		
		else if(clickedSchizo){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			SchizoThree.Show = false;
			SchizoFour.Show = true;
			MagnifyObject.Show = true;
			MagnifySynapse.Show = true;
			vesicle_Grp.Play("Base Layer.Vesicle_SchizoMed2");
			Video.Show = true;
			Video.play();
			MovieOutline.Show = true;
			MovieLine1.Show = true;
			MovieLine2.Show = true;
		}
		break;
		
		// Step 6 advances each condition's label. Parkinsons also loads the Dead clip and plays
		// the presynaptic bouton fade on the synapse.
		case 6:
		if(clickedWilsons){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			WilsonsFour.Show = false;
			WilsonsFive.Show = true;
			Video.Show = true;
			Video.play();
			MagnifyObject.Show = true;
			MagnifySynapse.Show = true;
			MovieOutline.Show = true;
			MovieLine1.Show = true;
			MovieLine2.Show = true;
		}
	
		else if(clickedParkinsons){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			ParkinsonsFour.Show = false;
			ParkinsonsFive.Show = true;
			Video.Show = true;
			Video.stop();
			Video.TexturePath = "ZENVERA/ZENVERA_Parkinsons_Dead";
			Video.play();
			MagnifyObject.Show = true;
			MagnifySynapse.Show = true;
			MovieOutline.Show = true;
			vesicle_Grp.Play("Base Layer.Vesicle_Parkinsons_PreSynBoutonFade");
			MovieLine1.Show = true;
			MovieLine2.Show = true;
		}
		
		
		else if(clickedSchizo){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			SchizoFour.Show = false;
			SchizoFive.Show = true;
			MagnifyObject.Show = true;
			MagnifySynapse.Show = true;
			
			Video.Show = true;
			Video.play();
			MovieOutline.Show = true;
			MovieLine1.Show = true;
			MovieLine2.Show = true;
		}
		break;
		
		// Step 7 is the last step for Parkinsons and Schizo. They hide Continue, show Replay and
		// mark their slot in conditionMeasurements (2 and 1), while Wilsons only advances its
		// label. Showing Replay here comes after the reset has hidden it at the top of this
		// method.
		case 7:
		if(clickedWilsons){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			WilsonsFive.Show = false;
			WilsonsSix.Show = true;
			Video.Show = true;
			Video.play();
			MagnifyObject.Show = true;
			MagnifySynapse.Show = true;
			MovieOutline.Show = true;
			MovieLine1.Show = true;
			MovieLine2.Show = true;
		}
	
		else if(clickedParkinsons){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			ParkinsonsFive.Show = false;
			ParkinsonsSix.Show = true;
			continueButton.Show = false;
			ReplayShow = true;
			conditionMeasurements[2] = true;
			MagnifyObject.Show = true;
			MagnifySynapse.Show = true;
			MovieOutline.Show = true;
			Video.Show = true;
			Video.play();
			MovieLine1.Show = true;
			MovieLine2.Show = true;
		}
		
		
		else if(clickedSchizo){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			SchizoFive.Show = false;
			SchizoSix.Show = true;
			MagnifyObject.Show = true;
			MagnifySynapse.Show = true;
			conditionMeasurements[1] = true;
			continueButton.Show = false;
			ReplayShow = true;
			
			Video.Show = true;
			Video.play();
			MovieOutline.Show = true;
			MovieLine1.Show = true;
			MovieLine2.Show = true;
		}
		break;
		
		// Step 8 exists only for Wilsons. It hides Continue, shows Replay and sets
		// conditionMeasurements[0].
		case 8:
		if(clickedWilsons){
			PatientImage.Show = true;
			PatientImageController.Play("Base Layer.Idle_BrainView");
			WilsonsSix.Show = false;
			WilsonsSeven.Show = true;
			continueButton.Show = false;
			ReplayShow = true;
			conditionMeasurements[0] = true;
			
			Video.Show = true;
			Video.play();
			MagnifyObject.Show = true;
			MagnifySynapse.Show = true;
			MovieOutline.Show = true;
			MovieLine1.Show = true;
			MovieLine2.Show = true;
			
		}
		break;
		}//end switch
		
		// The increment happens after the switch, so the case drawn matches the value of _step at
		// the time of the click. For example, a fresh selection gives 0, the first Continue draws
		// case 0 and leaves 1.
		_step ++;
		
		// Fires the completion callback once all three walkthroughs have finished, in any order.
		// For example, after Wilsons and Schizo are done, reaching Parkinsons step 7 sets the last
		// flag and triggers Completed. The complete flag then prevents a second call on later
		// finishes.
		if(conditionMeasurements[0]&&conditionMeasurements[1]&&conditionMeasurements[2] && !complete){
			Completed(this, "DataCollection.Page2");
			complete = true; //stops loading same callback
		}
		
	}
	
	/// <summary>
	/// Hides the patient, the movie and its outline and lines, the magnifiers, the Replay button
	/// and most of the step labels. Both the radio handlers and onContinue call this before
	/// drawing.
	/// </summary>
	private void resetAllDiseases(){
		Debug.Log("RESET");

		// The WilsonsOne argument is ignored; this call just stops the scroll timer before the
		// label windows are hidden.
		BrainOnShow(WilsonsOne, false);
		PatientImage.Show = false;
		Video.Show = false;
		MagnifyObject.Show = false;
		MagnifySynapse.Show = false;
		
		SchizoZero.Show = false;
		SchizoOne.Show = false;
		SchizoTwo.Show = false;
		SchizoThree.Show = false;
		
		
		WilsonsZero.Show = false;
		WilsonsOne.Show = false;
		WilsonsTwo.Show = false;
		WilsonsThree.Show = false;
		WilsonsFour.Show = false;
		WilsonsFive.Show = false;
		WilsonsSix.Show = false;
		WilsonsSeven.Show = false;
		
		MagnifyObject.Show = false;
		MagnifySynapse.Show = false;
		
		ParkinsonsZero.Show = false;
		ParkinsonsOne.Show = false;
		ParkinsonsTwo.Show = false;
		ParkinsonsThree.Show = false;
		ParkinsonsFour.Show = false;
		
		ReplayShow = false;
		MovieOutline.Show = false;
		MovieLine1.Show = false;
		MovieLine2.Show = false;
	}
	
}
