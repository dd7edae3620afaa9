using UnityEngine;

using Behaviors.Steering;



public class SteeringColliderGizmo : MonoBehaviour {

    public SteeringCollider collider;

	// Use this for initialization
	void Start () {

        collider = new SteeringCollider(this.name, this);
        
	}
	
	// Update is called once per frame
	void Update () {

        // Refreshes the collider every frame to follow the object.
        collider.UpdateCollider();

	}
}
