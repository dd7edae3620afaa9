/*
 * Runs a two-option treatment choice with radio-like buttons. Picking one clears the other, stores
 * the button text as the choice and shows the check button. Submitting records whether option one
 * was picked, disables both buttons and reports the page as completed.
 */
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using UnityEngine;

public class ChooseTreatmentController : PageUIModel {
	// PRIVATES
	cuiButton choose1;
	cuiButton choose2;
	cuiWindow correct;
	cuiWindow incorrect;
	dtTextInterface grade;
	public dtTextAlias Grade = new dtTextAlias();
	cuiButton checkAnswers;
	string _choice;
	bool _correctAns;
	bool _lockButtons;
	
	// METHODS
	public override void start() {
		loadUI();
	}

	public delegate void ChooseTreatmentController_ButtonEvent(ChooseTreatmentController sender);
	public event ChooseTreatmentController_ButtonEvent submitButtonEvent;
	
	void loadUI() {
		// The null check keeps a repeated start from looking up the windows again and adding
		// duplicate handlers.
		if (choose1 == null) {
			choose1 = TopWindow.getWindowByName("Treatment1List").getWindowByName("RadioButton") as cuiButton;
			choose1.onClickDelegate += OnChoose;
			choose2 = TopWindow.getWindowByName("Treatment2List").getWindowByName("RadioButton") as cuiButton;
			choose2.onClickDelegate += OnChoose;
			grade = dtManager.getDTManager().getText("ChooseTreatment.Grade", true);
			checkAnswers = TopWindow.getWindowByName("CheckAnswers") as cuiButton;
			checkAnswers.onClickDelegate += OnSubmit;
		}
	}

	void OnChoose(cuiButton sender) {
		if (sender == choose1) {
			choose2.State = cuiButton.ButtonState.Normal;
		} else {
			choose1.State = cuiButton.ButtonState.Normal;
		}
		choice = sender.MessageText.RawValue;
		checkAnswers.Show = true;
	}
	
	public string choice {
		get {
			return _choice;
		}
		set {
			_choice = value;
			// The choice is matched against the localized texts for Treatment.1 and Treatment.2.
			// Any other text leaves the grade unchanged.
			if (_choice == dtManager.getDTManager().getTextValue("Treatment.1")) {
				grade.RawValue = "Correct";
			} else if (_choice == dtManager.getDTManager().getTextValue("Treatment.2")) {
				grade.RawValue = "Incorrect";
			}
		}
	}

	void OnSubmit(cuiButton sender) {
		Debug.Log("Submit!");
		// If neither button is depressed, correctAns keeps its previous value.
		if (choose1.State == cuiButton.ButtonState.Depressed) {
			correctAns = true;
		}
		else if (choose2.State == cuiButton.ButtonState.Depressed) {
			correctAns = false;
		}
		lockButtons = true;
		checkAnswers.Show = false;

		Completed(this, "Treatment.Page3");
	}
	
	public bool correctAns {
		get {
			return _correctAns;
		}
		set {
			_correctAns = value;
			// The correct and incorrect windows are toggled only when both are set; otherwise the
			// setter just stores the value.
			if (correct != null && incorrect != null) {
				correct.Show = _correctAns;
				incorrect.Show = !_correctAns;
			}
		}
	}
	
	public bool lockButtons {
		get {
			return _lockButtons;
		}
		set {
			_lockButtons = value;
			if(_lockButtons && choose1 != null && choose2 != null) {
				choose1.State = cuiButton.ButtonState.Disabled;
				choose2.State = cuiButton.ButtonState.Disabled;
			}
		}
	}
}
