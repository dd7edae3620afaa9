/*
 * Abstract MonoBehaviour base with empty, overridable Awake and Start hooks.
 */
using UnityEngine;

public abstract class CellularObject : MonoBehaviour {
    protected virtual void Awake()
    {
    }

    public virtual void Start()
    {
    }
}
