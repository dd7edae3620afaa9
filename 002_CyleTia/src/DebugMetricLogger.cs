using UnityEngine;
using CyleTia;
using Castle;
using Castle.Utilities;

public class DebugMetricLogger : MonoBehaviour {

    private cmWriter_Debug debug;

	// Use this for initialization
	void Start () {
        debug = new cmWriter_Debug(EditorProjectController.CurrentProject.sable_game_name);
        cmManager.AddWriter(debug);

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
