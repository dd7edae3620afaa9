using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Makes the simulation's molecules by type, each from a pool of copies of that type's prefab.
/// The scene's factory may set the prefabs; a type without one gets a plain prefab made here
/// (a Particle and an STMolecule with the type's charge).
/// </summary>
public class ParticleFactory : MonoBehaviour
{
	public enum ParticleEnum
	{
		Ach,
		Ca,
		Na,
		K,
		Cl,
		ATP,
		GABA,
		Glucose,
		H,
		H2O,
		O2,
		CO2,
		Sucrose,
		Ouabain,
		Lidocain,
		BmKAEP,
		TEA,
		DTC
	}

	public static ParticleFactory singleton;

	public GameObject ATPPrefab;

	/// <summary>The prefab of each particle type; a type is known to the regions once it is a key here.</summary>
	public static Dictionary<ParticleEnum, GameObject> particleDictionaryEnum = new Dictionary<ParticleEnum, GameObject>();

	/// <summary>The pool of each particle type.</summary>
	public static Dictionary<ParticleEnum, GameObjectPool> PoolsEnum = new Dictionary<ParticleEnum, GameObjectPool>();

	static ParticleFactory()
	{
		foreach (ParticleEnum type in System.Enum.GetValues(typeof(ParticleEnum)))
		{
			particleDictionaryEnum[type] = null;
		}
	}

	void Awake()
	{
		singleton = this;
		if (ATPPrefab != null)
		{
			setPrefab(ParticleEnum.ATP, ATPPrefab);
		}
		else
		{
			ATPPrefab = getPrefab(ParticleEnum.ATP);
		}
	}

	/// <summary>Charge of a particle type in elementary charges.</summary>
	public static int chargeOf(ParticleEnum type)
	{
		switch (type)
		{
			case ParticleEnum.Ca:
				return 2;
			case ParticleEnum.Na:
			case ParticleEnum.K:
			case ParticleEnum.H:
				return 1;
			case ParticleEnum.Cl:
				return -1;
			default:
				return 0;
		}
	}

	/// <summary>Sets the prefab of a type; its pool starts again from the new prefab.</summary>
	public static void setPrefab(ParticleEnum type, GameObject prefab)
	{
		particleDictionaryEnum[type] = prefab;
		PoolsEnum[type] = new GameObjectPool(prefab);
	}

	private static GameObject getPrefab(ParticleEnum type)
	{
		GameObject prefab;
		if (!particleDictionaryEnum.TryGetValue(type, out prefab) || prefab == null)
		{
			prefab = new GameObject(type.ToString());
			prefab.SetActive(false);
			Object.DontDestroyOnLoad(prefab);
			prefab.AddComponent<MeshFilter>();
			prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = type + "_Mat" };
			Particle p = prefab.AddComponent<Particle>();
			p.type = type.ToString();
			p.typeEnum = type;
			p.Charge = chargeOf(type);
			STMolecule m = prefab.AddComponent<STMolecule>();
			m.type = type;
			m.charge = p.Charge;
			m.radius = 0.25f;
			setPrefab(type, prefab);
		}
		return prefab;
	}

	/// <summary>Takes a molecule of the type from its pool (a new copy when the pool is empty).</summary>
	public static STMolecule make(ParticleEnum type)
	{
		getPrefab(type);
		GameObject go = PoolsEnum[type].GetObjectFromPool(Vector3.zero);
		STMolecule m = go.GetComponent<STMolecule>();
		if (m == null)
		{
			m = go.AddComponent<STMolecule>();
			m.type = type;
			m.charge = chargeOf(type);
		}
		return m;
	}
}
