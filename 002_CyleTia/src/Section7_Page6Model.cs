/*
 * Runs a staged simulation walk-through. Pressing the action-potential button drives membrane 0's
 * charge upward, and a chain of one-shot listeners then moves an arrow through each stage until
 * the prediction is graded. Each listener unsubscribes itself and subscribes the next stage, in
 * this order: the calcium channel opens, vesicle 0 binds its SNARE, the vesicle fuses, a ligand
 * binds on membrane 1, and chloride transport starts. ListenForMP then shows the closing text and
 * fires the correct or incorrect event. Per-update handlers shift membrane charges on each
 * window-manager update, and a fail-safe timer finishes the page if the chain stalls.
 */
using UnityEngine;
using Castle;
using Castle.Units;
using Castle.Generics;
using Castle.Utilities;

public class Section7_Page6Model : PostPrediction_SimPage {

	cuiButton ActPotButton;
	/// <summary>
	/// loadUI fills these six arrows, and the listener chain shows indices 0 to 4 in turn, hiding
	/// the previous arrow each time.
	/// </summary>
	cuiWindow[] PageArrows;
	
	bool ListenCaOpen;
	bool ListenSNARE;
	bool ListenFusion;
	bool ListenBind;
	bool ListenChlorine;
	bool ListenMP;

	/// <summary>
	/// Points at the GuideChoiceData that holds the learner's choice. A first entry equal to "2"
	/// counts as correct, both for the grade text and for which prediction event fires.
	/// </summary>
	public ObjectPath predictionDataPath = new ObjectPath();
	public dtTextAlias Grade = new dtTextAlias();
	
	int i;

	/// <summary>
	/// ActPot starts this timer only while the page is incomplete. Reset and hide both stop it, and
	/// when it elapses OnFailSafe completes the page.
	/// </summary>
	SimpleMainThreadTimer failSafe;

	protected override void doneLoading () {
		base.doneLoading ();
		loadUI();
	}

	void loadUI () {

		PageArrows = new cuiWindow[6];
		PageArrows[0] = TopWindow.getWindowByName("CaArrow");
		PageArrows[1] = TopWindow.getWindowByName("SNAREArrow");
		PageArrows[2] = TopWindow.getWindowByName("GABAArrow");
		PageArrows[3] = TopWindow.getWindowByName("BindArrow");
		PageArrows[4] = TopWindow.getWindowByName("ChlorineArrow");
		PageArrows[5] = TopWindow.getWindowByName("IPSPArrow");

		ActPotButton = TopWindow.getWindowByName("ActPotButton") as cuiButton;
		ActPotButton.onClickDelegate += ActPot;

		failSafe = new SimpleMainThreadTimer(20000, OnFailSafe);

	}
	
	protected override void OnPause (cuiButton sender) {
		base.OnPause (sender);
	}
	
	protected override void OnUIReset (cuiButton sender) {

		base.OnUIReset (sender);
		ActPotButton.Show = true;
		TitleArea.Show = true;
		TextTray.Show = true;

		for (int q = 0; q < 6; q++) {
			PageArrows[q].Show = false;
		}

		failSafe.stop();

		SimulationManager.singleton.ResetGabaScene();

		for (int i = 0; i < SimulationManager.spaceContainer.vesicles.Count; i++) {
			SimulationManager.spaceContainer.vesicles[i].MoveToMembrane();
		}

		SimulationManager.spaceContainer.EnableAllSnares();
		// Pull stays off until ListenForFusion turns it on, so the Ca-ATPase pull only resumes
		// after fusion.
		SimulationManager.spaceContainer.DisablePullOnAllCaATPaseOnMembrane(SimulationManager.spaceContainer.membranes[0]);

		// Removing before adding keeps offset subscribed only once, however often reset runs. With
		// OnAP removed, membrane 0 loses 100 charge per update while idle.
		TopWindow.WindowManager.OnUpdate -= OnAP;
		TopWindow.WindowManager.OnUpdate -= offset;
		TopWindow.WindowManager.OnUpdate += offset;
	
	}

	protected override void OnShow (cuiWindow sender, bool show) {
		base.OnShow (sender, show);

		if (show) {
			CameraController.ZoomToPosition(new Vector3(0, 0.8f, -18f), 30f);

			// A missing or empty choice list counts as incorrect because of the Count check.
			if (predictionDataPath.get<GuideChoiceData>().CurrentText.Count > 0 && predictionDataPath.get<GuideChoiceData>().CurrentText[0] == "2") {
					dtManager.getDTManager().getText ("Section7.Page6.Grade", true).RawValue = "Correct!";
			} else {
					dtManager.getDTManager().getText ("Section7.Page6.Grade", true).RawValue = "Incorrect.";
			}

			// OnUIReset already re-adds offset; the -=/+= pairs below still leave each handler
			// subscribed once. From here on, OnHyp lowers membrane 1 by 30 per update.
			OnUIReset(null);
			TopWindow.WindowManager.OnUpdate -= OnHyp;
			TopWindow.WindowManager.OnUpdate += OnHyp;
			TopWindow.WindowManager.OnUpdate -= offset;
			TopWindow.WindowManager.OnUpdate += offset;
		} else {
			// Hiding stops OnAP, OnHyp, the calcium, bind and chlorine listeners below, and the
			// fail-safe.
			HighlightPool.HideAll();

			TopWindow.WindowManager.OnUpdate -= OnAP;
			TopWindow.WindowManager.OnUpdate -= OnHyp;
			SimulationManager.spaceContainer.membranes[0].transportersInPositions[12].GetComponent<STCaVGChannel>().OnOpenEvent -= ListenForCaOpen;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STClLigandChannel>().BindLigandEvent -= ListenForBind;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STClLigandChannel>().StartTransportEvent -= ListenForChlorine;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[6].GetComponent<STClLigandChannel>().StartTransportEvent -= ListenForChlorine;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[8].GetComponent<STClLigandChannel>().StartTransportEvent -= ListenForChlorine;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STClLigandChannel>().StartTransportEvent -= ListenForChlorine;
			failSafe.stop();
		}
	}

	void ActPot (cuiButton sender) {

		// The fail-safe only runs before the page is first completed; after that, a replay relies
		// on the listener chain alone.
		if (!Completed) {
			failSafe.start();
		}

		ActPotButton.Show = false;
		TitleArea.Show = false;
		TextTray.Show = false;

		ListenCaOpen = true;

		// Swapping offset for OnAP turns the idle drift of -100 per update on membrane 0 into +100
		// per update.
		TopWindow.WindowManager.OnUpdate -= OnAP;
		TopWindow.WindowManager.OnUpdate += OnAP;
		TopWindow.WindowManager.OnUpdate -= offset;
		SimulationManager.spaceContainer.membranes[0].transportersInPositions[12].GetComponent<STCaVGChannel>().OnOpenEvent += ListenForCaOpen;
	}

	/// <summary>
	/// Each listener acts only while the page is active. An event that arrives while the page is
	/// inactive is ignored, and the subscription stays in place.
	/// </summary>
	void ListenForCaOpen () {
		if (active) {
			SimulationManager.spaceContainer.membranes[0].transportersInPositions[12].GetComponent<STCaVGChannel>().OnOpenEvent -= ListenForCaOpen;
			ListenCaOpen = false;
			ListenSNARE = true;
			PageArrows[0].Show = true;
			SimulationManager.spaceContainer.vesicles[0].vSNARE_BComp.OnBindEvent += ListenForSNAREActive;
		}
	}

	void ListenForSNAREActive () {
		if (active) {
			ListenSNARE = false;
			ListenFusion = true;
			PageArrows[0].Show = false;
			PageArrows[1].Show = true;
			SimulationManager.spaceContainer.vesicles[0].vSNARE_BComp.OnBindEvent -= ListenForSNAREActive;
			SimulationManager.spaceContainer.vesicles[0].OnFuseEvent += ListenForFusion;
		}
	}

	void ListenForFusion () {
		if (active) {
			ListenFusion = false;
			ListenBind = true;
			PageArrows[1].Show = false;
			PageArrows[2].Show = true;
			SimulationManager.spaceContainer.vesicles[0].OnFuseEvent -= ListenForFusion;
			// Any of the ligand channels at positions 11, 6, 8 and 9 can advance the chain.
			// ListenForBind removes all four subscriptions, so only the first bind counts.
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STClLigandChannel>().BindLigandEvent += ListenForBind;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[6].GetComponent<STClLigandChannel>().BindLigandEvent += ListenForBind;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[8].GetComponent<STClLigandChannel>().BindLigandEvent += ListenForBind;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STClLigandChannel>().BindLigandEvent += ListenForBind;
			SimulationManager.spaceContainer.EnablePullOnAllCaATPaseOnMembrane(SimulationManager.spaceContainer.membranes[0]);
		}
	}

	void ListenForBind (STTransporter trans, GameObject obj) {
		if (active) {
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STClLigandChannel>().BindLigandEvent -= ListenForBind;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[6].GetComponent<STClLigandChannel>().BindLigandEvent -= ListenForBind;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[8].GetComponent<STClLigandChannel>().BindLigandEvent -= ListenForBind;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STClLigandChannel>().BindLigandEvent -= ListenForBind;
			ListenBind = false;
			ListenChlorine = true;
			PageArrows[2].Show = false;
			PageArrows[3].Show = true;
			// The same pattern applies here: the first of the four channels to start transport
			// runs ListenForChlorine, which removes all four subscriptions.
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STClLigandChannel>().StartTransportEvent += ListenForChlorine;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[6].GetComponent<STClLigandChannel>().StartTransportEvent += ListenForChlorine;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[8].GetComponent<STClLigandChannel>().StartTransportEvent += ListenForChlorine;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STClLigandChannel>().StartTransportEvent += ListenForChlorine;
		}
	}

	void ListenForChlorine (STTransporter trans) {
		if (active) {
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STClLigandChannel>().StartTransportEvent -= ListenForChlorine;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[6].GetComponent<STClLigandChannel>().StartTransportEvent -= ListenForChlorine;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[8].GetComponent<STClLigandChannel>().StartTransportEvent -= ListenForChlorine;
			SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STClLigandChannel>().StartTransportEvent -= ListenForChlorine;
			ListenChlorine = false;
			ListenMP = true;
			PageArrows[3].Show = false;
			PageArrows[4].Show = true;
			// ListenForMP is called directly rather than on an event, so the chain ends as soon as
			// transport starts.
			ListenForMP();
		}
	}

	/// <summary>
	/// This is the shared end point of the chain and the fail-safe. It shows the closing tray text
	/// when a layout exists, fires one of the two prediction events using the same choice check as
	/// OnShow, and marks the page complete.
	/// </summary>
	void ListenForMP () {
		ListenMP = false;
		if (TopWindow != null) {
			TextTray.Show = true;
			SetTrayText("Section7.Page6.Line2");
		}

		if (predictionDataPath.get<GuideChoiceData>().CurrentText.Count > 0 && predictionDataPath.get<GuideChoiceData>().CurrentText[0] == "2") {
			OnCorrectPrediction.fire(this);
		} else {
			OnIncorrectPrediction.fire(this);
		}

		if (!Completed) {
			Completed = true;
		}
	}

	/// <summary>
	/// Completed is set even when the page is inactive. The closing text and prediction event only
	/// happen if the page was still incomplete and active.
	/// </summary>
	void OnFailSafe () {
		if (!Completed && active) {
			ListenForMP();
		}
		Completed = true;
	}

	/// <summary>
	/// While subscribed, raises membrane 0 by 100 each update. ActPot adds it; reset and hide
	/// remove it.
	/// </summary>
	void OnAP () {
		if (active) {
			SimulationManager.spaceContainer.membranes[0].charge += 100;
		}
	}
	void OnHyp () {
		if (active) {
			SimulationManager.spaceContainer.membranes[1].charge -= 30;
		}
	}
	/// <summary>
	/// Counterpart of OnAP: while idle, membrane 0 drops 100 per update until ActPot removes this
	/// handler.
	/// </summary>
	void offset () {
		if (active) {
			SimulationManager.spaceContainer.membranes[0].charge -= 100;
		}
	}

	
}
