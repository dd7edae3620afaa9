/*
 * Drives the colour, rim colour, rim width and visibility of groups of scene objects by writing
 * shader properties on the Renderer material of each listed Transform. Public methods either set
 * colours at once (the ion highlight and Ach show/hide methods) or set the shared myState field
 * and start coroutines that ease a property toward a target every frame. Each such coroutine keeps
 * running only while myState still equals the state it was started with, so a later call that
 * changes myState ends the earlier loops. A later call that sets the same state lets the old and
 * new loops run side by side. Every list element needs a Renderer, and the coroutine starters read
 * their starting value from the first element of their list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// Every writer goes through Renderer.material, which in Unity gives each renderer its own material
/// instance, so changes reach only the listed objects and not the shared material asset.
/// </summary>
public class SpreadColorController : MonoBehaviour
{
    //Channel Effects
    public List<Transform> ChildRenderers = new List<Transform>();
    /// <summary>
    /// Start sets these objects to LigandColorB, and the ligand activate and deactivate methods
    /// read their starting colour from element 0, so the list must not be empty when those are
    /// called.
    /// </summary>
    public List<Transform> LigandGatedObjects = new List<Transform>();
    /// <summary>
    /// Each of the three VGNA groups has its own colour, rim-colour and rim-width writers and
    /// coroutines. The open and close methods index [0], so each group needs at least one element
    /// before they are called.
    /// </summary>
    public List<Transform> VGNA1 = new List<Transform>();
    public List<Transform> VGNA2 = new List<Transform>();
    public List<Transform> VGNA3 = new List<Transform>();
    /// <summary>
    /// Only Renderer.enabled is changed on these, by HideAch (also run from Start) and by ShowAch.
    /// </summary>
    public List<Transform> Ach = new List<Transform>();

    //1 Left Ions
    public List<Transform> ionsA = new List<Transform>();
    /// <summary>
    /// The left-side lists are recoloured by HighlightIonsA, B, C and A2 and by ResetHighlights,
    /// each setting absolute colours rather than blending.
    /// </summary>
    public List<Transform> ionsB = new List<Transform>();
    public List<Transform> ionsBNa = new List<Transform>();
    public List<Transform> ionsC = new List<Transform>();
    public List<Transform> ionsCNa = new List<Transform>();
    //Right Ions
    public List<Transform> ionsA2 = new List<Transform>();
    /// <summary>
    /// The right-side lists are recoloured by HighlightIonsA2, B2 and C2, and HighlightIonsA also
    /// greys ionsD2 and ionsDNa2.
    /// </summary>
    public List<Transform> ionsB2 = new List<Transform>();
    public List<Transform> ionsC2 = new List<Transform>();
    public List<Transform> ionsCNa2 = new List<Transform>();
    public List<Transform> ionsD2 = new List<Transform>();
    public List<Transform> ionsDNa2 = new List<Transform>();

    //3- Other Ions
    public List<Transform> ionsA3 = new List<Transform>();


    Color CloseVolt_RimColor;
    /// <summary>
    /// Light grey rim that the VGNA open loops ease toward, also used as the rim of every
    /// highlighted ion group.
    /// </summary>
    private Color OpenVolt_RimColor = new Color(0.6f, 0.6f, 0.6f);

    Color CloseVolt_Color;
    /// <summary>
    /// Mid grey body colour that the VGNA open loops ease toward.
    /// </summary>
    private Color OpenVolt_Color = new Color(0.45f, 0.45f, 0.45f);

    /// <summary>
    /// HighlightNa is green and HighlightK is a purple-grey, each used for lit ion groups. Greyed
    /// is written to both colour and rim of groups pushed into the background.
    /// </summary>
    Color HighlightNa = new Color(0, 1, 0.07f);
    Color HighlightK = new Color(0.45f, 0.36f, 0.54f);
    Color Greyed = new Color(0.2f, 0.2f, 0.2f);

    Color OpenActive_Color = new Color(0.7f, 0.7f, 0.2f);
    Color CloseActive_Color = new Color(0.4f, 0.28f, 0.22f);

    /// <summary>
    /// LigandColorA is the target of LigandChannelActivate. LigandColorB is both the colour set in
    /// Start and the target of LigandChannelDeactivate.
    /// </summary>
    Color LigandColorA = new Color(0.5f, 0.1f, 0.14f);
    Color LigandColorB = new Color(0f, 0.76f, 0.15f);

    /// <summary>
    /// Near-black body and dark brown rim that the CloseGate loops ease toward.
    /// </summary>
    Color RefractColor = new Color(0.05f, 0.05f, 0.05f);
    Color RefractRim = new Color(0.1f, 0.05f, 0);

    /// <summary>
    /// Filled by SetupStateGradients, which uses all eight colour keys a Unity Gradient can hold.
    /// </summary>
    Gradient RimColor_Gradient = new Gradient();
    /// <summary>
    /// Rim width shared between LerpRimWidth, which writes it, and the MoveTowards rim loops, which
    /// only read it. It starts at 0.5, the same base the rim-width loops add their offset to.
    /// </summary>
    float rW = 0.5f;
    bool rimTrigger;
    /// <summary>
    /// Only ChannelOpen, CloseGate and ChannelClose are assigned in this class. Idle, the first
    /// value, is what myState holds before any call.
    /// </summary>
    enum AnimStates
    {
        Idle, VoltageOpening, VoltageClosing, ChannelOpen, CloseGate, ChannelClose
    };
    /// <summary>
    /// Shared stop flag for every looping coroutine. Each loop compares it with its own reqState
    /// once per frame, so a change ends old loops at their next frame rather than immediately.
    /// </summary>
    private AnimStates myState;

    /// <summary>
    /// Runs once before the first frame, putting every ligand-gated object at its resting
    /// LigandColorB and hiding the Ach renderers, so both begin in a known state.
    /// </summary>
    void Start()
    {
        foreach (Transform t in LigandGatedObjects)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", LigandColorB);
        }
        HideAch();
    }
    
    /// <summary>
    /// Builds a rim colour ramp that is symmetric around 0.5. It runs from dark red at 0, brightens
    /// through red to orange at 0.5, falls back to the same dark red at 0.99, then jumps to neutral
    /// grey at 1.0.
    /// </summary>
    void SetupStateGradients()
    {
        GradientColorKey[] colorKey;
        GradientAlphaKey[] alphaKey;

        colorKey = new GradientColorKey[8];

        colorKey[0].color = new Color(0.32f, 0.16f, 0.16f);
        colorKey[0].time = 0.0f;

        colorKey[1].color = new Color(0.57f, 0.1f, 0.1f);
        colorKey[1].time = 0.17f;

        colorKey[2].color = new Color(0.78f, 0.05f, 0.05f);
        colorKey[2].time = 0.33f;

        colorKey[3].color = new Color(1.0f, 0.35f, 0.09f);
        colorKey[3].time = 0.5f;

        colorKey[4].color = new Color(0.78f, 0.05f, 0.05f);
        colorKey[4].time = 0.67f;

        colorKey[5].color = new Color(0.57f, 0.1f, 0.1f);
        colorKey[5].time = 0.83f;

        colorKey[6].color = new Color(0.32f, 0.16f, 0.16f);
        colorKey[6].time = 0.99f;

        colorKey[7].color = new Color(0.24f, 0.24f, 0.24f);
        colorKey[7].time = 1.0f;


        // Alpha falls linearly from opaque at 0 to transparent at 0.99, so evaluating at 0.5 gives
        // about 0.495.
        alphaKey = new GradientAlphaKey[2];

        alphaKey[0].alpha = 1.0f;
        alphaKey[0].time = 0.0f;
        alphaKey[1].alpha = 0.0f;
        alphaKey[1].time = 0.99f;

        RimColor_Gradient.SetKeys(colorKey, alphaKey);
    }

    /// <summary>
    /// Steps rW toward goalWidth once per frame and writes it to every child renderer, ending when
    /// the two are equal. The step limit is Time.time, the seconds since play began, so at
    /// Time.time 3 a move from 0.5 to 0.1 completes in one frame. MoveTowards never overshoots, so
    /// rW lands exactly on goalWidth.
    /// </summary>
    IEnumerator LerpRimWidth(float goalWidth)
    {
        while (rW != goalWidth)
        {
            rW = Mathf.MoveTowards(rW, goalWidth, Time.time);
            SetChildRimWidth(rW);
            yield return null;
        }
    }

    /// <summary>
    /// Writes one colour property to every VGNA1 material. The VGNA2 and VGNA3 versions below
    /// differ only in the list they walk, and the colour loops call them every frame.
    /// </summary>
    void SetVGNA1ColorProperty(string propName, Color color)
    {
        foreach (Transform t in VGNA1)
        {
            t.GetComponent<Renderer>().material.SetColor(propName, color);
        }
    }
    void SetVGNA2ColorProperty(string propName, Color color)
    {
        foreach (Transform t in VGNA2)
        {
            t.GetComponent<Renderer>().material.SetColor(propName, color);
        }
    }
    void SetVGNA3ColorProperty(string propName, Color color)
    {
        foreach (Transform t in VGNA3)
        {
            t.GetComponent<Renderer>().material.SetColor(propName, color);
        }
    }
    /// <summary>
    /// Same pattern for the ligand-gated objects, called each frame by LigandBasedColorLoop.
    /// </summary>
    void SetLigandColorProperty(string propName, Color color)
    {
        foreach (Transform t in LigandGatedObjects)
        {
            t.GetComponent<Renderer>().material.SetColor(propName, color);
        }
    }
    void SetChildColorProperty(string propName, Color color)
    {
        foreach (Transform t in ChildRenderers)
        {
            t.GetComponent<Renderer>().material.SetColor(propName, color);
        }
    }

    /// <summary>
    /// Shortcut with the property fixed to _Color. SetChildRimColor below does the same for
    /// _RimColor.
    /// </summary>
    void SetChildColor(Color color)
    {
        foreach (Transform t in ChildRenderers)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", color);
        }
    }

    void SetChildRimColor(Color color)
    {
        foreach (Transform t in ChildRenderers)
        {
            t.GetComponent<Renderer>().material.SetColor("_RimColor", color);
        }
    }
    /// <summary>
    /// Per-group rim colour writers with the property fixed to _RimColor.
    /// </summary>
    void SetVGNA1RimColor(Color color)
    {
        foreach (Transform t in VGNA1)
        {
            t.GetComponent<Renderer>().material.SetColor("_RimColor", color);
        }
    }
    void SetVGNA2RimColor(Color color)
    {
        foreach (Transform t in VGNA2)
        {
            t.GetComponent<Renderer>().material.SetColor("_RimColor", color);
        }
    }
    void SetVGNA3RimColor(Color color)
    {
        foreach (Transform t in VGNA3)
        {
            t.GetComponent<Renderer>().material.SetColor("_RimColor", color);
        }
    }

    /// <summary>
    /// Writes a float rim width to every child renderer and is what LerpRimWidth calls each frame.
    /// The VGNA versions below are what the rim-width loops call.
    /// </summary>
    void SetChildRimWidth(float rimWidth)
    {
        foreach (Transform t in ChildRenderers)
        {
            t.GetComponent<Renderer>().material.SetFloat("_RimWidth", rimWidth);
        }
    }
    void SetVGNA1RimWidth(float rimWidth)
    {
        foreach (Transform t in VGNA1)
        {
            t.GetComponent<Renderer>().material.SetFloat("_RimWidth", rimWidth);
        }
    }
    void SetVGNA2RimWidth(float rimWidth)
    {
        foreach (Transform t in VGNA2)
        {
            t.GetComponent<Renderer>().material.SetFloat("_RimWidth", rimWidth);
        }
    }
    void SetVGNA3RimWidth(float rimWidth)
    {
        foreach (Transform t in VGNA3)
        {
            t.GetComponent<Renderer>().material.SetFloat("_RimWidth", rimWidth);
        }
    }

    /// <summary>
    /// Eases the _Color of the ligand objects from the current colour of Mat toward EndColor. Each
    /// frame it moves the fraction Time.deltaTime of the remaining gap, about 1.7% at 60 fps. Every
    /// ligand object receives the same colour, taken from Mat rather than from each object's own
    /// value.
    /// </summary>
    IEnumerator LerpLigand(Material Mat, Color EndColor)
    {
        Color Start = Mat.GetColor("_Color");
        while (Start != EndColor)
        {
            Start = Color.Lerp(Start, EndColor, Time.deltaTime);
            foreach (Transform t in LigandGatedObjects)
            {
                t.GetComponent<Renderer>().material.SetColor("_Color", Start);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Same easing as LerpLigand, applied to ChildRenderers.
    /// </summary>
    IEnumerator LerpTransportColor(Material Mat, Color EndColor)
    {
        Color Start = Mat.GetColor("_Color");
        while (Start != EndColor)
        {
            Start = Color.Lerp(Start, EndColor, Time.deltaTime);
            foreach (Transform t in ChildRenderers)
            {
                t.GetComponent<Renderer>().material.SetColor("_Color", Start);
            }
            yield return null;
        }
    }



    /// <summary>
    /// One easing step for every looping colour coroutine, with t equal to deltaTime times 2. At 60
    /// fps, where deltaTime is about 0.0167, each frame closes about 3.3% of the remaining gap.
    /// Color.Lerp clamps t to 1, so a frame of 0.5 s or longer snaps straight to EndColor.
    /// </summary>
    Color ColorLerp(Color StartColor, Color EndColor)
    {
        return Color.Lerp(StartColor, EndColor, Time.deltaTime * 2);
    }

    #region CoRoutines
    /// <summary>
    /// Reads the starting value of ShaderProperty from m once, then keeps its own running colour,
    /// easing it toward finishedColor and writing it to all ligand objects each frame. It has no
    /// end condition of its own: it runs until myState differs from reqState and keeps rewriting
    /// the colour as it closes in on the target.
    /// </summary>
    IEnumerator LigandBasedColorLoop(Material m, string ShaderProperty, Color finishedColor, AnimStates reqState)
    {
        Color Start = m.GetColor(ShaderProperty);
        while (myState == reqState)
        {
            Start = ColorLerp(Start, finishedColor);
            SetLigandColorProperty(ShaderProperty, Start);
            yield return null;
        }
    }
    /// <summary>
    /// Same pattern as the ligand loop for VGNA1. An open or close call starts two of these at
    /// once, one for _Color and one for _RimColor, each keeping its own running value.
    /// </summary>
    IEnumerator VGNA1BasedColorLoop(Material m, string ShaderProperty, Color finishedColor, AnimStates reqState)
    {
        Color Start = m.GetColor(ShaderProperty);
        while (myState == reqState)
        {
            Start = ColorLerp(Start, finishedColor);
            SetVGNA1ColorProperty(ShaderProperty, Start);
            yield return null;
        }
    }
    /// <summary>
    /// VGNA2 twin of the loop above.
    /// </summary>
    IEnumerator VGNA2BasedColorLoop(Material m, string ShaderProperty, Color finishedColor, AnimStates reqState)
    {
        Color Start = m.GetColor(ShaderProperty);
        while (myState == reqState)
        {
            Start = ColorLerp(Start, finishedColor);
            SetVGNA2ColorProperty(ShaderProperty, Start);
            yield return null;
        }
    }
    /// <summary>
    /// VGNA3 twin of the loop above.
    /// </summary>
    IEnumerator VGNA3BasedColorLoop(Material m, string ShaderProperty, Color finishedColor, AnimStates reqState)
    {
        Color Start = m.GetColor(ShaderProperty);
        while (myState == reqState)
        {
            Start = ColorLerp(Start, finishedColor);
            SetVGNA3ColorProperty(ShaderProperty, Start);
            yield return null;
        }
    }
    #region Rim_Width_Loops
    /// <summary>
    /// The width written depends only on Time.time: 0.5 plus Mathf.PingPong(Time.time/2,
    /// finishedWidth). With finishedWidth 0.7 the offset climbs from 0 to 0.7 over 1.4 s and falls
    /// back, so widths swing between 0.5 and 1.2 every 2.8 s. At Time.time 2, for example,
    /// Time.time/2 is 1, PingPong gives 0.4 and the width is 0.9. Because the phase comes from
    /// global time, every group running this loop pulses in step.
    /// </summary>
    IEnumerator VGNA1BasedRimWidthLoop_PingPong(Material m, string ShaderProperty, float finishedWidth, AnimStates reqState)
{
    float rimWidth = m.GetFloat(ShaderProperty);
    while (myState == reqState)
    {
        rimWidth = 0.5f + Mathf.PingPong(Time.time / 2f, finishedWidth);
        SetVGNA1RimWidth(rimWidth);
        yield return null;
    }
}
    /// <summary>
    /// VGNA2 twin of the pulsing loop.
    /// </summary>
    IEnumerator VGNA2BasedRimWidthLoop_PingPong(Material m, string ShaderProperty, float finishedWidth, AnimStates reqState)
    {
        float rimWidth = m.GetFloat(ShaderProperty);
        while (myState == reqState)
        {
            rimWidth = 0.5f + Mathf.PingPong(Time.time / 2f, finishedWidth);
            SetVGNA2RimWidth(rimWidth);
            yield return null;
        }
    }
    /// <summary>
    /// VGNA3 twin of the pulsing loop.
    /// </summary>
    IEnumerator VGNA3BasedRimWidthLoop_PingPong(Material m, string ShaderProperty, float finishedWidth, AnimStates reqState)
    {
        float rimWidth = m.GetFloat(ShaderProperty);
        while (myState == reqState)
        {
            rimWidth = 0.5f + Mathf.PingPong(Time.time / 2f, finishedWidth);
            SetVGNA3RimWidth(rimWidth);
            yield return null;
        }
    }
    /// <summary>
    /// Writes 0.5 plus Mathf.MoveTowards(rW, finishedWidth, Time.time), and rW is read but not
    /// changed here. With rW at its initial 0.5 and finishedWidth 0.1, once Time.time reaches 0.4
    /// the result is 0.1, so the width written each frame is a steady 0.6.
    /// </summary>
    IEnumerator VGNA1BasedRimWidthLoop_MoveTowards(Material m, string ShaderProperty, float finishedWidth, AnimStates reqState)
{
    float rimWidth = m.GetFloat(ShaderProperty);
    while (myState == reqState)
    {
        rimWidth = 0.5f + Mathf.MoveTowards(rW, finishedWidth, Time.time);
        SetVGNA1RimWidth(rimWidth);
        yield return null;
    }
}
    /// <summary>
    /// VGNA2 twin of the loop above.
    /// </summary>
    IEnumerator VGNA2BasedRimWidthLoop_MoveTowards(Material m, string ShaderProperty, float finishedWidth, AnimStates reqState)
    {
        float rimWidth = m.GetFloat(ShaderProperty);
        while (myState == reqState)
        {
            rimWidth = 0.5f + Mathf.MoveTowards(rW, finishedWidth, Time.time);
            SetVGNA2RimWidth(rimWidth);
            yield return null;
        }
    }
    /// <summary>
    /// VGNA3 twin of the loop above.
    /// </summary>
    IEnumerator VGNA3BasedRimWidthLoop_MoveTowards(Material m, string ShaderProperty, float finishedWidth, AnimStates reqState)
    {
        float rimWidth = m.GetFloat(ShaderProperty);
        while (myState == reqState)
        {
            rimWidth = 0.5f + Mathf.MoveTowards(rW, finishedWidth, Time.time);
            SetVGNA3RimWidth(rimWidth);
            yield return null;
        }
    }
    #endregion
    #endregion
    #region Open and Close VGNA Channel
    /// <summary>
    /// Sets myState to ChannelOpen, which ends any running CloseGate or ChannelClose loops. It then
    /// starts three loops on VGNA1: rim colour and body colour easing to the open greys, and a rim
    /// width pulsing up to 1.2. These also keep running if another group or the ligand channel is
    /// opened, since that sets the same state. Calling this again while open starts a second set
    /// that writes the same properties each frame.
    /// </summary>
    public void VGNA1OpenChannel()
    {
        myState = AnimStates.ChannelOpen;
        // Each loop reads its starting value from the material of VGNA1[0], so that element must
        // exist and carry a Renderer.
        StartCoroutine(VGNA1BasedColorLoop(VGNA1[0].GetComponent<Renderer>().material, "_RimColor", OpenVolt_RimColor, myState));
        StartCoroutine(VGNA1BasedColorLoop(VGNA1[0].GetComponent<Renderer>().material, "_Color", OpenVolt_Color, myState));
        StartCoroutine(VGNA1BasedRimWidthLoop_PingPong(VGNA1[0].GetComponent<Renderer>().material, "_RimWidth", 0.7f, myState));
    }
    /// <summary>
    /// VGNA2 counterpart, sharing the same ChannelOpen state.
    /// </summary>
    public void VGNA2OpenChannel()
    {
        myState = AnimStates.ChannelOpen;
        StartCoroutine(VGNA2BasedColorLoop(VGNA2[0].GetComponent<Renderer>().material, "_RimColor", OpenVolt_RimColor, myState));
        StartCoroutine(VGNA2BasedColorLoop(VGNA2[0].GetComponent<Renderer>().material, "_Color", OpenVolt_Color, myState));
        StartCoroutine(VGNA2BasedRimWidthLoop_PingPong(VGNA2[0].GetComponent<Renderer>().material, "_RimWidth", 0.7f, myState));
    }
    /// <summary>
    /// VGNA3 counterpart, sharing the same ChannelOpen state.
    /// </summary>
    public void VGNA3OpenChannel()
    {
        myState = AnimStates.ChannelOpen;
        StartCoroutine(VGNA3BasedColorLoop(VGNA3[0].GetComponent<Renderer>().material, "_RimColor", OpenVolt_RimColor, myState));
        StartCoroutine(VGNA3BasedColorLoop(VGNA3[0].GetComponent<Renderer>().material, "_Color", OpenVolt_Color, myState));
        StartCoroutine(VGNA3BasedRimWidthLoop_PingPong(VGNA3[0].GetComponent<Renderer>().material, "_RimWidth", 0.7f, myState));
    }
    
    /// <summary>
    /// Switches to CloseGate, which ends the open pulses of every group and any ligand loop. It
    /// then eases the VGNA1 body and rim toward the near-black refract colours while the rim width
    /// settles at the MoveTowards value.
    /// </summary>
    public void VGNA1CloseGate()
    {
        myState = AnimStates.CloseGate;
        StartCoroutine(VGNA1BasedColorLoop(VGNA1[0].GetComponent<Renderer>().material, "_Color", RefractColor, myState));
        StartCoroutine(VGNA1BasedColorLoop(VGNA1[0].GetComponent<Renderer>().material, "_RimColor", RefractRim, myState));
        StartCoroutine(VGNA1BasedRimWidthLoop_MoveTowards(VGNA1[0].GetComponent<Renderer>().material, "_RimWidth", 0.1f, myState));    
    }
    /// <summary>
    /// VGNA2 counterpart, sharing the same CloseGate state.
    /// </summary>
    public void VGNA2CloseGate()
    {
        myState = AnimStates.CloseGate;
        StartCoroutine(VGNA2BasedColorLoop(VGNA2[0].GetComponent<Renderer>().material, "_Color", RefractColor, myState));
        StartCoroutine(VGNA2BasedColorLoop(VGNA2[0].GetComponent<Renderer>().material, "_RimColor", RefractRim, myState));
        StartCoroutine(VGNA2BasedRimWidthLoop_MoveTowards(VGNA2[0].GetComponent<Renderer>().material, "_RimWidth", 0.1f, myState));
    }
    /// <summary>
    /// VGNA3 counterpart, sharing the same CloseGate state.
    /// </summary>
    public void VGNA3CloseGate()
    {
        myState = AnimStates.CloseGate;
        StartCoroutine(VGNA3BasedColorLoop(VGNA3[0].GetComponent<Renderer>().material, "_Color", RefractColor, myState));
        StartCoroutine(VGNA3BasedColorLoop(VGNA3[0].GetComponent<Renderer>().material, "_RimColor", RefractRim, myState));
        StartCoroutine(VGNA3BasedRimWidthLoop_MoveTowards(VGNA3[0].GetComponent<Renderer>().material, "_RimWidth", 0.1f, myState));
    }
    #endregion
    #region Achetylcholine (hide Ach)
    /// <summary>
    /// Disables rendering only, leaving the objects active, so ShowAch can bring them back by
    /// re-enabling the same renderers.
    /// </summary>
    public void HideAch()
    {
        foreach (Transform t in Ach)
        {
            t.GetComponent<Renderer>().enabled = false;
        }
    }

    public void ShowAch()
    {
        foreach (Transform t in Ach)
        {
            t.GetComponent<Renderer>().enabled = true;
        }
    }
    #endregion

    /// <summary>
    /// Restores the left-side groups and ionsA2 to highlight colours with the light rim, undoing
    /// any Greyed state. ionsA, ionsB, ionsCNa and ionsA2 get HighlightNa, while ionsBNa and ionsC
    /// get HighlightK. ionsA3 and the other right-side lists keep their current colours.
    /// </summary>
    public void ResetHighlights()
    {
        foreach (Transform t in ionsA)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightNa);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
        foreach (Transform t in ionsB)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightNa);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
        foreach (Transform t in ionsBNa)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightK);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
        foreach (Transform t in ionsC)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightK);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
        foreach (Transform t in ionsCNa)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightNa);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
        foreach (Transform t in ionsA2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightNa);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
    }
    #region Highlight Ions in UI
    /// <summary>
    /// Greys both colour and rim of every ion list except ionsA, ionsB2, ionsC2 and ionsCNa2, then
    /// lights ionsA. The last three keep whatever colour they had. Because colours are absolute,
    /// the last highlight call decides the look of each list it touches.
    /// </summary>
    public void HighlightIonsA()
    {
        foreach (Transform t in ionsA2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsB)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsBNa)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsC)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsCNa)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsA3)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsD2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsDNa2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }

        foreach (Transform t in ionsA)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightNa);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
    }
    /// <summary>
    /// Lights ionsB in HighlightNa and ionsBNa in HighlightK, and greys ionsA, ionsC and ionsCNa.
    /// The right-side lists and ionsA3 are left as they are.
    /// </summary>
    public void HighlightIonsB()
    {
        foreach (Transform t in ionsA)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsB)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightNa);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
        foreach (Transform t in ionsBNa)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightK);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
        foreach (Transform t in ionsC)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsCNa)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
    }
    /// <summary>
    /// Lights ionsC in HighlightK and ionsCNa in HighlightNa, and greys ionsA and ionsB. ionsBNa
    /// keeps its previous colour, so after HighlightIonsB it stays HighlightK.
    /// </summary>
    public void HighlightIonsC()
    {
        foreach (Transform t in ionsA)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsB)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsC)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightK);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
        foreach (Transform t in ionsCNa)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightNa);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
    }
    /// <summary>
    /// Lights ionsA2 and greys every other left and right ion list except ionsA3.
    /// </summary>
    public void HighlightIonsA2()
    {
        foreach (Transform t in ionsA2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightNa);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }

        foreach (Transform t in ionsA)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsB)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsBNa)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsC)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsCNa)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsB2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsC2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsCNa2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsD2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsDNa2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
    }
    /// <summary>
    /// Touches only ionsA2 and ionsB2. The other right-side lists keep their current colours, so
    /// after HighlightIonsC2 the C and D groups stay lit.
    /// </summary>
    public void HighlightIonsB2()
    {
        foreach (Transform t in ionsA2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsB2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightNa);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
    }
    /// <summary>
    /// Greys ionsA2 and ionsB2, lights ionsC2 and ionsD2 in HighlightK, and lights their Na
    /// partners in HighlightNa.
    /// </summary>
    public void HighlightIonsC2()
    {
        foreach (Transform t in ionsA2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsB2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", Greyed);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", Greyed);
        }
        foreach (Transform t in ionsC2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightK);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
        foreach (Transform t in ionsCNa2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightNa);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
        foreach (Transform t in ionsD2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightK);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
        foreach (Transform t in ionsDNa2)
        {
            t.GetComponent<Renderer>().material.SetColor("_Color", HighlightNa);
            t.GetComponent<Renderer>().material.SetColor("_RimColor", OpenVolt_RimColor);
        }
    }
    #endregion

    /// <summary>
    /// Sets the shared state to ChannelOpen, which also ends any CloseGate or ChannelClose loops,
    /// including VGNA ones. It then eases the ligand objects toward LigandColorA, starting from the
    /// current colour of LigandGatedObjects[0].
    /// </summary>
    public void LigandChannelActivate()
    {
        myState = AnimStates.ChannelOpen;
        StartCoroutine(LigandBasedColorLoop(LigandGatedObjects[0].GetComponent<Renderer>().material, "_Color", LigandColorA, myState));
    }
    /// <summary>
    /// Switches to ChannelClose, which ends the activation loop and any VGNA open loops. It then
    /// eases the ligand objects back toward LigandColorB, and this loop runs until a later call
    /// changes myState.
    /// </summary>
    public void LigandChannelDeactivate()
    {
        myState = AnimStates.ChannelClose;
        StartCoroutine(LigandBasedColorLoop(LigandGatedObjects[0].GetComponent<Renderer>().material, "_Color", LigandColorB, myState));
    }
}
