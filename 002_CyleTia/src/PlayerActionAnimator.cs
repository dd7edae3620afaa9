/*
 * Wires the simulation timer and new particle and transporter publishers to handlers here; a
 * transporter event pauses the SimulationManager on this GameObject.
 */
using UnityEngine;

public class PlayerActionAnimator : MonoBehaviour {

    private SimulationManager simulationManager;

    // Use this for initialization
    void Awake () {
        // SimulationManager must sit on this same GameObject, or transporterBasedEvent throws.
        simulationManager = transform.GetComponent<SimulationManager>();
        // onTime is static, so the subscription belongs to the type.
        SimulationManager.onTime += timeBasedEvent;
        ParticleEventPublisher particleEvents = new ParticleEventPublisher();

        ThresholdParticleCondition particleThres = new ThresholdParticleCondition();
        particleEvents.addParticleCondition( particleThres );

        TransporterEventPublisher transporterEvents = new TransporterEventPublisher();

        particleEvents.ParticleConditionEvent += conditionBasedEvent;

        transporterEvents.TransporterConditionEvent += transporterBasedEvent;
    }

    public void timeBasedEvent( int time ) {
    }

    public void conditionBasedEvent( ParticleConditionEventDesc pced ) {
    }

    public void transporterBasedEvent( Transporter trans ) {
        simulationManager.Pause();
    }
}
