/*
 * Tracks the molecules and GameObjects of one named area, keyed both by string type name and by
 * ParticleFactory enum, along with per-type goals, mitochondria, bounds and spawn positions. The
 * two ClearList overloads and ClearParticle send particle objects back to ParticleFactory's
 * per-type pools, first undoing layer, parent, scale, speed and, in ClearParticle, physics
 * changes. The startPhysics and stopPhysics overloads switch colliders and Rigidbody constraints
 * for every stored object of a type. Goal checks compare the string-keyed counts with the goals
 * map.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleContainer {
    public string name;
    public delegate void ParticleContainerDelegate( ParticleContainer pc, Particle particle, GameObject particleHandler );
    public event ParticleContainerDelegate ParticleContainerEvent;

    /// <summary>
    /// String-keyed lists read by GoalsMet and getParticleCount(string); addParticle only fills the
    /// enum-keyed lists, and only for types that already have a list.
    /// </summary>
    public Dictionary<string, List<STMolecule>> particles;
    public Dictionary<ParticleFactory.ParticleEnum, List<STMolecule>> particlesEnum;

    /// <summary>
    /// Read by the physics toggles, which index by type directly, so a list must exist for the type
    /// before startPhysics or stopPhysics is called, or the indexer throws KeyNotFoundException.
    /// </summary>
    public Dictionary<string, List<GameObject>> particleObjects;
    public Dictionary<ParticleFactory.ParticleEnum, List<GameObject>> particleObjectsEnum;

    /// <summary>
    /// Target count per type name; GoalsMet needs an entry for every key of particles except "ATP",
    /// since getGoal throws on a missing key.
    /// </summary>
    public Dictionary<string, int> goals;
    public List<Mitochondria> mitoList;
    public float height;
    public float width;
    public Vector2 bottomLeft;
    public Vector2 topRight;
    public Vector3 spawner;
    public Vector3 mitochondriaPosition;

    private int charge;

    /// <summary>
    /// pos becomes name, the key ParticleEventPublisher.removeParticleContainer(pc) removes by; all
    /// collections start empty.
    /// </summary>
    public ParticleContainer( string pos ) {
        particles = new Dictionary<string, List<STMolecule>>();
        particlesEnum = new Dictionary<ParticleFactory.ParticleEnum, List<STMolecule>>();

        particleObjects = new Dictionary<string, List<GameObject>>();
        particleObjectsEnum = new Dictionary<ParticleFactory.ParticleEnum, List<GameObject>>();

        mitoList = new List<Mitochondria>();
        goals = new Dictionary<string, int>();

        this.name = pos;
    }

    public void addParticleType( ParticleFactory.ParticleEnum type ) {
        // Make sure the type is one that exists in the particleDictionary
        if ( ParticleFactory.particleDictionaryEnum.ContainsKey( type ) && !particlesEnum.ContainsKey( type ) ) {
        }
    }

    public void ClearAll() {
        foreach ( string type in particles.Keys ) {
        }

        foreach ( ParticleFactory.ParticleEnum pe in particlesEnum.Keys ) {
        }
    }

    public void ClearList( List<GameObject> list ) {
        // The layer index is looked up once per call and applied to every object before it is
        // pooled.
        int layer = LayerMask.NameToLayer("Default"); // If we make the layer a container setting update this
        foreach( GameObject go in list ) {
            // Null entries are skipped, yet the whole list is still cleared at the end.
            if ( go != null ) {
                go.layer = layer;

                go.transform.parent = SimulationManager.poolParent;

                go.transform.localScale = Vector3.one;

                // Every non-null object must carry ParticleMotion and Particle components, since
                // both are used without a null check.
                go.GetComponent<ParticleMotion>().ResetToOrigSpeed();

                Particle particle = go.GetComponent<Particle>();
                // The pool is picked by the object's own typeEnum, so each object returns to the
                // pool for its type.
                ParticleFactory.PoolsEnum[particle.typeEnum].ReturnObjectToPool(go);
            }
        }
        list.Clear();
    }

    /// <summary>
    /// Unlike the GameObject overload, this goes through ClearParticle, which also re-enables the
    /// collider and resets Rigidbody constraints.
    /// </summary>
    public void ClearList( List<Particle> list ) {
        foreach ( Particle p in list ) {
            if ( p != null && p.gameObject != null )
                ClearParticle( p );
        }
        list.Clear();
    }

    public void ClearParticle( Particle p ) {
        // Only objects on the "insideSphere" layer are moved to Default; any other layer is left
        // as is.
        if(p.gameObject.layer == LayerMask.NameToLayer("insideSphere")) {
            p.gameObject.layer = LayerMask.NameToLayer("Default");
        }

        // Collider on and only Z frozen, matching startPhysics, so a reused object comes out of
        // the pool able to move and collide.
        p.gameObject.GetComponent<Collider>().enabled = true;

        if(p.gameObject.GetComponent<Rigidbody>() != null) {
            p.gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;
        }
        p.gameObject.transform.parent = SimulationManager.poolParent;
        p.gameObject.transform.localScale = Vector3.one;

        if(p.gameObject.GetComponent<ParticleMotion>() != null) {
            p.gameObject.GetComponent<ParticleMotion>().ResetToOrigSpeed();
        }
        ParticleFactory.PoolsEnum[p.typeEnum].ReturnObjectToPool(p.gameObject);
    }

    public string Charge()
    {
        // Concatenating with string.Empty turns the int into text, e.g. 3 becomes "3".
        return string.Empty + getCharge();
    }

    public void setGoal( string particleType, int goal ) {
        // The indexer overwrites an existing goal instead of throwing as Add would.
        goals[particleType] = goal;
    }

    public int getGoal(string particalType) {
        // Throws KeyNotFoundException when no goal was set for the type.
        return goals[particalType];
    }

    public bool GoalsMet() {
        foreach(string s in particles.Keys) {
            // ATP is exempt; any other type whose count differs from its goal, above or below,
            // returns false at once, e.g. count 4 against goal 5. No keys means true.
            if ( !s.Equals("ATP") && getParticleCount(s) != getGoal( s ) ) {
                return false;
            }
        }
        return true;
    }

    public bool checkIfSpawned(string type, int count) {
        // Exact match only: a count above the target also gives false.
        if(getParticleCount(type) == count) {
            return true;
        }

        return false;
    }

    public void addParticle( STMolecule particle, GameObject particleHandler=null ) {
        // The enum-keyed object list is assumed to have the same key as particlesEnum.
        if ( particlesEnum.ContainsKey( particle.type ) ) {
            particlesEnum[ particle.type ].Add( particle );
            particleObjectsEnum[particle.type].Add(particle.gameObject);
        }
    }

    public bool removeParticle( Particle particle, GameObject particleHandler) {
        return true;
    }

    public void produceParticle( Particle particle, Mitochondria mito ) {
    }

    public void releaseParticle( GameObject gameObject, Transporter trans ) {
    }

    public void consumeParticle(Particle particle, Mitochondria mito) {
        removeParticle( particle, mito.gameObject );
    }

    public void consumeParticle(Particle particle, Transporter trans) {
       removeParticle( particle, trans.gameObject );
    }

    public void bindParticle(GameObject gameObject, Transporter trans) {
        // The Particle component is taken from the object before forwarding with the transporter's
        // GameObject as handler.
        Particle particle = gameObject.GetComponent<Particle>();
        removeParticle( particle, trans.gameObject );
    }

    public int getParticleCount( string particleType ) {
        // An unknown type counts as 0 instead of throwing.
        if ( !particles.ContainsKey( particleType ) ) {
            return 0;
        }
        return particles[particleType].Count;
    }

    public int getParticleCount(ParticleFactory.ParticleEnum particleType) {
        if(!particlesEnum.ContainsKey(particleType)) {
            return 0;
        }
        return particlesEnum[particleType].Count;
    }

    public List<Particle> getPartilceList( string particleType ) {
        return null;
    }

    public List<Particle> getPartilceList(ParticleFactory.ParticleEnum particleType) {
        return null;
    }

    public void getParticleBy( Vector3 point, float radius, LinkedList<KeyValuePair<Particle, float>> list ) {
        float radSqr = radius * radius;
    }

    // Physics call required for object to be affected by Physics
    public void startPhysics( string particleType ) {
        // Z stays frozen, so the particles move only in the XY plane.
        foreach( GameObject particleGO in particleObjects[particleType] ) {
            particleGO.GetComponent<Collider>().enabled = true;
            particleGO.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;
        }
    }

    // Physics call required for object to be affected by Physics
    public void startPhysics(ParticleFactory.ParticleEnum particleType) {
        foreach(GameObject particleGO in particleObjectsEnum[particleType]) {
            particleGO.GetComponent<Collider>().enabled = true;
            particleGO.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;
        }
    }

    // Physics call required for object to be affected by Physics
    public void stopPhysics(string particleType) {
        // A disabled collider plus FreezeAll holds each object still and out of collisions until
        // startPhysics undoes both.
        foreach( GameObject particleGO in particleObjects[particleType] ) {
            particleGO.GetComponent<Collider>().enabled = false;
            particleGO.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        }
    }

    // Physics call required for object to be affected by Physics
    public void stopPhysics(ParticleFactory.ParticleEnum particleType) {
        foreach(GameObject particleGO in particleObjectsEnum[particleType]) {
            particleGO.GetComponent<Collider>().enabled = false;
            particleGO.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        }
    }

    /// <summary>
    /// Single-object form of startPhysics, with the same collider and constraint settings.
    /// </summary>
    public void startPhysics( GameObject particleGO ) {
        particleGO.GetComponent<Collider>().enabled = true;
        particleGO.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;
    }

    public int getCharge() {
        charge = 0;
        foreach( string location in particles.Keys ) {
        }
        foreach(ParticleFactory.ParticleEnum pe in particlesEnum.Keys) {
        }
        return charge;
    }

    public int AnionChargeCount() {
        int charge = 0;
        foreach(string location in particles.Keys) {
        }

        foreach(ParticleFactory.ParticleEnum pe in particlesEnum.Keys) {
        }
        return -1 * charge;
    }

    public int CationChargeCount() {
        int charge = 0;
        foreach(string location in particles.Keys) {
        }
        foreach(ParticleFactory.ParticleEnum pe in particlesEnum.Keys) {
        }
        return charge;
    }
}
