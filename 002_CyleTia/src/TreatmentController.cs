/*
 * Runs a page that steps through an animated pathway diagram, then two treatment panels where the
 * user picks radio-button predictions that are graded and logged. Widgets are looked up by name
 * once in loadUI. Each visible state lives in a backing field whose property setter also updates
 * its widget when that widget exists, so values set before loading are pushed to the widgets by
 * loadUI. The step property drives ShowScene through steps 0 to 7: Continue advances it, and LDOPA
 * and Replay reset it to 0. Step 7 offers the first treatment, and its line animation and timers
 * reveal the second treatment, then the answer cells and the instruction. Picking in both tables
 * shows Submit, which grades, locks the choices, logs a rubric event and completes the page.
 */
using UnityEngine;
using Castle;
using Castle.Units;
using System;
using CyleTia.Case;

public class TreatmentController : PageUIModel
{
    cuiWindow InteractiveArea;
	cuiGameObjectWindow AADC_Conversion;
	cuiWindow AADClabel;
	cuiGameObjectWindow MAOB_Conversion;
	cuiWindow DopamineLabel;
	cuiWindow MAOBlabel;
	cuiGameObjectWindow LDOPAArrow;
	cuiGameObjectWindow ConvertLDOPAArrow;
	cuiGameObjectWindow DopamineArrow;
	cuiWindow MAOlabel;
	cuiGameObjectWindow MAOArrow;
    cuiGameObjectWindow MetabolitesArrow;
	cuiWindow Metablabel;
    
    cuiButton LDOPAButton;
    cuiButton continueButton;
    cuiButton replayButton;
    cuiButton FirstTreatmentButton;
    cuiButton SecondTreatmentButton;

    Animator AADCAnimator;
    Animator MAOBAnimator;
    
    cuiWindow LabelLayer2;
    cuiWindow continueWindow;
    cuiStylerAnimation windowAnimate;
    cuiStylerAnimation animText;
    
    cuiWindow submitText;
    cuiButton submit;
    cuiTextArea submitTextArea;
    
	cuiWindow Treatment1_Radios;
    cuiWindow treatment1Hint;
    cuiWindow[] treatment1Content = new cuiWindow[3];
    
    cuiWindow Treatment2_Radios;
    cuiWindow treatment2Hint;
    cuiWindow[] treatment2Content = new cuiWindow[3];
    
    cuiRadioButtonTable[] radioTables = new cuiRadioButtonTable[2];
    
    public dtTextAlias FirstPrediction = new dtTextAlias();
    public dtTextAlias SecondPrediction = new dtTextAlias();
    public dtTextAlias Grade = new dtTextAlias();
    
    cuiRadioButtonTable choice;
    
    dtTextInterface prediction1;
    dtTextInterface prediction2;
    cuiStylerAnimation treat1Line;
    cuiStylerAnimation treat2Line;
    
    dtTextInterface grade;
    cuiWindow instruction;
    cuiWindow correct;
    cuiWindow incorrect;
    
    bool clickedLDOPA = false;
    bool clickedReplay = false;
    bool clickedFirstTreatment = false;
    bool clickedSecondTreatment = false;

    cuiWindow tutorial;

    Castle.Utilities.SimpleMainThreadTimer tutTimer;
    
    /// <summary>
    /// Holds the selected radio index per treatment, slot 0 for the first table and slot 1 for the
    /// second; the page starts with -1, no selection.
    /// </summary>
    int[] _choices = new int[] { -1, -1 };
    /// <summary>
    /// Sent as the rubric identifier of the user-choice event that OnSubmit logs through cmManager.
    /// </summary>
    public string RubricID = "ICST.TreatmentResearch";

    public delegate void TreatmentController_ButtonEvent(TreatmentController sender);
    public event TreatmentController_ButtonEvent submitButtonEvent;
    
    /// <summary>
    /// Assigning this reapplies the stored selections to the radio tables once they exist; a
    /// negative index selects nothing in its table.
    /// </summary>
    public int[] choices
    {
        // Returns the live array, so a write such as choices[0] = n in OnPrediction changes
        // _choices in place without running the setter below.
        get
        {
            return _choices;
        }
        set
        {
            // The array needs at least two entries, and each non-negative index must fit its
            // table's button list. Before loadUI the tables are null, so only the array is stored
            // here and loadUI assigns it again once the tables exist.
            _choices = value;
            
            // Hack to get the selection states initialized during the start.
            if(radioTables[0]!=null && _choices[0]>=0)
            {
                radioTables[0].RadioButtonWindows[_choices[0]].State = cuiButton.ButtonState.Depressed;
            }
            if(radioTables[1]!=null && _choices[1]>=0)
            {
                radioTables[1].RadioButtonWindows[_choices[1]].State = cuiButton.ButtonState.Depressed;
            }
        }
    }
    
    /// <summary>
    /// Page entry point; all widget lookup and state restoration happen in loadUI.
    /// </summary>
    public override void start()
    {
        loadUI();
    }
    
    private void loadUI()
    {
        // This is used to prevent the loader from loading the UI multiple times during 'reverts'.
        if(submit==null)
        {
            // submit doubles as the loaded flag tested above, so it is assigned first. Every
            // lookup below expects these names under TopWindow, and an as-cast to the wrong widget
            // type gives null.
            submit = TopWindow.getWindowByName("Submit").getWindowByName("Button") as cuiButton;
            submit.onClickDelegate+=OnSubmit;
            
            InteractiveArea = TopWindow.getWindowByName("DopaminePathwayArea");

            AADC_Conversion = InteractiveArea.getWindowByName("AADC_Conversion") as cuiGameObjectWindow;
            MAOB_Conversion = InteractiveArea.getWindowByName("MAOB_Conversion") as cuiGameObjectWindow;

            LDOPAButton = TopWindow.getWindowByName("LDOPAButton") as cuiButton;
            LDOPAButton.onClickDelegate+=LDOPA;
            
            
            // The animators belong to the Unity objects behind the two conversion windows;
            // AADCAnimState and MAOBAnimState play their states on them.
            AADCAnimator = AADC_Conversion.UnityGameObject.GetComponent<Animator>();
            MAOBAnimator = MAOB_Conversion.UnityGameObject.GetComponent<Animator>();
            
            
            LDOPAArrow = TopWindow.getWindowByName("LDOPAArrow") as cuiGameObjectWindow;
            ConvertLDOPAArrow = TopWindow.getWindowByName("ConvertLDOPAArrow") as cuiGameObjectWindow;
            DopamineArrow = TopWindow.getWindowByName("DopamineArrow") as cuiGameObjectWindow;
            MAOArrow = TopWindow.getWindowByName("MAOArrow") as cuiGameObjectWindow;
            MetabolitesArrow = TopWindow.getWindowByName("MetabolitesArrow") as cuiGameObjectWindow;
            LabelLayer2 = TopWindow.getWindowByName("DopaminePathwayArrowLayer2");
            AADClabel = TopWindow.getWindowByName("AADCLabel");
            DopamineLabel = TopWindow.getWindowByName("DopamineLabel");
            MAOBlabel = TopWindow.getWindowByName("MAO");
            Metablabel = TopWindow.getWindowByName("Metabolite");
            
            continueWindow = TopWindow.getWindowByName("ContinueButton");
            
            // One animation object is shared by every arrow grow; each grow call clears its keys
            // and retargets it.
            windowAnimate = new cuiStylerAnimation();
            
            windowAnimate.Speed=5.0f;
            
            continueButton = continueWindow.getWindowByName("Button") as cuiButton;
            continueButton.onClickDelegate+=Continue;
            
            replayButton = TopWindow.getWindowByName("ReplayButton") as cuiButton;
            replayButton.onClickDelegate+=Replay;

            FirstTreatmentButton = TopWindow.getWindowByName("FirstTreatmentOptionButton") as cuiButton;
            FirstTreatmentButton.onClickDelegate+=FirstTreatment;
            SecondTreatmentButton = TopWindow.getWindowByName("SecondTreatmentOptionButton") as cuiButton;
            SecondTreatmentButton.onClickDelegate+=SecondTreatment;

            // These texts receive the message of the chosen radio button in OnPrediction and form
            // the answer string logged on submit.
            prediction1 = dtManager.getDTManager().getText("Treatment.Prediction1",true);
            prediction2 = dtManager.getDTManager().getText("Treatment.Prediction2",true);
            
            // Builds the names Treatment1_Radios and Treatment2_Radios from a = 0 and 1, so
            // radioTables[0] is the first treatment and [1] the second, matching the _choices
            // slots.
            for(int a=0; a<2; a++)
            {
                cuiWindow tempChoice = TopWindow.getWindowByName("Treatment"+(a+1)+"_Radios");
                
                radioTables[a] = tempChoice.getWindowByName("RadioButtons") as cuiRadioButtonTable;
                radioTables[a].onButtonEvent += OnPrediction;
            }
            
            Treatment1_Radios = TopWindow.getWindowByName("Treatment1_Radios");
            // These three cells per panel stay hidden until the second treatment's hint timer
            // fires.
            treatment1Content[0] =  Treatment1_Radios.getWindowByName("Cell(0,1)");
            treatment1Content[1] =  Treatment1_Radios.getWindowByName("Cell(1,0)");
            treatment1Content[2] =  Treatment1_Radios.getWindowByName("Cell(1,1)");
            
            treatment1Hint = Treatment1_Radios.getWindowByName("Hint");
            treat1Line = Treatment1_Radios.getWindowByName("Line").getStylerByType<cuiStylerAnimation>();
            
            Treatment2_Radios = TopWindow.getWindowByName("Treatment2_Radios");
            treatment2Content[0] =  Treatment2_Radios.getWindowByName("Cell(0,1)");
            treatment2Content[1] =  Treatment2_Radios.getWindowByName("Cell(1,0)");
            treatment2Content[2] =  Treatment2_Radios.getWindowByName("Cell(1,1)");
            
            treatment2Hint = Treatment2_Radios.getWindowByName("Hint");
            treat2Line = Treatment2_Radios.getWindowByName("Line").getStylerByType<cuiStylerAnimation>();

            instruction = TopWindow.getWindowByName("Instruction");
            correct = TopWindow.getWindowByName("CorrectAnswer");
            incorrect = TopWindow.getWindowByName("IncorrectAnswer");
            grade = dtManager.getDTManager().getText("Treatment.Grade",true);

            tutorial = TopWindow.getWindowByName("Tutorial");

            // Created with 2500 and the OnTutTimer callback; OnShow starts it and LDOPA stops it.
            tutTimer = new Castle.Utilities.SimpleMainThreadTimer(2500,OnTutTimer);
            
            // Initialize states.
            choices = _choices;
            // Each assignment here runs a property setter with its own stored value, so state set
            // while the widgets were null now reaches them.
            lockChoices = _lockChoices;
            
            ShowInstruction = _ShowInstruction;
            ShowCorrect = _ShowCorrect;
            ShowIncorrect = _ShowIncorrect;
            Treatment1Show = _Treatment1Show;
            Treatment2Show = _Treatment2Show;
                
            // step runs ShowScene, which may change flags such as continueShow and ReplayShow
            // through their setters; assigning those again below reuses the backing fields those
            // setters already updated, so the widgets stay consistent.
            step = _step;
            
            treat1HintShow = _treat1HintShow;
            treat2HintShow = _treat2HintShow;
            treatment1ContentShow = _treatment1ContentShow;
            treat1lineComplete = _treat1lineComplete;
            treatment2ContentShow = _treatment2ContentShow;
            treat2lineComplete = _treat2lineComplete;
            
            continueShow = _continueShow;
            
            AADC_ConversionShow = _AADC_ConversionShow;
            AADCAnimState = _AADCAnimState;
            LDOPAArrowShow = _LDOPAArrowShow;
            ConvertLDOPAArrowShow = _ConvertLDOPAArrowShow;
            AADClabelShow = _AADClabelShow;
            DopamineArrowShow = _DopamineArrowShow;
            DopamineLabelShow = _DopamineLabelShow;
            MAOB_ConversionShow = _MAOB_ConversionShow;
            MAOBAnimState = _MAOBAnimState;
            MAOArrowShow = _MAOArrowShow;
            MAOBlabelShow = _MAOBlabelShow;
            MetabolitesArrowShow = _MetabolitesArrowShow;
            MetablabelShow = _MetablabelShow;
            ReplayShow = _ReplayShow;
            
            // Called directly with true so the tutorial timer starts on first load.
            OnShow(TopWindow,true);
        }
    }

    /// <summary>
    /// Only a true show starts tutTimer; a false one does nothing.
    /// </summary>
    void OnShow(cuiWindow sender, bool show)
    {
        if(show)
        {
            tutTimer.start();
        }
    }
    void OnTutTimer()
    {
        Debug.Log("Showing Tutorial on Treatment.Reserach");

    }
    
    /// <summary>
    /// A button found in table 0 updates prediction1 and slot 0; any other button is treated as
    /// table 1. Submit appears only once both tables have a current selection, so a pick in table 0
    /// alone leaves it hidden.
    /// </summary>
    private void OnPrediction(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
    {
        if(radioTables[0].RadioButtonWindows.Contains(button))
        {
            prediction1.RawValue = button.MessageText.RawValue;

            // Save the choice
            choices[0] = buttonNum;
        }
        else
        {
            prediction2.RawValue = button.MessageText.RawValue;

            // Save the choice
            choices[1] = buttonNum;
        }

        if( radioTables[0].CurrentSelection != null && radioTables[1].CurrentSelection != null)
        {
            ShowSubmit = true;
        }
    }

    /// <summary>
    /// Hides Submit and makes both tables read-only before grading. Grading is by position: it is
    /// correct only when each table's selection is its button at index 1, as with choices {1, 1};
    /// {1, 0} or {0, 1} is graded incorrect.
    /// </summary>
    private void OnSubmit(cuiButton sender)
    {
        ShowSubmit = false;
        lockChoices = true;

        if( radioTables[0].CurrentSelection == radioTables[0].RadioButtonWindows[1] && 
                    radioTables[1].CurrentSelection == radioTables[1].RadioButtonWindows[1])
        {
            ShowCorrect = true;
            gradeString = "Correct!";
        }
        else
        {
            ShowIncorrect = true;
            gradeString = "Incorrect!";
        }

        Debug.Log("Submit!");
        ShowInstruction = false;
        
        
        // Logs a high-priority user-choice event under RubricID with both prediction texts.
        // Completed then runs the base page completion and fires PageUIModel_OnComplete.
        cmManager.get().addEvent(RubricID, cmEvent.EventClass.USER_CHOICE,
            cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE,
            Name, "Levadopa: "+prediction1.RawValue + ", MAO-B Inhibitor: "+prediction2.RawValue);
        
        Completed(this, "Treatment.Page2");
    }
    
    
    /// <summary>
    /// Has no backing field, unlike the other flags: before loadUI it reads false and writes are
    /// dropped, and loadUI does not restore it.
    /// </summary>
    private bool ShowSubmit
    {
        get
        {
            if(submit!=null)
                return submit.Show;
            return false;
        }
        set
        {
            if(submit!=null)
                submit.Show = value;
        }
    }
    
    bool _lockChoices = false;
    /// <summary>
    /// true sets ReadOnly on each table that exists; false only stores the flag and leaves ReadOnly
    /// as it was.
    /// </summary>
    public bool lockChoices
    {
        get
        {
            return _lockChoices;
        }
        set
        {
            _lockChoices = value;
            if(_lockChoices)
            {
                if(radioTables[0]!=null)
                    radioTables[0].ReadOnly = true;
                if(radioTables[1]!=null)
                    radioTables[1].ReadOnly = true;
            }
        }
    }
    
    /// <summary>
    /// Reads and writes the Treatment.Grade text directly with no cached copy, so a value set
    /// before loadUI is discarded and a read gives String.Empty.
    /// </summary>
    public string gradeString
    {
        get
        {
            if(grade!=null)
                return grade.RawValue;
            return String.Empty;
        }
        set
        {
            if(grade!=null)
                grade.RawValue = value;
        }
    }
    /// <summary>
    /// Like the other Show properties below, the backing field keeps the state while the widget is
    /// still null, and loadUI pushes it to the widget later.
    /// </summary>
    bool _ShowInstruction = false;
    public bool ShowInstruction
    {
        get
        {
            return _ShowInstruction;
        }
        set
        {
            _ShowInstruction = value;
            if(instruction!=null)
                instruction.Show = value;
        }
    }
    bool _ShowCorrect = false;
    public bool ShowCorrect
    {
        get
        {
            return _ShowCorrect;
        }
        set
        {
            _ShowCorrect = value;
            if(correct!=null)
				correct.Show = value;
			else 
				Debug.Log("correct is null");
        }
    }
    bool _ShowIncorrect = false;
    public bool ShowIncorrect
    {
        get
        {
            return _ShowIncorrect;
        }
        set
        {
            _ShowIncorrect = value;
            if(incorrect!=null)
                incorrect.Show = value;
        }
    }

    bool _Treatment1Show = false;
    public bool Treatment1Show
    {
        get
        {
            return _Treatment1Show;
        }
        set
        {
            _Treatment1Show = value;
            if(Treatment1_Radios!=null)
                Treatment1_Radios.Show = value;
        }
    }

    bool _Treatment2Show = false;
    public bool Treatment2Show
    {
        get
        {
            return _Treatment2Show;
        }
        set
        {
            _Treatment2Show = value;
            if(Treatment2_Radios!=null)
                Treatment2_Radios.Show = value;
        }
    }

    int _step = 0;
    /// <summary>
    /// Every assignment reruns ShowScene, even with an unchanged value. Values outside 0 to 7 are
    /// stored but change nothing on screen.
    /// </summary>
    public int step
    {
        get
        {
            return _step;
        }
        set
        {
            _step = value;
            ShowScene();
        }
        
    }
    /// <summary>
    /// Restarts the sequence at step 0 and stops tutTimer. The tutorial check only writes a log
    /// line.
    /// </summary>
    private void LDOPA(cuiButton sender)
    {
       

        InteractiveArea.Show = true;
        LDOPAButton.Show = true;
        continueShow = true;
        step = 0;
        tutTimer.stop();
        if(tutorial.Show)
        {
            Debug.Log("LDOPA State Activated");
        }

    }

    //Show dopamine label after the Levodopa animation is finished
    void ShowDopamineLabel()
    {
        DopamineLabel.Show = true;
        // Detaching here makes the handler fire once; Continue attaches it again each time step
        // reaches 2.
        AADC_Conversion.UnityGameObject.GetComponent<TreatmentAnimation>().OnTriggerLabelEvent -=ShowDopamineLabel;
    }
    //Show metabolite label after the Dopamine Metabolite animation is finished
    void ShowMAOBLabel()
    {
        Metablabel.Show = true;
        // Detaches itself in the same way; Continue attaches it again each time step reaches 5.
        MAOB_Conversion.UnityGameObject.GetComponent<TreatmentAnimation>().OnTriggerLabelEvent -=ShowMAOBLabel;
    }

    /// <summary>
    /// Advances step up to a cap of 7. The step setter runs ShowScene before the handlers below are
    /// attached: moving from 1 to 2 starts AADC_Conversion, then subscribes ShowDopamineLabel,
    /// which waits for that object's TriggerLabel call.
    /// </summary>
    private void Continue(cuiButton sender)
    {
        if(step != 7)
        {
            step++;
        }
        
        InteractiveArea.Show = true;
        LDOPAButton.Show = true;

        if(step ==2){
            AADC_Conversion.UnityGameObject.GetComponent<TreatmentAnimation>().OnTriggerLabelEvent += ShowDopamineLabel;
        }
        
        if(step ==5){
            MAOB_Conversion.UnityGameObject.GetComponent<TreatmentAnimation>().OnTriggerLabelEvent += ShowMAOBLabel;
        }
    }
    
    /// <summary>
    /// step = 0 runs ShowScene case 0 first, which depresses the LDOPA button set to Normal just
    /// above and regrows the first arrow. The lines after it hide the widgets of later steps and
    /// put both animators back in their idle states.
    /// </summary>
    private void Replay(cuiButton sender)
    {
        Debug.Log("Replay State Activated");
        InteractiveArea.Show = true;
        LDOPAButton.Show = true;
        ReplayShow = false;
        LDOPAButton.State = cuiButton.ButtonState.Normal;
        
        step = 0;
        AADC_ConversionShow = false;
        AADClabelShow = false;
        MAOB_ConversionShow = false;
        MAOBlabelShow = false;
        DopamineArrowShow = false;;
        DopamineLabelShow = false;
        MetabolitesArrowShow = false;
        MetablabelShow = false;
        
        AADCAnimState = "Base Layer.AADC_Idle";
        MAOBAnimState = "Base Layer.MAO_B_Idle";
    }
    
    /// <summary>
    /// Shows the first panel and plays its line. The 2000 hint timer is only created here;
    /// OnFirstTreatmentFinish starts it when the line animation ends, and OnFirstTreatmentHintTimer
    /// then shows the second treatment button.
    /// </summary>
    void FirstTreatment(cuiButton sender)
    {
        sender.Show = false;
        Treatment1Show = true;
        treat1Line.OnAnimationEnd += OnFirstTreatmentFinish;
        
        treat1Line.apply();
        
        afterTreat1Hint = new Castle.Utilities.SimpleMainThreadTimer(2000,OnFirstTreatmentHintTimer);
    }

    void OnFirstTreatmentFinish(cuiWindow sender=null)
    {
        // Sets the backing field rather than treat1lineComplete, so the setter's snap to the end
        // rectangle is skipped.
        _treat1lineComplete = true;
        treat1HintShow = true;
        afterTreat1Hint.start();
    }
    bool _treat1HintShow = false;
    public bool treat1HintShow
    {
        get
        {
            return _treat1HintShow;
        }
        set
        {
            _treat1HintShow = value;
            
            if(treatment1Hint!=null)
                treatment1Hint.Show = value;
        }
    }
    bool _treat2HintShow = false;
    public bool treat2HintShow
    {
        get
        {
            return _treat2HintShow;
        }
        set
        {
            _treat2HintShow = value;
            
            if(treatment2Hint!=null)
                treatment2Hint.Show = value;
        }
    }
    /// <summary>
    /// Created in FirstTreatment and started in OnFirstTreatmentFinish.
    /// </summary>
    Castle.Utilities.SimpleMainThreadTimer afterTreat1Hint;    
    void OnFirstTreatmentHintTimer()
    {
        SecondTreatmentButton.Show = true;
    }
    
    /// <summary>
    /// Follows the same pattern as FirstTreatment with a 3000 timer. When that timer fires,
    /// OnSecondTreatmentHintTimer shows the answer cells of both panels and the instruction.
    /// </summary>
    void SecondTreatment(cuiButton sender)
    {
        sender.Show = false;
        Treatment2Show = true;
        treat2Line.OnAnimationEnd += OnSecondTreatmentFinish;
        
        treat2Line.apply();

        afterTreat2Hint = new Castle.Utilities.SimpleMainThreadTimer(3000,OnSecondTreatmentHintTimer);
    }

    void OnSecondTreatmentFinish(cuiWindow sender=null)
    {
        // Stores the flag without the snap, as OnFirstTreatmentFinish does.
        _treat2lineComplete = true;
        treat2HintShow = true;
        afterTreat2Hint.start();
    }
    bool _treatment1ContentShow = false;
    /// <summary>
    /// Applies to each of the three cells and skips cells not yet looked up.
    /// </summary>
    public bool treatment1ContentShow
    {
        get
        {
            return _treatment1ContentShow;
        }
        set
        {
            _treatment1ContentShow = value;

            for(int a=0; a<treatment1Content.Length; a++)
            {
                if(treatment1Content[a]!=null)
                    treatment1Content[a].Show = value;
            }
        }
    }
    bool _treat1lineComplete = false;
    public bool treat1lineComplete
    {
        get
        {
            return _treat1lineComplete;
        }
        // When true and the line exists, the line window jumps to relative position (0.475, 0)
        // with size (0.05, 1.0), a thin full-height strip, so a restored line appears finished
        // without replaying. false only stores the flag.
        set
        {
            _treat1lineComplete = value;

            if(_treat1lineComplete && treat1Line!=null)
            {
                treat1Line.Target.RelativePos = new Vector2f(0.475,0.0);
                treat1Line.Target.RelativeSize = new Vector2f(0.05,1.0);
            }
        }
    }
    
    bool _treatment2ContentShow = false;
    public bool treatment2ContentShow
    {
        get
        {
            return _treatment2ContentShow;
        }
        set
        {
            _treatment2ContentShow = value;

            for(int a=0; a<treatment2Content.Length; a++)
            {
                if(treatment2Content[a]!=null)
                    treatment2Content[a].Show = value;
            }
        }
    }

    bool _instructionShow = false;
    /// <summary>
    /// Drives the same instruction window as ShowInstruction but keeps its own flag; loadUI
    /// restores only ShowInstruction.
    /// </summary>
    public bool instructionShow
    {
        get
        {
            return _instructionShow;
        }
        set
        {
            _instructionShow = value;

            if(instruction!=null)
                instruction.Show = value;
        }
    }
    bool _treat2lineComplete = false;
    public bool treat2lineComplete
    {
        get
        {
            return _treat2lineComplete;
        }
        set
        {
            _treat2lineComplete = value;

            if(_treat2lineComplete && treat2Line!=null)
            {
                treat2Line.Target.RelativePos = new Vector2f(0.475,0.0);
                treat2Line.Target.RelativeSize = new Vector2f(0.05,1.0);
            }
        }
    }
    Castle.Utilities.SimpleMainThreadTimer afterTreat2Hint;
    /// <summary>
    /// Reveals the answer cells of both panels together with the instruction.
    /// </summary>
    void OnSecondTreatmentHintTimer()
    {
        treatment1ContentShow = true;
        treatment2ContentShow = true;
        instructionShow = true;
    }
    

    bool _continueShow = false;
    /// <summary>
    /// Also writes each assigned value to the log.
    /// </summary>
    public bool continueShow
    {
        get
        {
            return _continueShow;
        }
        set
        {
            _continueShow = value;

            if(continueButton!=null)
                continueButton.Show = value;

            Debug.Log("continueButton.Show= "+value);
        }
    }

    bool _AADC_ConversionShow = false;
    public bool AADC_ConversionShow
    {
        get
        {
            return _AADC_ConversionShow;
        }
        set
        {
            _AADC_ConversionShow = value;

            if(AADC_Conversion!=null)
                AADC_Conversion.Show = value;
        }
    }
    string _AADCAnimState;
    /// <summary>
    /// Plays the named state on AADCAnimator. The field starts null; ShowScene and Replay set names
    /// such as Base Layer.AADC_Conversion for step 2.
    /// </summary>
    public string AADCAnimState
    {
        get
        {
            return _AADCAnimState;
        }
        set
        {
            _AADCAnimState = value;

            if(AADCAnimator!=null)
                AADCAnimator.Play(_AADCAnimState);
        }
    }

    bool _LDOPAArrowShow = false;
    public bool LDOPAArrowShow
    {
        get
        {
            return _LDOPAArrowShow;
        }
        set
        {
            _LDOPAArrowShow = value;

            if(LDOPAArrow!=null)
                LDOPAArrow.Show = value;
        }
    }

    bool _ConvertLDOPAArrowShow = false;
    public bool ConvertLDOPAArrowShow
    {
        get
        {
            return _ConvertLDOPAArrowShow;
        }
        set
        {
            _ConvertLDOPAArrowShow = value;

            if(ConvertLDOPAArrow!=null)
                ConvertLDOPAArrow.Show = value;
        }
    }

    bool _AADClabelShow = false;
    public bool AADClabelShow
    {
        get
        {
            return _AADClabelShow;
        }
        set
        {
            _AADClabelShow = value;

            if(AADClabel!=null)
                AADClabel.Show = value;
        }
    }

    bool _DopamineArrowShow = false;
    public bool DopamineArrowShow
    {
        get
        {
            return _DopamineArrowShow;
        }
        set
        {
            _DopamineArrowShow = value;

            if(DopamineArrow!=null)
                DopamineArrow.Show = value;
        }
    }

    bool _DopamineLabelShow = false;
    public bool DopamineLabelShow
    {
        get
        {
            return _DopamineLabelShow;
        }
        set
        {
            _DopamineLabelShow = value;

            if(DopamineLabel!=null)
                DopamineLabel.Show = value;
        }
    }

    bool _MAOB_ConversionShow = false;
    public bool MAOB_ConversionShow
    {
        get
        {
            return _MAOB_ConversionShow;
        }
        set
        {
            _MAOB_ConversionShow = value;

            if(MAOB_Conversion!=null)
                MAOB_Conversion.Show = value;
        }
    }

    bool _MAOArrowShow = false;
    public bool MAOArrowShow
    {
        get
        {
            return _MAOArrowShow;
        }
        set
        {
            _MAOArrowShow = value;

            if(MAOArrow!=null)
                MAOArrow.Show = value;
        }
    }

    bool _MAOBlabelShow = false;
    public bool MAOBlabelShow
    {
        get
        {
            return _MAOBlabelShow;
        }
        set
        {
            _MAOBlabelShow = value;

            if(MAOBlabel!=null)
                MAOBlabel.Show = value;
        }
    }

    string _MAOBAnimState;
    /// <summary>
    /// Works like AADCAnimState for MAOBAnimator, with names such as Base Layer.MAO_B_Conversion at
    /// step 5.
    /// </summary>
    public string MAOBAnimState
    {
        get
        {
            return _MAOBAnimState;
        }
        set
        {
            _MAOBAnimState = value;

            if(MAOBAnimator!=null)
                MAOBAnimator.Play(_MAOBAnimState);
        }
    }

    bool _MetabolitesArrowShow = false;
    public bool MetabolitesArrowShow
    {
        get
        {
            return _MetabolitesArrowShow;
        }
        set
        {
            _MetabolitesArrowShow = value;

            if(MetabolitesArrow!=null)
                MetabolitesArrow.Show = value;
        }
    }

    bool _MetablabelShow = false;
    public bool MetablabelShow
    {
        get
        {
            return _MetablabelShow;
        }
        set
        {
            _MetablabelShow = value;

            if(Metablabel!=null)
                Metablabel.Show = value;
        }
    }

    bool _ReplayShow = false;
    public bool ReplayShow
    {
        get
        {
            return _ReplayShow;
        }
        set
        {
            _ReplayShow = value;

            if(replayButton!=null)
                replayButton.Show = value;
        }
    }

    /// <summary>
    /// Does nothing until loadUI has set replayButton, so before loading only the stored step
    /// changes. The cases do not hide everything from earlier steps: the dopamine label shown at
    /// step 3 stays visible through step 7 until Replay hides it.
    /// </summary>
    void ShowScene()
    {
        if(replayButton==null)
            return;

        switch(step)
        {
            default:
                break;
            // Step 0: depresses the LDOPA button and grows the first arrow from its left edge.
            case 0:
                LDOPAButton.State = cuiButton.ButtonState.Depressed;
                LDOPAArrowShow = true;
                SetGrowAnimationLeftRight(LDOPAArrow,new Vector2f(0.2055,0.055),new Vector2f(0.3,0.17),true);
                
                continueShow = true;
                break;

            case 1:
				continueShow = true;
                LDOPAArrowShow = false;
                ConvertLDOPAArrowShow = true;
                SetGrowAnimationLeftRight(ConvertLDOPAArrow,new Vector2f(0.401,0.055),new Vector2f(0.3,0.17),true);
                AADC_ConversionShow = true;
                
                AADCAnimState = "Base Layer.AADC_Idle";
                AADClabelShow = true;
                break;
                
            case 2:
				ConvertLDOPAArrowShow = false;
				AADC_ConversionShow = true;
				AADCAnimState = "Base Layer.AADC_Conversion";
                break;
                
            case 3:
                DopamineArrowShow = true;
                DopamineLabelShow = true;
                
                SetGrowAnimationLeftRight(DopamineArrow,new Vector2f(0.531,0.055),new Vector2f(0.3,0.17),true);
                AADC_ConversionShow = true;
                AADCAnimState = "Base Layer.AADC_Idle_WithDopamine";
                break;
                
            // Step 4 grows the MAO arrow from its right edge, since the last argument is false.
            case 4:
                DopamineArrowShow = false;
                
                MAOB_ConversionShow = true;
                MAOArrowShow = true;
                MAOBlabelShow = true;
                
                SetGrowAnimationLeftRight(MAOArrow,new Vector2f(0.2317,0.055),new Vector2f(0.3,0.17),false);
                
                AADCAnimState = "Base Layer.AADC_Idle_WithDopamine";
                MAOBAnimState = "Base Layer.MAO_B_Idle";
                break;
                
            case 5:
                MAOB_ConversionShow = true;
                MAOArrowShow = false;
                
                MAOBAnimState = "Base Layer.MAO_B_Conversion";
                break;
                
            case 6:
                MAOB_ConversionShow = true;
                MetabolitesArrowShow = true;
                MetablabelShow = true;
                
                SetGrowAnimationLeftRight(MetabolitesArrow,new Vector2f(0.47,0.055),new Vector2f(0.3,0.17),false);
                MAOBAnimState = "Base Layer.MAO_B_Idle_WithMetabolite";
                break;
            case 7:
            	MetabolitesArrowShow = false;
            	MAOB_ConversionShow = true;
                // Offers the first treatment only while its panel is not yet shown, so a replay
                // after the treatments began does not bring the button back.
                if(!Treatment1Show)
                    FirstTreatmentButton.Show = true;
                ReplayShow = true;
                continueShow = false;
                break;
        }
        
    }
    
    //Grow dictionary animation for the arrows.
    void SetGrowAnimation(cuiWindow target, Vector2f newPos, Vector2f newSize, bool up)
    {	
		float upHeight = 0f;
		if(!up) upHeight = newSize.y;

        windowAnimate.clearAllKeys();
        windowAnimate.Target = target;
        windowAnimate.Speed=5.0f;
        windowAnimate.addRelativeKey(0f, true,  (newPos + new Vector2f((newSize.x/2),upHeight) ), new Vector2f(0.01,0.01),cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
        windowAnimate.addRelativeKey(1f, true, newPos, newSize,cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
        
        windowAnimate.apply();
        
        windowAnimate.OnAnimationEnd+=ShowLabel;
        target.getWindowByName("Label").Show = false;
    }
    /// <summary>
    /// Grows target from a 0.01 square to newPos and newSize using keys at times 0 and 1. The start
    /// point is at mid-height on the left edge when right is true, and on the right edge otherwise.
    /// For LDOPAArrow: (0.2055, 0.055) + (0, 0.17/2) = (0.2055, 0.14). For MAOArrow: (0.2317,
    /// 0.055) + (0.3, 0.085) = (0.5317, 0.14).
    /// </summary>
    void SetGrowAnimationLeftRight(cuiWindow target, Vector2f newPos, Vector2f newSize, bool right)
    {	
		float side = 0F;
		if(!right) side = newSize.x;

        windowAnimate.clearAllKeys();
        windowAnimate.Target = target;
        windowAnimate.Speed=5.0f;
        windowAnimate.addRelativeKey(0f, true, (newPos + new Vector2f(side ,newSize.y/2) ), new Vector2f(0.01,0.01),cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
        windowAnimate.addRelativeKey(1f, true, newPos, newSize,cuiWindowAnimation.AnimationKey.MODE.EASE_INOUT);
        
        windowAnimate.apply();
        
        // The target's child named Label is hidden now, and ShowLabel shows it again when this
        // animation ends.
        windowAnimate.OnAnimationEnd+=ShowLabel;
        target.getWindowByName("Label").Show = false;
    }
    /// <summary>
    /// Unsubscribes itself first, so each grow call produces a single label show. It relies on the
    /// animation passing the animated window as sender.
    /// </summary>
    void ShowLabel (cuiWindow sender = null)
    {
        windowAnimate.OnAnimationEnd-=ShowLabel;
        sender.getWindowByName("Label").Show = true;
    }
}
