using UnityEngine;

/// <summary>Marks where a membrane's action potential is shown (a field of Membrane).</summary>
public class APGizmo : MonoBehaviour
{
}

/// <summary>Marks where a synaptic-transmission membrane's action potential is shown (a field of Membrane).</summary>
public class STAPGizmo : MonoBehaviour
{
}
