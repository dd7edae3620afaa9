/*
 * Mostly animates the colours and rim width of a transporter's child renderers. The public methods
 * set myState and start coroutines, and most of those loop only while myState still equals the
 * state they began with. Calling the next public method therefore ends the earlier loops on the
 * following frame. Start collects the renderer children, captures the resting colours from the
 * first one and builds the rim gradient. The two small classes have only empty Start methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Has only an empty Start, so adding this component changes nothing at runtime except that it is
/// present on the object.
/// </summary>
public class ExtraCellularBlockingToxinInterface : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
}

public class ExcitoryToxinInterface : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
}

public class TransporterColorController : MonoBehaviour {
	/// <summary>
	/// Coroutines compare myState with one of these values to decide when to stop.
	/// </summary>
	private enum AnimStates
	{
		Idle,
		VoltageOpening,
		VoltageClosing,
		ChannelOpen,
		CloseGate,
		ChannelClose
	}

	public List<Transform> ChildRenderers = new List<Transform>();
	private Color CloseVolt_RimColor; // default color which should be near gray
	private Color CloseVolt_Color; // default color which should be whitish grey
	private Color OpenVolt_RimColor = new Color(0.6f, 0.6f, 0.6f);
	private Color OpenVolt_Color = new Color(1f, 1f, 1f);
	private Color OpenActive_Color = new Color(0.7f, 0.7f, 0.2f);
	private Color CloseActive_Color = new Color(0.4f, 0.28f, 0.22f);
	/// <summary>
	/// Stays Idle, the default, until a public method sets it.
	/// </summary>
	private AnimStates myState;
	private Color LigandColorA = new Color(0.5f, 0.1f, 0.14f);
	private Color LigandColorB = new Color(0f, 0.76f, 0.15f);
	private Color RefractColor = new Color(0.05f, 0.05f, 0.05f);
	private Color RefractRim = new Color(0.1f, 0.05f, 0f);
	/// <summary>
	/// Built in SetupStateGradients and sampled only by LerpAtpRim.
	/// </summary>
	private Gradient RimColor_Gradient = new Gradient();
	/// <summary>
	/// Shared rim width. LerpAtpRim and LerpRimWidth write it, and
	/// StateBastedRimWidthLoop_MoveTowards reads it as its starting point.
	/// </summary>
	private float rW = 0.5f;

	// Use this for initialization
	void Start () {
		// Only gathers children when the list is empty, so renderers assigned in the inspector are
		// kept; their colours are captured either way.
		if (ChildRenderers.Count == 0) {
			foreach (Transform child in transform) {
				if (child.GetComponent<Renderer>() != null) {
					ChildRenderers.Add (child);
				}
			}
		}

		// Needs at least one renderer child. These captured colours are what VoltageCloseChannel
		// later fades back to.
		CloseVolt_RimColor = ChildRenderers [0].GetComponent<Renderer> ().material.GetColor ("_RimColor");
		CloseVolt_Color = ChildRenderers [0].GetComponent<Renderer> ().material.GetColor ("_Color");
		SetupStateGradients();
	}

	private void SetupStateGradients()
	{
		// Rises from dark red at 0 to bright orange at 0.5, falls back to dark red at 0.99 and
		// ends grey at 1, while alpha fades from 1 to 0 by 0.99.
		GradientColorKey[] Gradient_ColorKeys = new GradientColorKey[8];
		GradientAlphaKey[] Gradient_AlphaKeys = new GradientAlphaKey[2];

		Gradient_ColorKeys [0].color = new Color (0.32f, 0.16f, 0.16f);
		Gradient_ColorKeys [0].time = 0f;

		Gradient_ColorKeys [1].color = new Color (0.57f, 0.1f, 0.1f);
		Gradient_ColorKeys [1].time = 0.17f;

		Gradient_ColorKeys [2].color = new Color (0.78f, 0.05f, 0.05f);
		Gradient_ColorKeys [2].time = 0.33f;

		Gradient_ColorKeys [3].color = new Color (1f, 0.35f, 0.09f);
		Gradient_ColorKeys [3].time = 0.5f;

		Gradient_ColorKeys [4].color = new Color (0.78f, 0.05f, 0.05f);
		Gradient_ColorKeys [4].time = 0.67f;

		Gradient_ColorKeys [5].color = new Color (0.57f, 0.1f, 0.1f);
		Gradient_ColorKeys [5].time = 0.83f;

		Gradient_ColorKeys [6].color = new Color (0.32f, 0.16f, 0.16f);
		Gradient_ColorKeys [6].time = 0.99f;

		Gradient_ColorKeys [7].color = new Color (0.24f, 0.24f, 0.24f);
		Gradient_ColorKeys [7].time = 1f;

		Gradient_AlphaKeys [0].alpha = 1f;
		Gradient_AlphaKeys [0].time = 0f;

		Gradient_AlphaKeys [1].alpha = 0f;
		Gradient_AlphaKeys [1].time = 0.99f;

		RimColor_Gradient.SetKeys (Gradient_ColorKeys, Gradient_AlphaKeys);
	}

	IEnumerator LerpRimWidth(float goalWidth)
	{
		// The step size is Time.time, which grows with play time. At Time.time 10, moving from 0.5
		// toward 0.1 jumps straight to 0.1 in a single frame.
		while (rW != goalWidth) {
			rW = Mathf.MoveTowards (rW, goalWidth, Time.time);
			SetChildRimWidth (rW);
			yield return null;
		}
	}

	/// <summary>
	/// This and the setters below write one value to every listed child's material, so all
	/// renderers change together.
	/// </summary>
	private void SetChildColorProperty(string propName, Color color)
	{
		foreach (Transform child in ChildRenderers) {
			child.GetComponent<Renderer> ().material.SetColor (propName, color);
		}
	}

	private void SetChildColor(Color color)
	{
		foreach (Transform child in ChildRenderers) {
			child.GetComponent<Renderer> ().material.SetColor ("_Color", color);
		}
	}

	private void SetChildRimColor(Color color)
	{
		foreach (Transform child in ChildRenderers) {
			child.GetComponent<Renderer> ().material.SetColor ("_RimColor", color);
		}
	}

	private void SetChildRimWidth(float rimWidth)
	{
		foreach (Transform child in ChildRenderers) {
			child.GetComponent<Renderer> ().material.SetFloat ("_RimWidth", rimWidth);
		}
	}

	/// <summary>
	/// Runs in two phases. While ChannelOpen, the gradient position ping-pongs between 0 and 0.99
	/// and the rim width between 0.7 and 1.2. Once the state becomes ChannelClose, the position
	/// moves toward 1 at 0.5 per second; from 0 that takes two seconds and ends on the grey key.
	/// </summary>
	IEnumerator LerpAtpRim(Material Mat, Gradient EndGradient)
	{
		float gradientPos = 0f; 
		while (myState == AnimStates.ChannelOpen) 
		{
			gradientPos = Mathf.PingPong (Time.time, 0.99f);
			rW = rW = 0.7f + Mathf.PingPong(Time.time, 0.5f);
			SetChildColorProperty("_RimColor", EndGradient.Evaluate(gradientPos)); 
			SetChildRimWidth(rW);
			yield return null;
		}

		while (myState == AnimStates.ChannelClose) {
			gradientPos = Mathf.MoveTowards (gradientPos, 1f, (Time.deltaTime / 2f));
			SetChildColorProperty("_RimColor", EndGradient.Evaluate(gradientPos));
			yield return null;
		}
	}

	IEnumerator LerpAtp(Material Mat, Color EndColor) 
	{
		// Captures the starting state so a later state change ends this fade early.
		AnimStates reqState = myState;
		Color Start = Mat.GetColor ("_Color");
		while (Start != EndColor && myState == reqState) {
			// Each frame closes a Time.deltaTime share of the remaining gap; at 60 fps that is
			// about one sixtieth, so the colour eases in rather than moving linearly.
			Start = Color.Lerp (Start, EndColor, Time.deltaTime);
			foreach (Transform child in ChildRenderers) {
				child.GetComponent<Renderer> ().material.SetColor ("_Color", Start);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Unlike LerpAtp, this ignores myState and runs until the colour reaches EndColor;
	/// LerpTransportColor below behaves the same way.
	/// </summary>
	IEnumerator LerpLigand(Material Mat, Color EndColor)
	{
		Color Start = Mat.GetColor ("_Color");
		while (Start != EndColor) {
			Start = Color.Lerp (Start, EndColor, Time.deltaTime);
			foreach (Transform child in ChildRenderers) {
				child.GetComponent<Renderer> ().material.SetColor ("_Color", Start);
			}
			yield return null;
		}
	}

	IEnumerator LerpTransportColor(Material Mat, Color EndColor)
	{
		Color Start = Mat.GetColor ("_Color");
		while (Start != EndColor) {
			Start = Color.Lerp (Start, EndColor, Time.deltaTime);
			foreach (Transform child in ChildRenderers) {
				child.GetComponent<Renderer> ().material.SetColor ("_Color", Start);
			}
			yield return null;
		}
	}

	private Color ColorLerp(Color StartColor, Color EndColor)
	{
		// At 60 fps each call covers about 3.3 percent of the remaining difference.
		return Color.Lerp(StartColor, EndColor, Time.deltaTime * 2f);
	}

	/// <summary>
	/// Seeds the value from the given material but writes it to every child. It keeps running after
	/// the target is reached and stops only when myState leaves reqState.
	/// </summary>
	IEnumerator StateBasedColorLoop(Material m, string ShaderProperty, Color finishedColor, AnimStates reqState)
	{
		Color Start = m.GetColor (ShaderProperty);
		while (myState == reqState) {
			Start = ColorLerp (Start, finishedColor);
			SetChildColorProperty (ShaderProperty, Start);
			yield return null;
		}
	}

	IEnumerator StateBastedRimWidthLoop_PingPong(Material m, string ShaderProperty, float finishedWidth, AnimStates reqState)
	{
		float rimWidth = m.GetFloat (ShaderProperty);
		while (myState == reqState) {
			// With finishedWidth 0.7 the width swings between 0.5 and 1.2, completing one cycle
			// every 2.8 seconds of play time.
			rimWidth = 0.5f + Mathf.PingPong (Time.time / 2f, finishedWidth);
			SetChildRimWidth (rimWidth);
			yield return null;
		}
	}

	IEnumerator StateBastedRimWidthLoop_MoveTowards(Material m, string ShaderProperty, float finishedWidth, AnimStates reqState)
	{
		float rimWidth = m.GetFloat (ShaderProperty);
		while (myState == reqState) {
			// Starts each frame from the shared rW, not from rimWidth. Once Time.time exceeds the
			// gap, the result is 0.5 plus finishedWidth: 0.6 for 0.1, and 1.0 for 0.5.
			rimWidth = 0.5f + Mathf.MoveTowards (rW, finishedWidth, Time.time);
			SetChildRimWidth (rimWidth);
			yield return null;
		}
	}

	/// <summary>
	/// Indexes the first renderer without calling Start first, so it needs Start to have already
	/// filled ChildRenderers.
	/// </summary>
	public void VoltageOpenChannel() 
	{
		myState = AnimStates.ChannelOpen;
		StartCoroutine (StateBasedColorLoop (ChildRenderers [0].GetComponent<Renderer> ().material, "_RimColor", OpenVolt_RimColor, myState));
		StartCoroutine (StateBasedColorLoop (ChildRenderers [0].GetComponent<Renderer> ().material, "_Color", OpenVolt_Color, myState));
		StartCoroutine (StateBastedRimWidthLoop_PingPong (ChildRenderers [0].GetComponent<Renderer> ().material, "_RimWidth", 0.7f, myState));
	}

	public void VoltageCloseGate()
	{
		// With renderers already listed, this enters CloseGate and fades to the dark refractory
		// colours.
		if (ChildRenderers.Count >= 1) {
			myState = AnimStates.CloseGate;
			StartCoroutine (StateBasedColorLoop (ChildRenderers [0].GetComponent<Renderer> ().material, "_Color", RefractColor, myState));
			StartCoroutine (StateBasedColorLoop (ChildRenderers [0].GetComponent<Renderer> ().material, "_RimColor", RefractRim, myState));
			StartCoroutine (StateBastedRimWidthLoop_MoveTowards (ChildRenderers [0].GetComponent<Renderer> ().material, "_RimWidth", 0.1f, myState));
		} 
		else 
		{
			// This branch leaves myState unchanged, so the loops run under whatever state is
			// current. It also needs at least three renderer children. Since every loop writes to
			// all children, the three sets differ only in which material seeds the start value.
			foreach (Transform child in transform) {
				if (child.GetComponent<Renderer> () != null) {
					ChildRenderers.Add (child);
				}
			}

			StartCoroutine (StateBasedColorLoop (ChildRenderers [0].GetComponent<Renderer> ().material, "_Color", RefractColor, myState));
			StartCoroutine (StateBasedColorLoop (ChildRenderers [0].GetComponent<Renderer> ().material, "_RimColor", RefractRim, myState));
			StartCoroutine (StateBastedRimWidthLoop_MoveTowards (ChildRenderers [0].GetComponent<Renderer> ().material, "_RimWidth", 0.1f, myState));
			StartCoroutine (StateBasedColorLoop (ChildRenderers [1].GetComponent<Renderer> ().material, "_Color", RefractColor, myState));
			StartCoroutine (StateBasedColorLoop (ChildRenderers [1].GetComponent<Renderer> ().material, "_RimColor", RefractRim, myState));
			StartCoroutine (StateBastedRimWidthLoop_MoveTowards (ChildRenderers [1].GetComponent<Renderer> ().material, "_RimWidth", 0.1f, myState));
			StartCoroutine (StateBasedColorLoop (ChildRenderers [2].GetComponent<Renderer> ().material, "_Color", RefractColor, myState));
			StartCoroutine (StateBasedColorLoop (ChildRenderers [2].GetComponent<Renderer> ().material, "_RimColor", RefractRim, myState));
			StartCoroutine (StateBastedRimWidthLoop_MoveTowards (ChildRenderers [2].GetComponent<Renderer> ().material, "_RimWidth", 0.1f, myState));
		}
	}

	public void StartVoltageGateClosed()
	{
		// Appends to ChildRenderers without clearing it first, then needs at least three entries.
		foreach (Transform child in transform) {
			if (child.GetComponent<Renderer> () != null) {
				ChildRenderers.Add (child);
			}
		}
		// Sets the base colour at once, while rim colour and width ease in under the current
		// myState.
		ChildRenderers[0].GetComponent<Renderer>().material.color = RefractColor;
		ChildRenderers[1].GetComponent<Renderer>().material.color = RefractColor;
		ChildRenderers[2].GetComponent<Renderer>().material.color = RefractColor;
		StartCoroutine (StateBasedColorLoop (ChildRenderers [0].GetComponent<Renderer> ().material, "_RimColor", RefractRim, myState));
		StartCoroutine (StateBasedColorLoop (ChildRenderers [1].GetComponent<Renderer> ().material, "_RimColor", RefractRim, myState));
		StartCoroutine (StateBasedColorLoop (ChildRenderers [2].GetComponent<Renderer> ().material, "_RimColor", RefractRim, myState));
		StartCoroutine (StateBastedRimWidthLoop_MoveTowards (ChildRenderers [0].GetComponent<Renderer> ().material, "_RimWidth", 0.1f, myState));
		StartCoroutine (StateBastedRimWidthLoop_MoveTowards (ChildRenderers [1].GetComponent<Renderer> ().material, "_RimWidth", 0.1f, myState));
		StartCoroutine (StateBastedRimWidthLoop_MoveTowards (ChildRenderers [2].GetComponent<Renderer> ().material, "_RimWidth", 0.1f, myState));
	}

	public void VoltageCloseChannel()
	{
		myState = AnimStates.ChannelClose;	
		// Calls Start when nothing has been gathered yet, so the resting colours are captured
		// before they are used as targets.
		if (ChildRenderers.Count == 0) 
		{
			Start ();
		}

		StartCoroutine (StateBasedColorLoop (ChildRenderers [0].GetComponent<Renderer> ().material, "_Color", CloseVolt_Color, myState));
		StartCoroutine (StateBasedColorLoop (ChildRenderers [0].GetComponent<Renderer> ().material, "_RimColor", CloseVolt_RimColor, myState));
		StartCoroutine (StateBastedRimWidthLoop_MoveTowards (ChildRenderers [0].GetComponent<Renderer> ().material, "_RimWidth", 0.5f, myState));
	}

	public void ActiveTransporterActivate()
	{
		myState = AnimStates.ChannelOpen;
		if (ChildRenderers.Count == 0) 
		{
			Start ();
		}
		// Enters the ping-pong phase of LerpAtpRim and fades the base colour toward
		// OpenActive_Color.
		StartCoroutine (LerpAtpRim (ChildRenderers [0].GetComponent<Renderer> ().material, RimColor_Gradient));
		StartCoroutine (LerpAtp (ChildRenderers [0].GetComponent<Renderer> ().material, OpenActive_Color));
	}
	public void ActiveTransporterDeactivate()
	{
		// Switching to ChannelClose moves any LerpAtpRim started by Activate into its fading
		// phase, and the new one also skips straight to fading. Both then write _RimColor at the
		// same time.
		myState = AnimStates.ChannelClose;
		if (ChildRenderers.Count == 0) 
		{
			Start ();
		}
		StartCoroutine (LerpAtpRim (ChildRenderers [0].GetComponent<Renderer> ().material, RimColor_Gradient));
		StartCoroutine (LerpAtp (ChildRenderers [0].GetComponent<Renderer> ().material, CloseActive_Color));
	}

	public void LigandChannelActivate()
	{
		myState = AnimStates.ChannelOpen;
		if (ChildRenderers.Count == 0) 
		{
			Start ();
		}

		// Ligand activation only pulses the rim width; colours are left as they are.
		StartCoroutine (StateBastedRimWidthLoop_PingPong (ChildRenderers [0].GetComponent<Renderer> ().material, "_RimWidth", 0.7f, myState));
	}
	public void LigandChannelDeactivate()
	{
		myState = AnimStates.ChannelClose;
		if (ChildRenderers.Count == 0) 
		{
			Start ();
		}

		// Fades the base colour toward LigandColorB for as long as the state stays ChannelClose.
		StartCoroutine (StateBasedColorLoop (ChildRenderers [0].GetComponent<Renderer> ().material, "_Color", LigandColorB, myState));
	}
}
