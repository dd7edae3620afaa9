/*
 * Drives an interactive page over the synapse simulation. Loading looks up the page's buttons and
 * arrow windows by name and wires their click handlers. Showing the page restores the camera and
 * simulation scene and starts draining membrane charge each update. A zoom button grows the camera
 * window and then reveals three region buttons; each region button moves the camera and swaps in
 * that region's sub-buttons. Each sub-button sets a flag and shows its text and arrow. When every
 * sub-button of a region has been clicked, the region counts as complete, and once all three
 * regions are complete the page is marked Completed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using WindowManager = Castle.cuiWindowManager;

public class Section1_Page3Model : TextPage {
	private Camera SimulationCamera;

    /// <summary>
    /// Path to the camera window that loadUI resolves into cam2, which the zoom animation then
    /// targets.
    /// </summary>
    public Castle.Generics.WindowPath membraneCamera = new Castle.Generics.WindowPath();
    private cuiCameraWindow cam2;
	/// <summary>
	/// Built in loadUI; OnShow sets its Speed to 1 and hiding the page sets it to 0.
	/// </summary>
	private cuiStylerAnimation zoomIn;
	private cuiWindow glossaryArrow;
    private cuiButton zoomButton;
    private Vector3 DefaultCamPos;
    private Vector3 PreCamPos;
    private Vector3 PostCamPos;
	/// <summary>
	/// The last camera target chosen by a region or Return, so OnShow can zoom back to the same
	/// place when the page is shown again.
	/// </summary>
	private Vector3 CameraPosition;
    private cuiButton PreSynButton;
    private cuiButton CleftButton;
    private cuiButton PostSynButton;
    private cuiButton ReturnButton;
    /// <summary>
    /// Sub-buttons for each region, in the order their handlers are attached in loadUI; Ves, NT,
    /// SNARE, VGCal and Cal use indexes 0 to 4.
    /// </summary>
    private List<cuiButton> PreSynButtons;
    private List<cuiButton> CleftButtons;
    private List<cuiButton> PostSynButtons;
    /// <summary>
    /// Arrow windows whose indexes match PreSynButtons and PostSynButtons, so sub-button k shows
    /// arrow k.
    /// </summary>
    private cuiWindow[] PreSynArrows;
    private cuiWindow[] PostSynArrows;
    /// <summary>
    /// Set once the matching button is clicked and never cleared, so progress lasts across Return
    /// and re-entering a region.
    /// </summary>
    bool clickedPreSyn;
    bool clickedCleft;
    bool clickedPostSyn;
    bool clickedVes;
    bool clickedNt;
    bool clickedSNARE;
    bool clickedVGCal;
    bool clickedCal;
    bool clickedHLNa;
    bool clickedHLAch;
    bool clickedHLCal;
    bool clickedVGNa;
    bool clickedRec;
    bool clickedEnz;
    /// <summary>
    /// Set by checkPreSyn, checkCleft and checkPostSyn when every sub-button flag of that region is
    /// true; they decide highlights and page completion.
    /// </summary>
    bool PreSynComplete;
    bool CleftComplete;
    bool PostSynComplete;
    int i = 0;
    /// <summary>
    /// The sub-button hidden by its most recent click, so it can be shown again when another button
    /// in the same group is clicked.
    /// </summary>
    cuiButton lastClicked;

    protected override void doneLoading()
    {
        base.doneLoading();
        loadUI();
    }

    private void loadUI()
    {
        // Window lookup must come before the animation below, whose end key reads cam2's laid-out
        // position and size.
        cam2 = membraneCamera.getWindow<cuiCameraWindow>();
        DefaultCamPos = new Vector3(0.42f, 0.8f, -17.4f);
        PreCamPos = new Vector3(1.58f, 8f, -12.5f);
        PostCamPos = new Vector3(4.533382f, -3.63448f, -13f);
		CameraPosition = DefaultCamPos;
        
        zoomButton = TopWindow.getWindowByName("ZoomButton") as cuiButton;
        zoomButton.onClickDelegate += OnZoom;
		
		zoomIn = new cuiStylerAnimation ();
		zoomIn.Target = cam2;
        // Two keys make the camera window grow from a zero-size point at the centre (time 0) to
        // its layout rectangle (time 1).
        zoomIn.addRelativeKey(0.0f, true, new Castle.Units.Vector2f(0.5, 0.5), new Castle.Units.Vector2f(0.0f, 0.0f), cuiWindowAnimation.AnimationKey.MODE.NONE);
        zoomIn.addRelativeKey(1.0f, true, cam2.RelativePos, cam2.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.NONE);
		// The region buttons only appear once the zoom has finished.
		zoomIn.OnAnimationEnd += afterZoomAnimation;

        PreSynButton = TopWindow.getWindowByName("PreSynButton") as cuiButton;
        PreSynButton.onClickDelegate += PreSyn;

        CleftButton = TopWindow.getWindowByName("CleftButton") as cuiButton;
        CleftButton.onClickDelegate += Cleft;

        PostSynButton = TopWindow.getWindowByName("PostSynButton") as cuiButton;
        PostSynButton.onClickDelegate += PostSyn;

        ReturnButton = TopWindow.getWindowByName("ReturnButton") as cuiButton;
        ReturnButton.onClickDelegate += Return;

        PreSynButtons = new List<cuiButton>();
        CleftButtons = new List<cuiButton>();
        PostSynButtons = new List<cuiButton>();

        PreSynButtons.Add(TopWindow.getWindowByName("VesButton") as cuiButton);
        PreSynButtons[0].onClickDelegate += Ves;
        PreSynButtons.Add(TopWindow.getWindowByName("NTButton") as cuiButton);
        PreSynButtons[1].onClickDelegate += NT;
        PreSynButtons.Add(TopWindow.getWindowByName("SNAREButton") as cuiButton);
        PreSynButtons[2].onClickDelegate += SNARE;
        PreSynButtons.Add(TopWindow.getWindowByName("VGCalButton") as cuiButton);
        PreSynButtons[3].onClickDelegate += VGCal;
        PreSynButtons.Add(TopWindow.getWindowByName("CalButton") as cuiButton);
        PreSynButtons[4].onClickDelegate += Cal;

        CleftButtons.Add(TopWindow.getWindowByName("HLNaButton") as cuiButton);
        CleftButtons[0].onClickDelegate += HLNa;
        CleftButtons.Add(TopWindow.getWindowByName("HLCalButton") as cuiButton);
        CleftButtons[1].onClickDelegate += HLCal;

        PostSynButtons.Add(TopWindow.getWindowByName("VGNaButton") as cuiButton);
        PostSynButtons[0].onClickDelegate += VGNa;
        PostSynButtons.Add(TopWindow.getWindowByName("RecButton") as cuiButton);
        PostSynButtons[1].onClickDelegate += Rec;
        PostSynButtons.Add(TopWindow.getWindowByName("EnzButton") as cuiButton);
        PostSynButtons[2].onClickDelegate += Enz;

        // Runs over the five pre-synaptic buttons and uses the same index for the shorter cleft
        // (2) and post-synaptic (3) lists. Every sub-button gets UpdateLastClicked after its own
        // handler, so the pressed button hides itself. This relies on PreSynButtons being the
        // longest list.
        for(int i = 0; i < PreSynButtons.Count; i++)
        {
            PreSynButtons[i].onClickDelegate += UpdateLastClicked;
            if(i < CleftButtons.Count)
            {
                CleftButtons[i].onClickDelegate += UpdateLastClicked;
            }
            if(i < PostSynButtons.Count)
            {
                PostSynButtons[i].onClickDelegate += UpdateLastClicked;
            }
        }

        PreSynArrows = new cuiWindow[5];
        PostSynArrows = new cuiWindow[3];

        PreSynArrows[0] = TopWindow.getWindowByName("VesArrow");
        PreSynArrows[1] = TopWindow.getWindowByName("NTArrow");
        PreSynArrows[2] = TopWindow.getWindowByName("SNAREArrow");
        PreSynArrows[3] = TopWindow.getWindowByName("VGCalArrow");
        PreSynArrows[4] = TopWindow.getWindowByName("CalArrow");

        PostSynArrows[0] = TopWindow.getWindowByName("VGNaArrow");
        PostSynArrows[1] = TopWindow.getWindowByName("RecArrow");
        PostSynArrows[2] = TopWindow.getWindowByName("EnzArrow");
    }

    protected override void OnPause(cuiButton sender)
    {
        base.OnPause(sender);
        CaseEnvironmentController.otherSingleton.cameraAnimator.enabled = false;
    }

    protected override void OnTest(cuiButton sender)
    {
        base.OnTest(sender);
        i++;
    }

    /// <summary>
    /// On show, restarts the zoom animation and camera animator and returns to the last camera
    /// position. It makes sure the simulation scene is ready and hooks offset onto the window
    /// manager update. On hide, it stops the animation and clears both highlight kinds.
    /// </summary>
    protected override void OnShow(cuiWindow sender, bool show)
	{
		if(show)
		{
			zoomIn.Speed = 1.0f;
            HideTestButton();
            CaseEnvironmentController.otherSingleton.cameraAnimator.enabled = true;
            // Starting the clip only when it is not already the current state keeps a running
            // transition from restarting at frame zero.
            if (!CaseEnvironmentController.otherSingleton.cameraAnimator.GetCurrentAnimatorStateInfo(0).IsName("SynapticCleftToSynapse"))
            {
                CaseEnvironmentController.otherSingleton.cameraAnimator.Play("SynapticCleftToSynapse", 0, 0f);
            }
            CaseEnvironmentController.otherSingleton.GoToSynapse();
            CameraController.ZoomToPosition(CameraPosition, 30);
			if(!SimulationManager.singleton.STSceneLoaded)
			{
				SimulationManager.singleton.LoadSTScene();
			}
            else
            {
                Debug.Log(string.Format(" ves1 count: {0}, ves2 count: {1}, mid count: {2}",
                    SimulationManager.spaceContainer.regions[3].getParticleCount(ParticleFactory.ParticleEnum.Ach),
                    SimulationManager.spaceContainer.regions[4].getParticleCount(ParticleFactory.ParticleEnum.Ach),
                    SimulationManager.spaceContainer.regions[0].getParticleCount(ParticleFactory.ParticleEnum.Ach) > 0));
                // An already-loaded scene is reloaded when region 3 or 4 holds fewer than five Ach
                // particles or region 0 holds any, e.g. counts 5, 4, 0 trigger a reload because
                // region 4 has 4. The vesicles are decoupled whether or not a reload happened.
                if (SimulationManager.spaceContainer.regions[3].getParticleCount(ParticleFactory.ParticleEnum.Ach) < 5
                    || SimulationManager.spaceContainer.regions[4].getParticleCount(ParticleFactory.ParticleEnum.Ach) < 5
                    || SimulationManager.spaceContainer.regions[0].getParticleCount(ParticleFactory.ParticleEnum.Ach) > 0)
                {
                    SimulationManager.singleton.LoadSTScene();
                }
                SimulationManager.spaceContainer.vesicles[0].Decouple();
                SimulationManager.spaceContainer.vesicles[1].Decouple();
            }
            // Removing before adding keeps exactly one subscription, so showing the page twice
            // does not double the charge drain.
            TopWindow.WindowManager.OnUpdate -= offset;
            TopWindow.WindowManager.OnUpdate += offset;
        }
		else
		{
            HighlightPool.HideAll();
            if (zoomIn != null)
            {
                zoomIn.Speed = 0.0f;
            }
            SimulationManager.singleton.resetHighlight();
		}
	}
	
	/// <summary>
	/// Hides the zoom button, title and text tray while the camera window animates in;
	/// afterZoomAnimation then shows the region buttons.
	/// </summary>
	private void OnZoom(cuiButton sender)
	{
		cam2.Show = true;
		zoomIn.apply();
        zoomButton.Show = false;
        TitleArea.Show = false;
        ShowTextTray(false);
    }

    private void Finish(cuiButton sender)
    {
        if (active && !Completed)
        {
            Completed = true;
        }
    }

    private void afterZoomAnimation(cuiWindow sender)
    {
        PreSynButton.Show = true;
        CleftButton.Show = true;
        PostSynButton.Show = true;
        HighlightPool.HighlightWindow(PostSynButton, true);
        HighlightPool.HighlightWindow(CleftButton, true);
        HighlightPool.HighlightWindow(PreSynButton, true);
        SimulationCamera = Camera.current;
    }

    /// <summary>
    /// Each region handler moves the camera, remembers the position for OnShow, and shows the tray
    /// with the region's intro text. It then clears the region highlights, shows only its own
    /// sub-buttons and records the visit. Calling the region check right away matters when all its
    /// sub-buttons were clicked on an earlier visit.
    /// </summary>
    private void PreSyn(cuiButton sender)
    {
        CameraController.ZoomToPosition(PreCamPos, 30);
        CameraPosition = PreCamPos;
        TitleArea.Show = true;
        ShowTextTray(true);
        SetTrayText("Section1.Page3.Line2");
        HideHighlights();
        PreSynButtonsControl(true);
        CleftButtonsControl(false);
        PostSynButtonsControl(false);
        clickedPreSyn = true;
        checkPreSyn();
    }

    private void Cleft(cuiButton sender)
    {
        Debug.Log(CameraController.singleton);
        CameraController.ZoomToPosition(new Vector3(0, 0, -12), 30);
        CameraPosition = new Vector3(0, 0, -12);
        clickedCleft = true;
        TitleArea.Show = true;
        ShowTextTray(true);
        SetTrayText("Section1.Page3.Line8");
        HideHighlights();
        PreSynButtonsControl(false);
        CleftButtonsControl(true);
        PostSynButtonsControl(false);
        checkCleft();
    }

    private void PostSyn(cuiButton sender)
    {
        CameraController.ZoomToPosition(PostCamPos, 30);
        CameraPosition = PostCamPos;
        clickedPostSyn = true;
        TitleArea.Show = true;
        ShowTextTray(true);
        SetTrayText("Section1.Page3.Line11");
        HideHighlights();
        PreSynButtonsControl(false);
        CleftButtonsControl(false);
        PostSynButtonsControl(true);
        checkPostSyn();
    }

    /// <summary>
    /// Goes back to the overview: default camera, sub-buttons and arrows hidden, and the three
    /// region buttons shown again. Only regions not yet complete are highlighted.
    /// </summary>
    private void Return(cuiButton sender)
    {
        CameraController.ZoomToPosition(DefaultCamPos, 30);
        CameraPosition = DefaultCamPos;
        TitleArea.Show = false;
        ShowTextTray(false);
        HideButtons();
        HideArrows();
        PreSynButton.Show = true;
        CleftButton.Show = true;
        PostSynButton.Show = true;
        ReturnButton.Show = false;
        HighlightPool.HighlightWindow(ReturnButton, false);
        if (CleftComplete == false)
        {
            HighlightPool.HighlightWindow(CleftButton, true);
        }
        else
        {
            HighlightPool.HighlightWindow(CleftButton, false);
        }
        if(PreSynComplete == false)
        {
            HighlightPool.HighlightWindow(PreSynButton, true);
        }
        else
        {
            HighlightPool.HighlightWindow(PreSynButton, false);
        }
        if(PostSynComplete == false)
        {
            HighlightPool.HighlightWindow(PostSynButton, true);
        }
        else
        {
            HighlightPool.HighlightWindow(PostSynButton, false);
        }
        SimulationManager.singleton.resetHighlight();
    }

    /// <summary>
    /// Each sub-button handler removes its own highlight, shows its text, and shows only its own
    /// arrow (HideArrows first). It then sets its flag and rechecks whether its region is complete.
    /// </summary>
    private void Ves(cuiButton sender)
    {
        HighlightPool.HighlightWindow(PreSynButtons[0], false);
        SetTrayText("Section1.Page3.Line3");
        HideArrows();
        clickedVes = true;
        PreSynArrows[0].Show = true;
        checkPreSyn();
    }

    private void NT(cuiButton sender)
    {
        HighlightPool.HighlightWindow(PreSynButtons[1], false);
        SetTrayText("Section1.Page3.Line4");
        HideArrows();
        clickedNt = true;
        PreSynArrows[1].Show = true;
        checkPreSyn();
    }
    private void SNARE(cuiButton sender)
    {
        HighlightPool.HighlightWindow(PreSynButtons[2], false);
        SetTrayText("Section1.Page3.Line5");
        HideArrows();
        clickedSNARE = true;
        PreSynArrows[2].Show = true;
        checkPreSyn();
    }
    private void VGCal(cuiButton sender)
    {
        HighlightPool.HighlightWindow(PreSynButtons[3], false);
        SetTrayText("Section1.Page3.Line6");
        HideArrows();
        clickedVGCal = true;
        PreSynArrows[3].Show = true;
        checkPreSyn();
    }
    private void Cal(cuiButton sender)
    {
        HighlightPool.HighlightWindow(PreSynButtons[4], false);
        SetTrayText("Section1.Page3.Line7");
        HideArrows();
        clickedCal = true;
        PreSynArrows[4].Show = true;
        checkPreSyn();
    }

    /// <summary>
    /// The cleft handlers highlight one particle kind in the simulation and switch the other two
    /// off, so only one kind stands out at a time.
    /// </summary>
    private void HLNa(cuiButton sender)
    {
        CameraController.ZoomToPosition(new Vector3(0, 0, -12));
        SimulationManager.singleton.Highlight(ParticleFactory.ParticleEnum.Ach, false);
        SimulationManager.singleton.Highlight(ParticleFactory.ParticleEnum.Ca, false);
        SimulationManager.singleton.Highlight(ParticleFactory.ParticleEnum.Na, true);
        HighlightPool.HighlightWindow(CleftButtons[0], false);
        SetTrayText("Section1.Page3.Line9");
        clickedHLNa = true;
        checkCleft();
    }

    private void HLAch(cuiButton sender)
    {
        SimulationManager.singleton.Highlight(ParticleFactory.ParticleEnum.Ca, false);
        SimulationManager.singleton.Highlight(ParticleFactory.ParticleEnum.Na, false);
        SimulationManager.singleton.Highlight(ParticleFactory.ParticleEnum.Ach, true);
        clickedHLAch = true;
    }

    private void HLCal(cuiButton sender)
    {
        CameraController.ZoomToPosition(new Vector3(0, 0, -12));
        SimulationManager.singleton.Highlight(ParticleFactory.ParticleEnum.Ach, false);
        SimulationManager.singleton.Highlight(ParticleFactory.ParticleEnum.Na, false);
        SimulationManager.singleton.Highlight(ParticleFactory.ParticleEnum.Ca, true);
        HighlightPool.HighlightWindow(CleftButtons[1], false);
        SetTrayText("Section1.Page3.HLCal");
        HideArrows();
        clickedHLCal = true;
        checkCleft();
    }

    private void VGNa(cuiButton sender)
    {
        HighlightPool.HighlightWindow(PostSynButtons[0], false);
        SetTrayText("Section1.Page3.Line12");
        HideArrows();
        clickedVGNa = true;
        PostSynArrows[0].Show = true;
        checkPostSyn();
    }

    private void Rec(cuiButton sender)
    {
        HighlightPool.HighlightWindow(PostSynButtons[1], false);
        SetTrayText("Section1.Page3.Line13");
        HideArrows();
        clickedRec = true;
        PostSynArrows[1].Show = true;
        checkPostSyn();
    }

    private void Enz(cuiButton sender)
    {
        HighlightPool.HighlightWindow(PostSynButtons[2], false);
        SetTrayText("Section1.Page3.Line14");
        HideArrows();
        clickedEnz = true;
        PostSynArrows[2].Show = true;
        checkPostSyn();
    }

	/// <summary>
	/// Example: clicking Ves hides Ves; clicking NT next shows Ves again and hides NT. If the
	/// previous button was in another group it stays hidden, but switching regions hides that
	/// group's buttons anyway.
	/// </summary>
	private void UpdateLastClicked(cuiButton sender)
	{
        if (lastClicked != null)
        {
            if ((PreSynButtons.Contains(sender) && PreSynButtons.Contains(lastClicked))
                || (CleftButtons.Contains(sender) && CleftButtons.Contains(lastClicked))
                || (PostSynButtons.Contains(sender) && PostSynButtons.Contains(lastClicked)))
            {
                lastClicked.Show = true;
            }
        }
        lastClicked = sender;
        lastClicked.Show = false;
    }

    /// <summary>
    /// Does nothing while the page is inactive. On true, hides the region buttons and arrows and
    /// shows all five sub-buttons, highlighting them until the region is complete. On false, only
    /// hides them. The fixed bound of 5 requires exactly five entries in PreSynButtons.
    /// </summary>
    private void PreSynButtonsControl(bool On)
    {
        if (active)
        {
            if (On)
            {
                HideArrows();
                PreSynButton.Show = false;
                CleftButton.Show = false;
                PostSynButton.Show = false;
                Debug.Log("I got this far");
                for (int i = 0; i < 5; i++)
                {
                    Debug.Log("Doing this hopefully 5 times");
                    PreSynButtons[i].Show = true;
                    if(PreSynComplete == false)
                    {
                        HighlightPool.HighlightWindow(PreSynButtons[i], true);
                    }
                }
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    PreSynButtons[i].Show = false;
                }
            }
        }
    }

    /// <summary>
    /// Same pattern as PreSynButtonsControl, but bounded by the list count and clearing highlights
    /// when turned off.
    /// </summary>
    private void CleftButtonsControl(bool On)
    {
        if (active)
        {
            if (On)
            {
                HideArrows();
                PreSynButton.Show = false;
                CleftButton.Show = false;
                PostSynButton.Show = false;
                Debug.Log("cleftComplete is " + CleftComplete);
                for (int i = 0; i < CleftButtons.Count; i++)
                {
                    CleftButtons[i].Show = true;
                    if (CleftComplete == false)
                    {
                        HighlightPool.HighlightWindow(CleftButtons[i], true);
                    }
                }
            }
            else
            {
                for (int i = 0; i < CleftButtons.Count; i++)
                {
                    CleftButtons[i].Show = false;
                    HighlightPool.HighlightWindow(CleftButtons[i], false);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern for the three post-synaptic buttons; the fixed bound of 3 must match
    /// PostSynButtons and PostSynArrows.
    /// </summary>
    private void PostSynButtonsControl(bool On)
    {
        if (active)
        {
            if (On)
            {
                HideArrows();
                PreSynButton.Show = false;
                CleftButton.Show = false;
                PostSynButton.Show = false;
                for (int i = 0; i < 3; i++)
                {
                    PostSynButtons[i].Show = true;
                    if(PostSynComplete == false)
                    {
                        HighlightPool.HighlightWindow(PostSynButtons[i], true);
                    }
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    PostSynButtons[i].Show = false;
                    HighlightPool.HighlightWindow(PostSynButtons[i], false);
                }
            }
        }
    }

    /// <summary>
    /// Bounds 5 and 3 must match the sizes the arrow arrays are created with in loadUI.
    /// </summary>
    private void HideArrows()
    {
        for (int i = 0; i < 5; i++)
        {
            PreSynArrows[i].Show = false;
        }
        for (int i = 0; i < 3; i++)
        {
            PostSynArrows[i].Show = false;
        }
    }

    private void HideButtons()
    {
        for (int i = 0; i < 5; i++)
        {
            PreSynButtons[i].Show = false;
        }
        for (int i = 0; i < CleftButtons.Count; i++)
        {
            CleftButtons[i].Show = false;
        }
        for (int i = 0; i < 3; i++)
        {
            PostSynButtons[i].Show = false;
        }
    }

    private void HideHighlights()
    {
        HighlightPool.HighlightWindow(PostSynButton, false);
        HighlightPool.HighlightWindow(CleftButton, false);
        HighlightPool.HighlightWindow(PreSynButton, false);
    }

    /// <summary>
    /// The region checks run after every click in a region but only act once all flags are set.
    /// They then mark the region complete, try to complete the page, and show Return. Return is
    /// highlighted only while the page is not yet Completed, so finishing the last region leaves it
    /// unhighlighted.
    /// </summary>
    private void checkPreSyn()
    {
        if (clickedVes && clickedNt && clickedSNARE && clickedVGCal && clickedCal)
        {
            PreSynComplete = true;
            CheckComplete();
            ReturnButton.Show = true;
            if (Completed == false)
            {
                HighlightPool.HighlightWindow(ReturnButton, true);
            }
        }
    }

    private void checkCleft()
    {
        if(clickedHLNa && clickedHLCal)
        {
            CleftComplete = true;
            CheckComplete();
            ReturnButton.Show = true;
            if (Completed == false)
            {
                HighlightPool.HighlightWindow(ReturnButton, true);
            }
        }
    }

    private void checkPostSyn()
    {
        if (clickedVGNa && clickedRec && clickedEnz)
        {
            PostSynComplete = true;
            CheckComplete();
            ReturnButton.Show = true;
            if (Completed == false)
            {
                HighlightPool.HighlightWindow(ReturnButton, true);
            }
        }
    }

    /// <summary>
    /// Needs all three regions visited and complete. The !Completed check means Completed is only
    /// ever set from false to true here.
    /// </summary>
    private void CheckComplete()
    {
        if(clickedPreSyn && clickedCleft && clickedPostSyn && PreSynComplete && CleftComplete && PostSynComplete && !Completed)
        {
            Completed = true;
        }
    }

    /// <summary>
    /// Hooked to the window manager update, so while the page is active membrane 0 loses 100 charge
    /// units every update tick.
    /// </summary>
    private void offset()
    {
        if (active)
        {
            SimulationManager.spaceContainer.membranes[0].charge -= 100;
        }
    }
}
