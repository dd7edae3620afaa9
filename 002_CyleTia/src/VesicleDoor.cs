using UnityEngine;

/// <summary>Marks one swinging door of a vesicle's pore (its mesh is shown when the pore opens).</summary>
public class VesicleDoor : MonoBehaviour
{
}
