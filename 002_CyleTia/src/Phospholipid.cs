/*
 * Builds a sphere steering collider from its local transform at Start. When its parent is a
 * Vesicle, it borrows that vesicle's steering object, so the collider is refreshed only on frames
 * the vesicle is moving.
 */
using UnityEngine;
using Behaviors.Steering;

public class Phospholipid : CellularObject{
    #region Variables
    public SphereCollider sCollider;
    public SteeringCollider steeringCollider;
    private Transform transf;
    private bool isVesicle;
    private SteeringBehaviors sBehavior;
    #endregion

    #region Methods
    public override void Start(){
        transf = transform;
        sCollider = GetComponent<SphereCollider>();
        steeringCollider = new SteeringSphereCollider(this.name, this, transf.localToWorldMatrix, transf.localPosition, transf.localScale);
        if(transf.parent.GetComponent<Vesicle>() != null){
            isVesicle = true;
            sBehavior = transf.parent.GetComponent<Vesicle>().sBehavior;
        }
        else{
            isVesicle = false;
        }
    }

    void Update(){
        // Phospholipids outside a vesicle never refresh their collider after Start.
        if(isVesicle && sBehavior.velocity != Vector3.zero){
            steeringCollider.UpdateCollider(transf.localToWorldMatrix, transf.localPosition, transf.localScale);
        }
    }
    #endregion
}
