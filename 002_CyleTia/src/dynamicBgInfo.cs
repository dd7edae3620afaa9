/*
 * Holds the data for each generated background root: its height, four corner points centred on the
 * root, and lookup tables from spawner and membrane slots to their transforms, membranes and
 * oxygen membranes.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicBgInfo : MonoBehaviour {
    public float   bgHeight;
    public Vector2 topLeft;
    public Vector2 topRight;
    public Vector2 bottomLeft;
    public Vector2 bottomRight;

    public Dictionary<BackgroundBuilder.spawners, Transform> spawnerTransDict = new Dictionary<BackgroundBuilder.spawners, Transform>();
    public Dictionary<BackgroundBuilder.membranes, Membrane> membraneDict = new Dictionary<BackgroundBuilder.membranes, Membrane>();
    public Dictionary<BackgroundBuilder.spawners, Transform> mitoTransDict = new Dictionary<BackgroundBuilder.spawners, Transform>();
    public Dictionary<BackgroundBuilder.membranes, OxygenMembrane> oxyMemDict = new Dictionary<BackgroundBuilder.membranes, OxygenMembrane>();
}
