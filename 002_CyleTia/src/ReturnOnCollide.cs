/*
 * Returns this particle to its type's pool when it collides with an object on layer 1 or layer 13.
 */
using UnityEngine;



public class ReturnOnCollide : MonoBehaviour {

   
	private void OnCollisionEnter(Collision collision)
	{
		
		if (collision.gameObject.layer == 1 || collision.gameObject.layer == 13)
		{
			
			ParticleFactory.PoolsEnum[GetComponent<Particle>().typeEnum].ReturnObjectToPool(gameObject);

		}
	}


}
