/*
 * Runs a page with two excite buttons that share the ExciteZoom handler. Each button reveals its
 * own arrow, hides the other arrow, hides itself, and zooms the camera to its own position. When
 * two clicks are counted, the page completes. OnUIReset shows both buttons again and clears the
 * count. While the page is active, offset lowers membrane 0's charge by 100 on every
 * window-manager update.
 */
using UnityEngine;

using Castle;
using Castle.Units;
using Castle.Generics;
using Castle.Utilities;

public class Section7_Page4Model : SimPage {

    private cuiButton ExciteButton;
    private cuiWindow ExciteArrow;
    private cuiButton ExciteButtonGlut;
    private cuiWindow ExciteArrowGlut;

    private int i;
    private int clicked;

    public Section7_Page4Model() { }

    public override void start() {
        loadUI();
        base.start();
    }

    private void loadUI() {
        ExciteButton = TopWindow.getWindowByName("ExciteButton") as cuiButton;
        ExciteButton.onClickDelegate += ExciteZoom;
        ExciteButtonGlut = TopWindow.getWindowByName("ExciteButtonGlut") as cuiButton;
        ExciteButtonGlut.onClickDelegate += ExciteZoom;
        ExciteArrow = TopWindow.getWindowByName("ExciteArrow");
        ExciteArrowGlut = TopWindow.getWindowByName("ExciteArrowGlut");
    }

    protected override void OnPause(cuiButton sender) {
        base.OnPause(sender);
    }

    protected override void OnUIReset(cuiButton sender) {
        base.OnUIReset(sender);
        CameraController.ZoomToPosition(new Vector3(5.8f, 0f, -11.0f));
        ExciteButton.Show = true;
        ExciteButtonGlut.Show = true;
        ExciteArrow.Show = false;
        ExciteArrowGlut.Show = false;
        // Clearing clicked means both excitations must be clicked again after a reset before
        // completion.
        clicked = 0;
    }
    protected override void OnTest(cuiButton sender) {
        base.OnTest(sender);
        i++;

    }

    /// <summary>
    /// The zoom target depends on completion: an unfinished page gets the overview position, and a
    /// finished one a closer view.
    /// </summary>
    protected override void OnShow(cuiWindow sender, bool show) {
        if(show) {
            Debug.Log("Section7.Page4.OnShow");
            if(!Completed) {
                CameraController.ZoomToPosition(new Vector3(5.8f, -2f, -11.0f));
            } else {
                CameraController.ZoomToPosition(new Vector3(9.33f, -0.17f, -9f), 30f);
            }
            if (!SimulationManager.singleton.STSceneLoaded_StimNeuron) {
                SimulationManager.singleton.ResetSTScene_NeuronStim();
            }
            // Removing before adding keeps a single offset subscription across repeated shows.
            TopWindow.WindowManager.OnUpdate -= offset;
            TopWindow.WindowManager.OnUpdate += offset;
        } else {
            HighlightPool.HideAll();
        }
    }

    /// <summary>
    /// Tells the two buttons apart by sender. Any other sender only adds to the count.
    /// </summary>
    private void ExciteZoom(cuiButton sender) {
        if(sender == ExciteButton) {
            ExciteArrow.Show = true;
            ExciteArrowGlut.Show = false;
            ExciteButton.Show = false;
            CameraController.ZoomToPosition(new Vector3(8.13f, -1.02f, -9f), 30f);
        }
        else if(sender == ExciteButtonGlut) {
            ExciteArrowGlut.Show = true;
            ExciteArrow.Show = false;
            ExciteButtonGlut.Show = false;
            CameraController.ZoomToPosition(new Vector3(6.17f, -2f, -9f), 30f);
        }
        clicked += 1;
        // Each button hides itself, so reaching 2 normally takes one click on each; Completed is
        // set only the first time.
        if(clicked == 2 && !Completed) {
            Completed = true;

        }
    }

    /// <summary>
    /// Lowers membrane 0's charge by 100 on each update while the page is active.
    /// </summary>
    private void offset() {
        if(active) {
            SimulationManager.spaceContainer.membranes[0].charge = SimulationManager.spaceContainer.membranes[0].charge - 100;
        }
    }
}
