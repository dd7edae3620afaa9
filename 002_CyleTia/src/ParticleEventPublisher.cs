/*
 * Routes container events to condition checks: each registered ParticleContainer's event goes to
 * eventListener, which tests every registered ParticleCondition against that container and raises
 * ParticleConditionEvent with each triggered condition's description. Containers are held by name
 * and unsubscribed on removal.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleEventPublisher {
    public delegate void particleConditionDelegate( ParticleConditionEventDesc eventDesc );
    public event particleConditionDelegate ParticleConditionEvent;

    private Dictionary<string, ParticleContainer> particleContainers = new Dictionary<string, ParticleContainer>();
    private List<ParticleCondition> particleConditions = new List<ParticleCondition>();

    static public ParticleEventPublisher singleton;

    public ParticleEventPublisher() {

    }

    public void addParticleContainer(string name, ParticleContainer pc) {
        // Add throws on a duplicate name before the event is subscribed, so a duplicate never
        // double-subscribes.
        particleContainers.Add(name, pc);
        pc.ParticleContainerEvent += new ParticleContainer.ParticleContainerDelegate(eventListener);
    }

    public void removeParticleContainer(string name) {
        // A new delegate unsubscribes because delegates compare equal by target and method; an
        // unknown name throws.
        particleContainers[name].ParticleContainerEvent -= new ParticleContainer.ParticleContainerDelegate(eventListener);
        particleContainers.Remove(name);
    }

    public void removeParticleContainer( ParticleContainer pc ) {
        pc.ParticleContainerEvent -= new ParticleContainer.ParticleContainerDelegate( eventListener );
        // Removal is by pc.name, so a container added under another name stays in the map.
        particleContainers.Remove( pc.name );
    }

    public void addParticleCondition( ParticleCondition pcond ) {
        particleConditions.Add( pcond );
    }

    public void removeParticleCondition( ParticleCondition pcond ) {
        particleConditions.Remove( pcond );
    }

    public void eventListener(ParticleContainer pc, Particle particle, GameObject particleHandler) {
        // Each triggered condition raises its own event, so one container event can raise several;
        // nothing is raised without subscribers.
        for( int i = 0; i < particleConditions.Count; i++ ) {
            if (particleConditions[i].isTriggered(pc)) {
                if( ParticleConditionEvent != null ) {
                    ParticleConditionEvent( particleConditions[i].getDescription() );
                }
            }
        }
    }
}
