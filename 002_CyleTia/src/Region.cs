/*
 * Holds one region's molecules grouped by ParticleFactory enum type, plus goals, mitochondria and
 * spawn points. addParticle creates a type's list on demand and links each molecule back to its
 * region through myRegion; removal and counting tolerate unknown types, and getNetCharge adds up
 * every stored molecule's charge.
 */
using UnityEngine;
using System.Collections.Generic;

public class Region {
    public delegate void RegionDelegate( Region region, Particle particle, GameObject particleHandler );
    public event RegionDelegate RegionEvent;

    public string name;

    public Dictionary<ParticleFactory.ParticleEnum, List<STMolecule>> particlesEnum;

    public Dictionary<ParticleFactory.ParticleEnum, int> goals;
    public List<Mitochondria> mitoList;
    public List<Vector3> spawnPoints;
    public List<List<Vector3>> spawnGroups;
    public Vector3 mitochondriaPosition;

    private int charge;

    public Region() {
        particlesEnum = new Dictionary<ParticleFactory.ParticleEnum, List<STMolecule>>();

        goals = new Dictionary<ParticleFactory.ParticleEnum, int>();
        mitoList = new List<Mitochondria>();

        this.spawnPoints = new List<Vector3>();
        this.spawnGroups = new List<List<Vector3>>();
    }

    public void addParticle(STMolecule m) {
        // A list is created only for types present in ParticleFactory.particleDictionaryEnum; for
        // any other type no list exists and the indexer below throws KeyNotFoundException.
        if (!particlesEnum.ContainsKey(m.type)) {
            addParticleType(m.type);
        }

        particlesEnum[m.type].Add(m);

        // The back-reference is set after the molecule is stored.
        m.myRegion = this;
    }

    // Add the amount of a specific particle type
    private void addParticleType(ParticleFactory.ParticleEnum type) {
        // Make sure the type is one that exists in the particleDictionary
        if (ParticleFactory.particleDictionaryEnum.ContainsKey(type)
                && !particlesEnum.ContainsKey(type))
        {
            particlesEnum.Add(type, new List<STMolecule>());
        }
    }

    public void removeParticle(STMolecule m) {
        // Removing a molecule that is absent, or of an unknown type, does nothing.
        if (ContainsParticle(m))
        {
            particlesEnum[m.type].Remove(m);
        }
        
    }

    public int getParticleCount(ParticleFactory.ParticleEnum particleType)
    {

        if (!particlesEnum.ContainsKey(particleType))
        {
            return 0;
        }
        return particlesEnum[particleType].Count;
    }

    public bool ContainsParticle(STMolecule m)
    {
        // The key check runs first so the indexer cannot throw.
        return particlesEnum.ContainsKey(m.type) && particlesEnum[m.type].Contains(m);
    }

    public int getNetCharge()
    {
        // Resetting the field makes repeated calls start from zero, e.g. charges +1, +1 and -1
        // give 1 every call.
        charge = 0;

        foreach (KeyValuePair<ParticleFactory.ParticleEnum, List<STMolecule>> list in particlesEnum)
        {
            for (int i = 0; i < list.Value.Count; i++)
            {
                charge += list.Value[i].charge;
            }

        }

        return charge;
    }
}
