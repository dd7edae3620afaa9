/*
 * Plain data holder for a particle's type name, enum type, charge and color.
 */
using UnityEngine;

public class Particle : MonoBehaviour {
    public string type;
    public ParticleFactory.ParticleEnum typeEnum;
    public int Charge;
    public Color color;
}
