/*
 * A trigger that carries particles through the oxygen membrane. When an object with a
 * ParticleMotion enters, the sign of its x velocity picks the direction and which static counter
 * grows; the particle is stopped, made kinematic and pushed along local x by a coroutine until
 * OnTriggerExit clears its isTransporting flag. It is then released with rotation frozen, and the
 * exit event fires. The entry event fires with the hit position right after the coroutine starts.
 */
using UnityEngine;
using System.Collections;

public class OxygenMembrane : MonoBehaviour {

    /// <summary>
    /// Static counters shared by every instance; Reset sets both back to zero.
    /// </summary>
    public static int OxygenEnteredCell = 0;
    public static int OxygenLeftCell = 0;

    // create a delegate for colliding of a particle with membrane
    public delegate void OxygenHitMembraneDelegate(Vector3 particlePosition); // particle position passed to know where to send acetyl
    public event OxygenHitMembraneDelegate OxygenHitMembraneEvent; // event to subscribe and be ready for particle collision

    // create a delegate for a particle leaving the membrane
    public delegate void OxygenMembraneExitDelegate(Particle p, GameObject pObject);
    public event OxygenMembraneExitDelegate OxygenMembraneExitEvent; // event to subscribe and be ready for a particle leaving the membrane

	void OnTriggerEnter(Collider other)
	{
        ParticleMotion pMotion = other.GetComponent<ParticleMotion>();
        if(pMotion != null)
        {
            int direction;
            // A velocity of zero or less along x counts as leaving the cell.
            if(other.GetComponent<Rigidbody>().velocity.x > 0)
            {
                OxygenEnteredCell ++;
                direction = 1;
            }
            else
            {
                OxygenLeftCell ++;
                direction = -1;
            }

            pMotion.SetNewSpeed(0, 0);
            other.GetComponent<Rigidbody>().freezeRotation = true;
            other.GetComponent<Rigidbody>().isKinematic = true;
            // The flag has to be set before StartCoroutine, because the coroutine checks it
            // straight away and would otherwise end the move at once.
            pMotion.isTransporting = true;

            MusicManager.playHUDFX(MusicManager.HUDFX.OrganicMotion3);

            StartCoroutine(transportParticle(other.gameObject, direction));

            if (OxygenHitMembraneEvent != null)
            {
                OxygenHitMembraneEvent(other.transform.position);
            }
        }


    }

	void OnTriggerExit(Collider other)
	{
        if(other.GetComponent<ParticleMotion>() != null)
            other.GetComponent<ParticleMotion>().isTransporting = false;
	}

    public IEnumerator transportParticle(GameObject particle, int direction)
    {

        while(particle.GetComponent<ParticleMotion>().isTransporting)
        {

            // Moves 0.75 units per second along local x, which is about 0.0125 per frame at 60
            // fps.
            particle.transform.localPosition = new Vector3(
                   particle.transform.localPosition.x + (direction*Time.deltaTime*0.75f),
                   particle.transform.localPosition.y,
                   particle.transform.localPosition.z);

            yield return null;
        }

        // EnterMembrane gets true for a particle moving toward negative x and false for one moving
        // toward positive x.
        particle.GetComponent<ParticleMotion>().EnterMembrane(direction > 0 ? false : true);
        particle.GetComponent<Rigidbody>().isKinematic = false;
        particle.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;

        if (OxygenMembraneExitEvent != null)
        {
            OxygenMembraneExitEvent(particle.GetComponent<Particle>(), particle);
        }
    }

    public static void Reset()
    {
        OxygenEnteredCell = 0;
        OxygenLeftCell = 0;
    }
}
