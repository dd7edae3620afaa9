using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the scene's transporter prefabs and makes membrane objects from them, each from a pool
/// of copies of its prefab.
/// </summary>
public class TransporterFactory : MonoBehaviour
{
	public enum Transporters
	{
		STKVGChannel,
		STNaVGChannel,
		STCaVGChannel,
		STCaPump,
		STNaLigandChannel,
		STClLigandChannel,
		AchEsterase,
		vSNARE,
		tSNARE
	}

	public static TransporterFactory singleton;

	public GameObject STKVGChannelPrefab;
	public GameObject STCaVGChannelPrefab;
	public GameObject STNaVGChannelPrefab;
	public GameObject STCaPumpPrefab;
	public GameObject STNaLigandChannelPrefab;
	public GameObject STClLigandChannelPrefab;
	public GameObject AchEsterasePrefab;
	public GameObject vSNARE;
	public GameObject tSNARE;

	/// <summary>
	/// The pool of each prefab, found by the prefab's MembraneObject or by that of any object made
	/// from it.
	/// </summary>
	public static Dictionary<MembraneObject, GameObjectPool> PoolsEnum = new Dictionary<MembraneObject, GameObjectPool>();

	void Awake()
	{
		singleton = this;
	}

	/// <summary>Makes a copy of the prefab whose MembraneObject is given, at position.</summary>
	public static MembraneObject make(MembraneObject prefab, Vector3 position)
	{
		GameObjectPool pool;
		if (!PoolsEnum.TryGetValue(prefab, out pool))
		{
			pool = new GameObjectPool(prefab.gameObject);
			PoolsEnum[prefab] = pool;
		}
		GameObject go = pool.GetObjectFromPool(position);
		MembraneObject made = go.GetComponent<MembraneObject>();
		PoolsEnum[made] = pool;
		return made;
	}
}
