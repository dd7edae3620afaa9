using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A pool of copies of one prefab: objects handed back are switched off and handed out again
/// before a new copy is made.
/// </summary>
public class GameObjectPool
{
	private GameObject prefab;
	private Stack<GameObject> free = new Stack<GameObject>();

	public GameObjectPool(GameObject prefab)
	{
		this.prefab = prefab;
	}

	public GameObject Prefab
	{
		get { return prefab; }
	}

	/// <summary>Number of objects waiting in the pool.</summary>
	public int Count
	{
		get { return free.Count; }
	}

	/// <summary>Takes a pooled object (or a new copy of the prefab), puts it at position and switches it on.</summary>
	public GameObject GetObjectFromPool(Vector3 position)
	{
		GameObject go = null;
		while (go == null && free.Count > 0)
		{
			go = free.Pop();  // skips objects destroyed while pooled
		}
		if (go == null)
		{
			go = Object.Instantiate(prefab, position, prefab.transform.rotation);
			go.name = prefab.name;
		}
		go.transform.position = position;
		go.SetActive(true);
		return go;
	}

	/// <summary>Switches the object off and keeps it for the next GetObjectFromPool.</summary>
	public void ReturnObjectToPool(GameObject go)
	{
		if (go == null || free.Contains(go))
		{
			return;
		}
		go.SetActive(false);
		free.Push(go);
	}
}
