/*
 * Lets a pooled object turn glucose from its ParticleContainer into ATP. While enabled, a polling
 * coroutine decides when to produce. Each production run pulls one free glucose to this object,
 * consumes it, returns it to its pool and spawns numATPToSpawn ATP. In regular mode it produces
 * only when the container has no ATP left. ConstantConsume switches to a mode that keeps producing
 * until a set number of glucose has been used. GParticle and GParticleMotion hold the glucose
 * currently in flight and are cleared on every enable.
 */
using UnityEngine;
using System.Collections;

#pragma warning disable 618 // Particle obsolete
public class Mitochondria : MonoBehaviour
{
    /// <summary>
    /// What the container is
    /// </summary>
    public ParticleContainer container;
    
	// Things
	GameObject GParticle;
	ParticleMotion GParticleMotion;
	GameObject tempATP;
	private int maxGlConstantConsume;
	private int glConsumed = 0;
	private bool constantConsume = false;
	
    /// <summary>
    /// The number of ATP particles that are supposed to be spawn when glucose is processed
    /// </summary>
    private int numATPToSpawn = 2;

    /// <summary>
    /// Resets all per-activation state so a reused pooled instance restarts in regular mode with
    /// nothing in flight; container is cleared as well and must be assigned again.
    /// </summary>
    void OnEnable()
    {
        // Set to null, default, off, etc so that reenabling in the pool will always be the same
		container = null;
		
		// A glucose still in flight when the object was disabled goes back to the pool for its own
		// particle type.
		if(GParticle!=null){
			ParticleFactory.PoolsEnum[GParticle.GetComponent<Particle>().typeEnum].ReturnObjectToPool(GParticle);
			GParticle = null;
			}
		
		GParticleMotion = null;
		
		glConsumed = 0;
		constantConsume = false;
		maxGlConstantConsume = 0;
		
        StartCoroutine(CheckGandATP());
    }

    IEnumerator CheckGandATP()
    {
        // This waits one frame only, not until container is set, so whatever assigns container
        // must do so within that frame; the loop reads it on every pass.
        if (container == null)
        {
            yield return null;
        }

        while (true)
        {
			// Ends constant mode once the quota is met: after ConstantConsume(3), three production
			// runs raise glConsumed to 3 and everything resets. In regular mode both values are 0,
			// so this reset simply repeats each pass.
			if(glConsumed == maxGlConstantConsume)
			{
				glConsumed = 0;
				maxGlConstantConsume = 0;
				constantConsume = false;
			}
			
			if(constantConsume) // If we want to constantly consume G and produce ATP
			{
	        	if ((glConsumed < maxGlConstantConsume) && (maxGlConstantConsume > 0) && (container.particles.ContainsKey("ATP")) && (container.particles.ContainsKey("Glucose")) && (container.getParticleCount("Glucose") > 0))
	            {
	                yield return StartCoroutine(ProduceATP());
	            }
	            else
	            {
	                yield return new WaitForSeconds(1f);
	            }	
			}
			else // just regular production in case of no consumption of G
			{
	            // Regular mode refills ATP only when the container's ATP count reaches zero,
	            // rather than letting it accumulate.
	            if ((container.particles.ContainsKey("ATP")) && (container.getParticleCount("ATP") == 0) && (container.particles.ContainsKey("Glucose")) && (container.getParticleCount("Glucose") > 0))
	            {
	                // Yielding on the nested coroutine stops another production from starting
	                // before this one ends.
	                yield return StartCoroutine(ProduceATP());
	            }
	            else
	            {
	                yield return new WaitForSeconds(1f);
	            }	
			}            
        }
    }

    IEnumerator ProduceATP()
    {
        // The break leaves GParticle on a free glucose. If every glucose is in transit, GParticle
        // ends on the last one checked, and the check below rejects it.
        for (int i = 0; i < container.getParticleCount("Glucose"); i++)
        {
            GParticle = container.particleObjects["Glucose"][i];
            GParticleMotion = GParticle.GetComponent<ParticleMotion>();

            if (!GParticleMotion.isTransporting)
            {
                break;
            }
        }

        if (GParticle == null || GParticleMotion == null || GParticleMotion.isTransporting)
        {
            yield break;
        }

        GParticleMotion.goal = gameObject;
        // Setting isTransporting claims this glucose, so another Mitochondria running the same
        // search skips it.
        GParticleMotion.isTransporting = true;

		// Move Glucose to Mitochondria
        while(GParticleMotion != null && !GParticleMotion.hasArrivedAtTransporter)
		{
			// A particle destroyed while moving compares equal to null in Unity, and that ends the
			// run without consuming anything.
			if(GParticle == null || GParticleMotion == null)
			{
				yield break; 
			}					
			yield return null;
		}

        if (GParticle == null || GParticleMotion == null)
        {
            yield break;
        }

		// Consume Glucose
        container.consumeParticle(GParticle.GetComponent<Particle>(), this);
		if(GParticle != null)
		{
			ParticleFactory.PoolsEnum[GParticle.GetComponent<Particle>().typeEnum].ReturnObjectToPool(GParticle);
		}
		
		GParticle = null;
		GParticleMotion = null;

        if(constantConsume)
        {
            // Only constant mode counts consumed glucose toward its quota.
            glConsumed++;
        }

		// Spawn "numATPToSpawn" number of ATP from Mitochondria
		for (int i = 0; i < numATPToSpawn; i++)
		{
            // ATP comes from the pool for the ATP prefab's type, spawned at this object's
            // position.
            tempATP = ParticleFactory.PoolsEnum[ParticleFactory.singleton.ATPPrefab.GetComponent<Particle>().typeEnum].GetObjectFromPool(transform.position);
			tempATP.transform.parent = SimulationManager.poolParent;
            tempATP.transform.localScale = Vector3.one;

            if (SimulationManager.currentBackground == SimulationManager.Backgrounds.Sphere)
            {
                tempATP.layer = LayerMask.NameToLayer("insideSphere");
            }

            container.produceParticle(tempATP.GetComponent<Particle>(), this);

			// With numATPToSpawn at 2, spawning finishes about 0.4 seconds after the glucose is
			// consumed.
			yield return new WaitForSeconds(0.2f);
		}
    }
    
    
    // Drawing Stuff for Debug
    void OnDrawGizmos()
    {
        if (GParticle != null && GParticleMotion != null && GParticleMotion.goal != null)
        {
            Vector3 p1 = GParticle.transform.position;
            Vector3 p2 = GParticleMotion.goal.transform.position;
    
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(p1, 0.1f);
            Gizmos.DrawLine(p1, p2);
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(p2, 0.1f);
        }
    }
	
// Constant Consumption of Gs
public void ConstantConsume(int numToConsume)
{
	// Takes effect on the loop's next pass. glConsumed is not reset here, so counting carries on
	// from its current value.
	constantConsume = true;
	maxGlConstantConsume = numToConsume;
}
	
}
