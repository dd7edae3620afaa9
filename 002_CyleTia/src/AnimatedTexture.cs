/*
 * Steps a material's texture offset and scale through a grid of sprite cells so the texture shows
 * one frame at a time. Start works out the cell size. Each Update then shows one frame in one of
 * two ways. In manual mode it shows the frame given by manualFrame whenever that frame changes.
 * Otherwise, while playing with the renderer enabled, it picks the frame from the time elapsed
 * since Play. ShowFrame turns a frame number into a UV offset, counting rows from the top of the
 * grid.
 */
using UnityEngine;

public class AnimatedTexture : MonoBehaviour
{
	public static AnimatedTexture singleton;
	public string textureName = "_MainTex";
	public int colCount = 4;
	public int rowCount = 4;
	public int rowNumber = 0;
	public int colNumber = 0;
	public bool useSharedMaterial = true;
	public int totalCells = 16;
	public int fps = 20;
	Vector2 offset;
	int index;
	float myTime;

	public bool autoPlay;
	private bool play;
	private bool playOnce;
	public bool manual;
	public float manualFrame;
	/// <summary>
	/// Starts at -1 so the first manual Update shows any manualFrame of zero or more.
	/// </summary>
	private float currentManualFrame = -1f;
	int uIndex;
	int vIndex;
	float offsetX;
	float offsetY;
	Vector2 cellSize;

	public int myIndex {
		get{
			return index;
		}
	}

	// Use this for initialization
	void Start ()
	{
		singleton = this;
		cellSize = new Vector2 (1f / colCount, 1f / rowCount);

		if (manual) {
			return;
		}

		if (autoPlay) {
			Play ();
		}
	}

	// Update is called once per frame
	void Update ()
	{

		if (manual) {
			if ((int)manualFrame != (int)currentManualFrame) {
				ShowFrame ((int)manualFrame);
				currentManualFrame = manualFrame;
			}
		} else if (play && GetComponent<Renderer>().enabled) {
			SetSpriteAnimation (colCount, rowCount, rowNumber, colNumber, totalCells, fps);
			if (playOnce && index + 1 == totalCells) {
				Stop ();
			}
		}
	}

	void SetSpriteAnimation (int colCount, int rowCount, int rowNumber, int colNumber, int totalCells, int fps)
	{
		// Example: 0.5 s after Play at 20 fps gives frame 10; with 16 cells, 1.0 s gives 20 % 16 =
		// 4, so the animation loops.
		index = (int)((Time.time - myTime) * fps);
		index = index % totalCells;
		ShowFrame (index);
	}

	public void Play ()
	{
		myTime = Time.time;
		play = true;
	}

	public void PlayOnce ()
	{
		Play ();
		playOnce = true;
	}

	public void Pause ()
	{
		play = false;
	}

	public void Stop ()
	{
		Debug.Log ("Stop!");
		play = false;
		playOnce = false;
	}

	public void ShowFrame (int frame)
	{

		uIndex = frame % colCount;
		vIndex = frame / colCount;
		offsetX = (uIndex + colNumber) * cellSize.x;
		// V runs bottom-up, so rows are flipped: in a 4x4 grid, frame 5 is row 1 and gets offsetY
		// = 1 - 0.25 - 0.25 = 0.5.
		offsetY = 1.0f - cellSize.y - (vIndex + rowNumber) * cellSize.y;
		offset = new Vector2 (offsetX, offsetY);
		// sharedMaterial changes every renderer using that material, while material gives this
		// renderer its own instance.
		if (useSharedMaterial) {
			GetComponent<Renderer>().sharedMaterial.SetTextureOffset (textureName, offset);
			GetComponent<Renderer>().sharedMaterial.SetTextureScale (textureName, cellSize);
		} else {
			GetComponent<Renderer>().material.SetTextureOffset (textureName, offset);
			GetComponent<Renderer>().material.SetTextureScale (textureName, cellSize);
		}
	}  
}
