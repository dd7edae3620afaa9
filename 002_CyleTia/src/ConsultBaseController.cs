/*
 * Steps through a Parkinsons explanation page of labels, movies and animated synapse models.
 * loadMyUI caches the windows once, after base loading. Each call to onContinue clears the screen
 * with resetAllDiseases, shows what belongs to the current _step and then advances it. The
 * continue button is hidden and shown again after a short timer each time. Replay resets the step
 * to 0 and runs the sequence from the start; a separate timer pops up the brain label with a grow
 * animation.
 */
using System;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;
using UnityEngine;

public class ConsultBaseController : PageUIModel {
	// WINDOWS
	protected Castle.cuiWindow explanationPlaceholder;
		
	private Castle.cuiWindow ThreeChoices;
	private Castle.cuiWindow ButtonContentWindow;
	
	protected cuiTexturedWindow MagnifyObjectBackground;

	protected cuiMovieTexturedWindow Video;
	protected cuiMovieTexturedWindow VideoDying;
	protected cuiMovieTexturedWindow VideoDead;

	protected cuiGameObjectWindow MagnifyObject;
	protected cuiGameObjectWindow MagnifySynapse;

	protected cuiGameObjectWindow MovieLine1;
	protected cuiGameObjectWindow MovieLine2;

	protected cuiButton continueButton;
	protected cuiButton replayButton;
	// GAME OBJS
	protected Animator vesicle_Grp = null;
	/// <summary>
	/// Set to true by the first onContinue call; nothing here clears it.
	/// </summary>
	public bool complete = false;

	// PARKINSONS
	protected cuiWindow MovieOutline;
	/// <summary>
	/// Calls ShowBrain after an interval of 3000. Because loadMyUI creates it, it also marks the UI
	/// as already loaded.
	/// </summary>
	SimpleMainThreadTimer scrollTimer;
	cuiStylerAnimation animBox;
	cuiStylerAnimation animText;


	protected cuiGameObjectWindow PatientImage;
	protected Animator PatientImageController;

	protected cuiWindow Labels;
	protected cuiWindow CommentBox;

	protected cuiWindow parkinsonsLabel0; // Parkinsons.0
	protected cuiWindow parkinsonsLabel1; // Parkinsons.1
	protected cuiWindow parkinsonsLabel2; // Parkinsons.2
	protected cuiWindow parkinsonsLabel3; // Parkinsons.3
	protected cuiWindow parkinsonsLabel4; // Parkinsons.4
	protected cuiWindow parkinsonsLabel5; // Parkinsons.5
	protected cuiWindow parkinsonsLabel6; // Parkinsons.6


	private bool clickedParkinsons = false;
	private bool clickedReplay = false;
	/// <summary>
	/// Calls OnContinueTimer after 750 to bring the continue button back.
	/// </summary>
	private SimpleMainThreadTimer continueTimer;
	[XmlIgnore]
	public bool brainLabelBoxShown = false;


	// PROPERTIES
	private int _step;

	// METHODS
	public ConsultBaseController() {
	}

	/// <summary>
	/// The base loading runs first, then this class caches its windows.
	/// </summary>
	protected override void doneLoading() {
		base.doneLoading();
		loadMyUI();
	}
	
	protected virtual void loadMyUI() {
		// if the controller is getting reset, all these windows exist.
		// the generation needs to be skipped, otherwise setting ReplayShow will crash,
		// due to replayButton becoming null
		if (scrollTimer == null) {
			scrollTimer = new SimpleMainThreadTimer(3000, new Castle.Generics.Delegate(ShowBrain));
			animBox = new cuiStylerAnimation();
			animBox.Speed = 5;
			

			MagnifyObjectBackground = (Castle.cuiTexturedWindow)TopWindow.getWindowByName("MagnifyObjectBackground");
			Video = (Castle.cuiMovieTexturedWindow)TopWindow.getWindowByName("Video");
			VideoDying = (Castle.cuiMovieTexturedWindow)TopWindow.getWindowByName("Video.Dying");
			VideoDead = (Castle.cuiMovieTexturedWindow)TopWindow.getWindowByName("Video.Dead");

			MagnifyObject = (Castle.cuiGameObjectWindow)TopWindow.getWindowByName("MagnifyObject");
			MagnifySynapse = (Castle.cuiGameObjectWindow)TopWindow.getWindowByName("MagnifySynapse");
			
			
			MovieOutline = TopWindow.getWindowByName("MovieOutline");
			
			MovieLine1 = (Castle.cuiGameObjectWindow)TopWindow.getWindowByName("MovieLine1");
			MovieLine2 = (Castle.cuiGameObjectWindow)TopWindow.getWindowByName("MovieLine2");
			
			explanationPlaceholder = TopWindow.getWindowByName("PinkLabel");
			// PinkLabel is moved to relative (0.025, 0.65). Being inside the guard, this happens
			// only on the first load.
			TopWindow.getWindowByName("PinkLabel").RelativePos = new Vector2f(0.025f, 0.65f);

			// buttons
			continueButton = TopWindow.getWindowByName("ContinueButton") as cuiButton;
			replayButton = TopWindow.getWindowByName("ReplayButton") as cuiButton;
			
			// The Animator on the synapse model; steps 4 and 6 play its states by name.
			vesicle_Grp = MagnifySynapse.UnityGameObject.GetComponent<Animator>();
			
			Labels = TopWindow.getWindowByName("Labels");
			parkinsonsLabel0 = Labels.getWindowByName("Parkinsons.0");
			parkinsonsLabel1 = Labels.getWindowByName("Parkinsons.1");
			parkinsonsLabel2 = Labels.getWindowByName("Parkinsons.2");
			parkinsonsLabel3 = Labels.getWindowByName("Parkinsons.3");
			parkinsonsLabel4 = Labels.getWindowByName("Parkinsons.4");
			parkinsonsLabel5 = Labels.getWindowByName("Parkinsons.5");
			parkinsonsLabel6 = Labels.getWindowByName("Parkinsons.6");
			
			PatientImage = (Castle.cuiGameObjectWindow)TopWindow.getWindowByName("PatientImage");
			PatientImageController = PatientImage.UnityGameObject.GetComponent<Animator>();

			continueTimer = new SimpleMainThreadTimer(750, new Castle.Generics.Delegate(OnContinueTimer));
		}
	}

	/// <summary>
	/// Starts or stops the brain-label timer. resetAllDiseases calls it with false, so every reset
	/// cancels a pending brain label.
	/// </summary>
	void BrainOnShow(cuiWindow sender, bool show) {
		if (show) {
			this.scrollTimer.start();
		}
		else {
			this.scrollTimer.stop();
		}
	}

	// Function for showing the continue button when a new page of information has become available for the user to see
	protected void ShowContinueDelay() {
		// Hiding first means the button returns only when continueTimer fires.
		continueButton.Show = false;
		continueTimer.start();
	}

	void OnContinueTimer() {
		continueButton.Show = true;
	}

	// Overrides
	protected virtual void PageOnShow(cuiWindow sender, bool show ) {
		if (show) {
			PatientImage.Show = true;
		}
		else {

		}
	}

	private void ShowTut() {
		if (!clickedParkinsons) {
		}
	}

	public int step {
		get {
			return _step;
		}
		set {
			_step = value;
		}
	}
	
	/// <summary>
	/// step is set to 0 before onContinue, so case 0 runs and the step ends at 1.
	/// </summary>
	private void Replay(cuiButton sender) {
		Debug.Log("Replay State Activated");
		ReplayShow = false;
		ShowContinueDelay();
		step = 0;
		resetAllDiseases();
		onContinue(sender);
	}

	/// <summary>
	/// Null-safe wrapper: it reads false and ignores writes when there is no replay button.
	/// </summary>
	public bool ReplayShow {
		get {
			if (replayButton != null) {
				return replayButton.Show;
			}
			return false;
		}
		set {
			if (replayButton != null) {
				replayButton.Show = value;
			}
		}
	}
	
	private void ShowBrain() {
		if (TopWindow.Show) {
			ShowBrainLabel();
		}
	}
	
	/// <summary>
	/// Runs once per flag. It grows parkinsonsLabel1 from a 0.01 dot at (0.415, 0.425) to a 0.26 by
	/// 0.19 box at (0.395, 0.395).
	/// </summary>
	public void ShowBrainLabel() {
		if (!brainLabelBoxShown) {
			parkinsonsLabel1.Show = true;
			animBox.clearAllKeys();
			animBox.Target = parkinsonsLabel1;
			this.animBox.Speed = 5;
			animBox.addRelativeKey(0.0f, true, new Vector2f(0.415, 0.425), new Vector2f(0.01, 0.01), Castle.cuiWindowAnimation.AnimationKey.MODE.NONE);
			animBox.addRelativeKey(1.0f, true, new Vector2f(0.395, 0.395), new Vector2f(0.26, 0.19), Castle.cuiWindowAnimation.AnimationKey.MODE.NONE);
			animBox.apply();
			brainLabelBoxShown = true;
		}	
	}

	private void onParkinsonsSelect(cuiButton sender) {
		// Reset in preparation of new analysis state
		resetAllDiseases();
		// Done to make sure text box isn't blocking information after it has been read
		explanationPlaceholder.Show = false;

		Debug.Log("onParkinsonsSelect State Activated");
		clickedParkinsons = true;
		
		continueButton.Show = true;
		// With step at 0, the next onContinue starts the sequence at case 0.
		step = 0;
	}
	
	// After the intro sequence has been completed, begin progressing into page contents
	private void onContinue(cuiButton sender) {
		ShowContinueDelay();
		resetAllDiseases();
		Debug.Log("onContinue " + _step);
		// The switch uses the step value on entry. Case 0 shows the first label and hides all
		// media. Case 4 plays the normal video and vesicle animation, case 5 the dying video, and
		// case 6 the dead video with the fade animation. Case 7 shows the last label and the
		// replay button; case 8 and later add nothing.
		switch (_step) {
			case 0:
				parkinsonsLabel6.Show = false;
				parkinsonsLabel0.Show = true;

				Debug.Log("PARKINSONS TEST");
				ShowContinueDelay();
				ReplayShow = false;
				Video.Show = false;
				// The dying and dead videos are checked for null before use, while Video is not.
				if (VideoDead != null) {
					VideoDead.Show = false;
				}
				if (VideoDying != null) {
					VideoDying.Show = false;
				}
				MovieOutline.Show = false;
				MagnifyObjectBackground.Show = false;
				break;
	        case 1:
	            Debug.Log ("Parkinsons.CLICKED2");
	            parkinsonsLabel0.Show = false;
				break;
	        case 2:
	            Debug.Log("Parkinsons.CLICKED2");
				break;
	        case 3:
				break;
	        case 4:
				parkinsonsLabel2.Show = false;
				parkinsonsLabel3.Show = true;
				MagnifyObject.Show = true;
				MagnifySynapse.Show = true;
				vesicle_Grp.Play("Base Layer.VesicleGrp");
				Video.Show = true;
				Video.play(string.Empty);
				MovieOutline.Show = true;
				MagnifyObjectBackground.Show = true;
				
				MovieLine1.Show = true;
				MovieLine2.Show = true;
				break;
	        case 5:
				parkinsonsLabel3.Show = false;
				parkinsonsLabel4.Show = true;
				
				Video.Show = false;
				Video.stop(string.Empty);
				if (VideoDying != null) {
					VideoDying.Show = true;
					VideoDying.play(string.Empty);
				}
				MagnifyObject.Show = true;
				MagnifySynapse.Show = true;
				MovieOutline.Show = true;
				
				MovieLine1.Show = true;
				MovieLine2.Show = true;
				break;
	        case 6:
				parkinsonsLabel4.Show = false;
				parkinsonsLabel5.Show = true;
				if (VideoDying != null) {
					VideoDying.Show = false;
					VideoDying.stop(string.Empty);
				}
				if (VideoDead != null) {
					VideoDead.Show = true;
					VideoDead.play(string.Empty);
				}
				MagnifyObject.Show = true;
				MagnifySynapse.Show = true;
				MovieOutline.Show = true;
				vesicle_Grp.Play("Base Layer.Vesicle_Parkinsons_PreSynBoutonFade");
				MovieLine1.Show = true;
				MovieLine2.Show = true;
				break;

	        case 7:
				parkinsonsLabel5.Show = false;
				parkinsonsLabel6.Show = true;
				ShowContinueDelay();
				// Replay is offered only at the final step. The next reset hides it again.
				ReplayShow = true;
				MagnifyObject.Show = true;
				MagnifySynapse.Show = true;
				MovieOutline.Show = true;
				if (VideoDead != null) {
					VideoDead.Show = true;
					VideoDead.play(string.Empty);
				}
				MovieLine1.Show = true;
				MovieLine2.Show = true;
				break;
			case 8:
				break;
		}
		// The step is advanced after the switch. For example, a call entering with 4 plays the
		// normal video and leaves the step at 5.
		_step++;
		if (!complete) {
			complete = true;
		}
	}
	
	// This method is to clear the screen of any game objects when switching between diseases so that information from other sets don't clog up the current screen
	private void resetAllDiseases() {
		Debug.Log("RESET");
		BrainOnShow(parkinsonsLabel1, false);
		Video.Show = false;
		if (VideoDead != null) {
			VideoDead.Show = false;
		}
		if (VideoDying != null) {
			VideoDying.Show = false;
		}
		MagnifyObject.Show = false;
		MagnifySynapse.Show = false;
		
		MagnifyObject.Show = false;
		MagnifySynapse.Show = false;
		parkinsonsLabel0.Show = false;
		parkinsonsLabel1.Show = false;
		parkinsonsLabel2.Show = false;
		parkinsonsLabel3.Show = false;
		parkinsonsLabel4.Show = false;
		
		ReplayShow = false;
		MovieOutline.Show = false;
		MovieLine1.Show = false;
		MovieLine2.Show = false;
	}
}
