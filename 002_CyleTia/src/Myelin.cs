/*
 * Mirrors a box collider into a SteeringBoxCollider created at Start and refreshes it each frame,
 * but only while the renderer is enabled.
 */
using UnityEngine;
using Behaviors.Steering;

public class Myelin : CellularObject {
    #region Variables
    //Steering
    public SteeringBoxCollider steeringCollider;
    #endregion
	// Use this for initialization
	public override void Start () {
        steeringCollider = new SteeringBoxCollider(this.name, transform, this, (BoxCollider)GetComponent<Collider>());
	}
	
	protected void Update () {
        if (GetComponent<Renderer>().enabled) {
            steeringCollider.UpdateCollider(transform, (BoxCollider)GetComponent<Collider>());
        }
    }
}
