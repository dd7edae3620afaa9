/*
 * Manual test for the text and font manager: the Init button fetches a text and a font by name,
 * and each press of Request More Characters appends an alphabet line at the next font size and
 * asks Unity's font to put those characters into its texture.
 */
using UnityEngine;
using Castle;

public class TextMesh_TesterScript : MonoBehaviour
{
	private GUIStyle guiStyle;
	private dtFontInterface font;
	private dtTextInterface text;
	private int fontSize = 1;

	// Use this for initialization
	void Start ()
	{
	}

	private void init(){
		text = dtManager.getDTManager ().getText ("TextMeshValue1");

		Debug.Log ("Text Value: " + text.Value);

		font = dtManager.getDTManager ().getFont ("DefaultFont");
		fontSize = (int)font.FontSize;

		Debug.Log ("Font Path: " + font.FontPath);

		guiStyle = font.UnityStyle;

	}


	/// <summary>
	/// Needs init to have run first, since text and guiStyle are null until then. fontSize starts
	/// as the font's size truncated to an int (12.7 gives 12) and goes up by one on each press.
	/// </summary>
	private void requestMore(){
		text.RawValue += string.Format ("\n<color val=\"black\"><size val=\"{0}\">abcdefghijklmnopqrstuvwxyz</size></color>",fontSize);
		Debug.Log ("Request size: " + fontSize + " for characters: "+text.Value);
		guiStyle.font.RequestCharactersInTexture (text.Value,fontSize);
		fontSize++;
	}

	void OnGUI() {
		if(GUILayout.Button("Init", new GUILayoutOption[]{}))
		{
			init ();
		}
		if(GUILayout.Button("Request More Characters", new GUILayoutOption[]{}))
		{
			requestMore();
		}
	}

	// Update is called once per frame
	void Update () {
	}
}
