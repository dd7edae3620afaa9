/*
 * Builds one combined overlay mesh for the membrane display from three managers: chevrons showing
 * concentration gradients, net force markers from equilibrium potential minus membrane voltage,
 * and a membrane potential line. InitializeEverything copies the public draw flags into lookup
 * dictionaries and then creates the managers. While the simulation runs, each Update re-reads the
 * flags, refreshes every manager from simulation values and merges their meshes into this object's
 * MeshFilter mesh; when it is paused the mesh is cleared. The chevron and net force update methods
 * use chevManager and netManager without null checks, so InitializeEverything has to have run
 * before the first running frame. Only Na, K and Cl have overlay colors, so only those types are
 * considered when the chevron and net force managers are built.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each manager keeps its own mesh, and this component stitches those meshes together every running
/// frame rather than drawing them separately.
/// </summary>
public class HudLines : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the instance that wakes last replaces any earlier one.
    /// </summary>
    public static HudLines singleton;                                           // singleton reference
    public Material mat;                                                        // material for the mesh
    public Transform AnchorTransform;                                           // transform for the anchor of all
    /// <summary>
    /// Chooses how UpdateMPManager feeds the MP manager: a single membrane voltage moves MPArch,
    /// otherwise MPLine is rebuilt from per-magnet voltages; it is also pushed to the manager
    /// whenever it changes.
    /// </summary>
    public bool oldSim;                                                         // whether the sim is old or not

    // parameters for the MPIndicator
    public bool drawMP;
    /// <summary>
    /// Filled in Start from the children named MPRoot0 and MPRoot1; FindChild yields null for a
    /// child that does not exist.
    /// </summary>
    private Transform[] MPRoots;
    public Color MpOverlayColor;
    public float MpOverlayIntensity;

    // parameters for the chevron manager
    public Vector3 CgStartingPosition;

    // parameters for the netmanager 
    public bool calcEQ;
    /// <summary>
    /// calcEQ and calcMP each switch one term of the net force value; a term that is switched off
    /// stays 0.
    /// </summary>
    public bool calcMP;


    // flags to start drawing
    public bool drawNaChevron;
    /// <summary>
    /// These inspector flags only take effect after ResetBools copies them into the dictionaries,
    /// which UpdateOverlays does every frame.
    /// </summary>
    public bool drawNaNetForce;
    /// <summary>
    /// Awake reads only the Na, Pot and Cl colors into colorDictionary.
    /// </summary>
    public Color NaOverlayColor;

    public bool drawCaChevron;
    public bool drawCaNetForce;
    public Color CaOverlayColor;

    public bool drawGlucoseChevron;
    public bool drawGlucoseNetForce;
    public Color GlucoseOverlayColor;

    public bool drawPotChevron;
    public bool drawPotNetForce;
    public Color PotOverlayColor;

    public bool drawHydChevron;
    public bool drawHydNetForce;
    public Color HydOverlayColor;

    public bool drawWaterChevron;
    public bool drawWaterNetForce;
    public Color WaterOverlayColor;

    public bool drawOxyChevron;
    public bool drawOxyNetForce;
    public Color OxyOverlayColor;

    public bool drawSucroseChevron;
    public bool drawSucroseNetForce;
    public Color SucroseOverlayColor;

    public bool drawClChevron;
    public bool drawClNetForce;
    public Color ClOverlayColor;

    public bool drawCO2Chevron;
    public bool drawCO2NetForce;
    public Color CO2OverlayColor;
    public bool netForceAlwaysOn;

	/// <summary>
	/// Rewritten by DrawMesh and cleared by Update while the simulation is paused.
	/// </summary>
	private Mesh mesh;// mesh to be deforming in runtime
    /// <summary>
    /// Keys of colorDictionary captured in Awake; their order sets the order of colorers and types
    /// handed to the chevron and net force managers.
    /// </summary>
    private List<ParticleFactory.ParticleEnum> particleEnums;

    private MPObj mpObj;
    public ChevronManager chevManager;
    private NetForceManager netManager;
    private MPManager mpManager;

    public Vector3 AnchorPosition = new Vector3(0f, 0f, 0f);
    public Vector3 MpOverlayAnchor = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// String keys are Na, Ca, Glucose, K, H, Water, Oxygen, Sucrose, Cl and CO2;
    /// CreateChevronManager looks them up with ParticleEnum.ToString(), so an enum name without a
    /// matching key here would throw.
    /// </summary>
    Dictionary<string, bool> drawChevrons = new Dictionary<string, bool>();
    Dictionary<string, bool> drawNetForces = new Dictionary<string, bool>();
    /// <summary>
    /// Enum-keyed copy of the net force flags; every type held by the net force manager must be a
    /// key here, or the lookup in UpdateNetForceManager throws.
    /// </summary>
    Dictionary<ParticleFactory.ParticleEnum, bool> drawNetForcesEnum = new Dictionary<ParticleFactory.ParticleEnum,bool>();
    /// <summary>
    /// Colors are copied in once in Awake, so color changes made in the inspector afterwards are
    /// not seen by the managers.
    /// </summary>
    Dictionary<ParticleFactory.ParticleEnum, Color> colorDictionary = new Dictionary<ParticleFactory.ParticleEnum, Color>();

    /// <summary>
    /// Scratch list refilled by each Create method; it is handed over through ToArray, which copies
    /// it, so a later Clear does not affect a manager that was already built.
    /// </summary>
    private List<LineColorer> cols = new List<LineColorer>();

    /// <summary>
    /// Results of the last UpdateOverlays pass; every update method returns true, so DrawMesh runs
    /// on each running frame.
    /// </summary>
    private bool con;
    private bool net;
    private bool mp;

    /// <summary>
    /// Recomputed in DrawMesh; the counts fix where each manager's block starts in the combined
    /// arrays.
    /// </summary>
    private int chevVertCount;
    private int chevTriCount;
    private int netVertCount;
    private int netTriCount;
    private int mpVertCount;
    private int mpTriCount;

    /// <summary>
    /// Combined buffers that DrawMesh reallocates on every call; the temp arrays hold the copies
    /// read from each manager's mesh.
    /// </summary>
    private Vector3[] verts;
    private Color[] vertColor;
    private int[] tris;
    private Vector3[] tempVerts;
    private Color[] tempColors;
    private int[] tempTris;

    // public accessor for the vertices of the MP manager mesh
    public Vector3[] mpVerts { get { return mpManager.mesh.vertices; } }

    /// <summary>
    /// Linear search over the chevron types; returns the vertices of the first chevron of the
    /// requested type, or null when no chevron of that type exists, for example when its chevron
    /// flag was off when the manager was built.
    /// </summary>
    public Vector3[] GetCgVerts(ParticleFactory.ParticleEnum type)
    {
        for (int i = 0; i < chevManager.types.Length; i++)
        {
            if (chevManager.types[i] == type) return chevManager.Chevrons[i].verts;
        }
        return null;
    }

    /// <summary>
    /// The type list is derived from the dictionary keys, so adding a color entry here is what
    /// brings a new particle type into the chevron and net force builds.
    /// </summary>
    void Awake()
    {
        singleton = this;
        colorDictionary.Add(ParticleFactory.ParticleEnum.Na, NaOverlayColor);
        colorDictionary.Add(ParticleFactory.ParticleEnum.K, PotOverlayColor);
        colorDictionary.Add(ParticleFactory.ParticleEnum.Cl, ClOverlayColor);
        particleEnums = new List<ParticleFactory.ParticleEnum>(colorDictionary.Keys);
    }

	// Use this for initialization
	void Start () 
    {
        // Reading .mesh gives this renderer its own mesh instance, so DrawMesh never changes a
        // shared mesh asset.
        mesh = GetComponent<MeshFilter>().mesh;
        MPRoots = new Transform[2];
        MPRoots[0] = transform.FindChild("MPRoot0");
        MPRoots[1] = transform.FindChild("MPRoot1");
        // Fills the flag dictionaries before InitializeEverything is called, so they are never
        // empty when first read.
        ResetBools();
    }

    /// <summary>
    /// Sets only the public flags. drawMP and the net force flags are read again on the next
    /// running frame, while chevron flags only matter when InitializeEverything rebuilds the
    /// chevron manager.
    /// </summary>
    public void TurnEverythingOff()
    {
        drawMP = false;
        drawNaChevron = false;
        drawNaNetForce = false;
        drawCaChevron = false;
        drawCaNetForce = false;
        drawGlucoseChevron = false;
        drawGlucoseNetForce = false;
        drawPotChevron = false;
        drawPotNetForce = false;
        drawHydChevron = false;
        drawHydNetForce = false;
        drawWaterChevron = false;
        drawWaterNetForce = false;
        drawOxyChevron = false;
        drawOxyNetForce = false;
        drawSucroseChevron = false;
        drawSucroseNetForce = false;
        drawClChevron = false;
        drawClNetForce = false;
        drawCO2Chevron = false;
        drawCO2NetForce = false;
    }

    /// <summary>
    /// Like TurnEverythingOff, this leaves calcEQ, calcMP and oldSim as they were.
    /// </summary>
    public void TurnEverythingOn()
    {
        drawMP = true;
        drawNaChevron = true;
        drawNaNetForce = true;
        drawCaChevron = true;
        drawCaNetForce = true;
        drawGlucoseChevron = true;
        drawGlucoseNetForce = true;
        drawPotChevron = true;
        drawPotNetForce = true;
        drawHydChevron = true;
        drawHydNetForce = true;
        drawWaterChevron = true;
        drawWaterNetForce = true;
        drawOxyChevron = true;
        drawOxyNetForce = true;
        drawSucroseChevron = true;
        drawSucroseNetForce = true;
        drawClChevron = true;
        drawClNetForce = true;
        drawCO2Chevron = true;
        drawCO2NetForce = true;
    }

    /// <summary>
    /// Runs every frame, and clearing first is what keeps Add from throwing on the repeated keys.
    /// The values are copies, so a later flag change needs another call to be seen.
    /// </summary>
    void ResetBools()
    {
        drawChevrons.Clear();
        drawChevrons.Add("Na", drawNaChevron);
        drawChevrons.Add("Ca", drawCaChevron);
        drawChevrons.Add("Glucose", drawGlucoseChevron);
        drawChevrons.Add("K", drawPotChevron);
        drawChevrons.Add("H", drawHydChevron);
        drawChevrons.Add("Water", drawWaterChevron);
        drawChevrons.Add("Oxygen", drawOxyChevron);
        drawChevrons.Add("Sucrose", drawSucroseChevron);
        drawChevrons.Add("Cl", drawClChevron);
        drawChevrons.Add("CO2", drawCO2Chevron);
        drawNetForces.Clear();
        drawNetForces.Add("Na", drawNaNetForce);
        drawNetForces.Add("Ca", drawCaNetForce);
        drawNetForces.Add("Glucose", drawGlucoseNetForce);
        drawNetForces.Add("K", drawPotNetForce);
        drawNetForces.Add("H", drawHydNetForce);
        drawNetForces.Add("Water", drawWaterNetForce);
        drawNetForces.Add("Oxygen", drawOxyNetForce);
        drawNetForces.Add("Sucrose", drawSucroseNetForce);
        drawNetForces.Add("Cl", drawClNetForce);
        drawNetForces.Add("CO2", drawCO2NetForce);
        drawNetForcesEnum.Clear();
        drawNetForcesEnum.Add(ParticleFactory.ParticleEnum.Na, drawNaNetForce);
        drawNetForcesEnum.Add(ParticleFactory.ParticleEnum.Ca, drawCaNetForce);
        drawNetForcesEnum.Add(ParticleFactory.ParticleEnum.Glucose, drawGlucoseNetForce);
        drawNetForcesEnum.Add(ParticleFactory.ParticleEnum.K, drawPotNetForce);
        drawNetForcesEnum.Add(ParticleFactory.ParticleEnum.H, drawHydNetForce);
        drawNetForcesEnum.Add(ParticleFactory.ParticleEnum.H2O, drawWaterNetForce);
        drawNetForcesEnum.Add(ParticleFactory.ParticleEnum.O2, drawOxyNetForce);
        drawNetForcesEnum.Add(ParticleFactory.ParticleEnum.Sucrose, drawSucroseNetForce);
        drawNetForcesEnum.Add(ParticleFactory.ParticleEnum.Cl, drawClNetForce);
        drawNetForcesEnum.Add(ParticleFactory.ParticleEnum.CO2, drawCO2NetForce);
    }
	
	// Update is called once per frame
	void Update () 
    {
        // Without a material, nothing is updated or cleared, and the error is logged again on
        // every frame until a material is assigned.
        if (mat == null) { Debug.LogError("Please Assign a material on the inspector"); return; }// check to make sure mat exists
        if (SimulationManager.singleton.GetSimulationRunning())                 // if the simulation is running,
        {
            UpdateOverlays();                                                   //  update the overlay information
        }
        else                                                                    // if the simulation is NOT running
        {
            // Clearing here makes sure no stale overlay stays visible while the simulation is
            // stopped.
            mesh.Clear();                                                       //  clear the mesh
        }
        
	}

    /// <summary>
    /// ResetBools must run first because the Create methods read the dictionaries. The MP manager
    /// is only built here when drawMP is set; otherwise UpdateMPManager creates it later on demand.
    /// </summary>
    public void InitializeEverything()
    {
        ResetBools();
        CreateChevronManager();
        CreateNetManager();
        CreateMPManager();
    }

    private void CreateMPIndicator()
    {
        if (drawMP)
        {
            if (mpObj == null)
            {
                mpObj = new MPObj();
            }
        }
    }

    /// <summary>
    /// Samples the left membrane's standard magnet positions: x is the magnet's local voltage times
    /// -0.1 and y is its world y. For example, a local voltage of -70 at y 2 gives the point (7, 2,
    /// 0).
    /// </summary>
    private void CreateMPManager()
    {
        if (drawMP)
        {
            Vector3[] mpLine = new Vector3[SimulationManager.leftMembrane.MagnetPositionsStandardArray.Length];         // voltage line for the MPManager
            for (int i = 0; i < mpLine.Length; i++)
            {
                mpLine[i] = new Vector3(SimulationManager.leftMembrane.MagnetPositionsStandardArray[i].GetComponent<MagnetGizmo>().localVoltage * -0.1f, SimulationManager.leftMembrane.MagnetPositionsStandardArray[i].position.y, 0f);
            }
            mpManager = MPManager.makeMPManager
                (
                new Vector3[] { new Vector3(0f, 15f, 0f), Vector3.zero, new Vector3(0f, -15f, 0f) },                            // positions; array of 3 vectors
                mpLine,                                                                                                        // voltage line
                0.2f,                                                                                                          // scale
                GlobalGradientLineColorer.makeGlobalGradientLineColorer                                                 // mplinecolorer
                    (
                    new Color[] { Color.white, Color.black },                                                                  // white to black
                    new float[] { -7f, 7f }                                                                                    // y positions
                    ),
                300,                                                                                                           // vertex count for mp line
                oldSim,                                                                                                        // whether the sim is old
                false                                                                                                          // do not flip
                );
        }
    }

    private void CreateNetManager()
    {
        // Clearing is safe because the chevron manager already received its own copy of this list
        // through ToArray.
        cols.Clear();
        Vector3[] positionArray;
        Vector3[] weightPositions;
        List<Vector3> vecTemp = new List<Vector3>();
        List<Vector3> vecTemp2 = new List<Vector3>();
        List<ParticleFactory.ParticleEnum> enumTemp = new List<ParticleFactory.ParticleEnum>();
        float[] ausdines = new float[] { 0.2f, 0f };
        
        for (int i = 0; i < particleEnums.Count; i++)
        {
            // ContainsKey guards the indexer below, which would throw for a type that is not in
            // drawNetForcesEnum.
            if (drawNetForcesEnum.ContainsKey(particleEnums[i]))                // if it contains this key
            {
                if (drawNetForcesEnum[particleEnums[i]])                        // if it is true
                {
                    foreach (GameObject go in SimulationManager.leftMembrane.transportersInPositions)
                    {
                        if (go != null)
                        {
                        }
                    }
                }
            }
        }

        positionArray = vecTemp.ToArray();                                      // turn the list to array
        weightPositions = vecTemp2.ToArray();
        // UpdateNetForceManager pairs nets[i] with types[i], so the entries of each array passed
        // here have to line up by index.
        netManager = NetForceManager.makeNetForceManager                        // make the NetForceManager
            (
            positionArray,                                                      // array of vector 3s
            weightPositions,                                                    // array of weightpositions
            0.2f,                                                               // scale of manager
            ausdines,                                                           // array of point locations on the net force
            cols.ToArray(),                                                     // array of channel colorers
            enumTemp.ToArray()                                                  // order of the particle enums
            );
    }

    /// <summary>
    /// Adds a chevron only for types that have an overlay color and a set chevron flag, in
    /// particleEnums order. Each chevron gets a highlight colorer, dark grey and white, wrapping a
    /// flipping gradient from the type's color to black. With every flag off, the manager is built
    /// with empty arrays.
    /// </summary>
    private void CreateChevronManager()
    {
        cols.Clear();
        List<ParticleFactory.ParticleEnum> enumTemp = new List<ParticleFactory.ParticleEnum>();
        for (int i = 0; i < particleEnums.Count; i++)
        {
            if (colorDictionary.ContainsKey(particleEnums[i]) && drawChevrons[particleEnums[i].ToString()])
            {
                cols.Add(HighlightLineColorer.makeHighlightLineColorer
                    (
                    new Color(.23f, .23f, .23f), Color.white, FlippingLocalGradientLineColorer.makeFlippingLocalGradientColorer
                        (
                        new Color[] { colorDictionary[particleEnums[i]], Color.black }
                        )
                    )
                );
                // Growing enumTemp together with cols keeps colorer i attached to type i.
                enumTemp.Add(particleEnums[i]);
            }
        }

        chevManager = ChevronManager.makeChevronManager
                    (
                    new Vector3(0f, 10f, 0f),                                   // start position
                    new Vector3(0f, -10f, 0f),                                  // end position
                    0.2f,                                                       // scale
                    0.2f,                                                       // temperature

                    cols.ToArray(),                                             // chevron line colorer array

                    enumTemp.ToArray()                                          // particleENum Array
                    );
    }
                   

    /// <summary>
    /// Chevrons, net forces and the MP line are all updated before DrawMesh reads their meshes, so
    /// that the merged mesh shows the current frame.
    /// </summary>
    private void UpdateOverlays()
    {
        ResetBools();
        con = UpdateChevronManager();                          
        net = UpdateNetForceManager();
        mp = UpdateMPManager();
        if (con || net || mp)                                                   // if the overlays are activated
        {
            DrawMesh();
        }
    }

    /// <summary>
    /// Returns true whether or not drawMP is set. When drawMP is off, an MP manager that already
    /// exists is not updated, but DrawMesh still merges its last mesh.
    /// </summary>
    private bool UpdateMPManager()
    {
        if (drawMP)
        {
            if (mpManager == null) CreateMPManager();
            if (oldSim)
            {
                // The old mode scales the single membrane voltage by +0.1 onto the arch, while the
                // new mode below uses the same -0.1 per-magnet mapping as CreateMPManager.
                mpManager.MPArch.X = SimulationManager.leftMembrane.VoltageTracker.MembraneVoltage * .1f;
            }
            else
            {
                // the line that represents a membrane potential
                Vector3[] mpLine = new Vector3[SimulationManager.leftMembrane.MagnetPositionsStandardArray.Length];         // voltage line for the MPManager
                for (int i = 0; i < mpLine.Length; i++)
                {
                    mpLine[i] = new Vector3(SimulationManager.leftMembrane.MagnetPositionsStandardArray[i].GetComponent<MagnetGizmo>().localVoltage * -0.1f, SimulationManager.leftMembrane.MagnetPositionsStandardArray[i].position.y, 0f);
                }
                mpManager.MPLine.dataPts = mpLine;
                    
            }
            // Pushes a runtime change of oldSim into the manager before its Update, so the manager
            // switches mode on the same frame.
            if (mpManager.IsOldSim != oldSim)
            {
                mpManager.IsOldSim = oldSim;
            }
            mpManager.Update();
        }
        return true;
    }

    /// <summary>
    /// For each net whose flag is set, X = (eqPot - mp) / 20; for example, eqPot 60 and a membrane
    /// voltage of -70 give (60 + 70) / 20 = 6.5. Nets whose flag is off keep their last X, and
    /// netManager.Update runs for all of them.
    /// </summary>
    private bool UpdateNetForceManager()
    {
        for (int i = 0; i < netManager.nets.Length; i++)
        {
            if (drawNetForcesEnum[netManager.types[i]])
            {
                float eqPot = 0f;
                float mp = 0f;
                if (calcEQ)
                {
                    // Each side's total adds the enum-keyed count and the string-keyed count of
                    // the same type.
                    int leftCt = SimulationManager.leftParticleContainer.getParticleCount(netManager.types[i]); // get counts
                    leftCt += SimulationManager.leftParticleContainer.getParticleCount(     // plus top and bottom
                        netManager.types[i].ToString());
                    int rightCt = SimulationManager.rightParticleContainer.getParticleCount(netManager.types[i]);
                    rightCt += SimulationManager.rightParticleContainer.getParticleCount(
                        netManager.types[i].ToString());
                    // The right count is passed before the left, and the result is truncated to a
                    // whole number by the int cast.
                    eqPot = (int)SimulationManager.leftMembrane.eqPotentialTracker.getEqPotential(      // then get the potentials
                        netManager.types[i], rightCt, leftCt);               //  from those counts
                }
                if (calcMP)
                {
                    mp = SimulationManager.leftMembrane.VoltageTracker.MembraneVoltage;
                }
                netManager.nets[i].X = (eqPot - mp) / 20f;             // update net forces accordingly
            }
        }
        netManager.Update();
        return true;
    }

    /// <summary>
    /// Sets each chevron's X to minus its type's concentration gradient divided by 5, so a gradient
    /// of 12 gives X = -2.4. The gradient dictionary must contain every chevron type, or the lookup
    /// throws.
    /// </summary>
    private bool UpdateChevronManager()
    {
        Dictionary<ParticleFactory.ParticleEnum, int> dic = SimulationManager.GetConcentrationGradientsEnum(SimulationManager.leftMembrane);
        for (int i = 0; i < chevManager.Chevrons.Length; i++)
        {
            chevManager.Chevrons[i].X = -dic[chevManager.types[i]] / 5f;
        }

        chevManager.Update();
        return true;
    }

    /// <summary>
    /// Concatenates the manager meshes in the order chevron, net force, MP. Vertices and colors are
    /// copied block by block, and each triangle index is shifted by the vertex count of the blocks
    /// before it; with 40 chevron and 24 net vertices, net index 3 becomes 43 and MP index 0
    /// becomes 64. Each manager mesh needs one color per vertex for the copy loops to stay in
    /// range.
    /// </summary>
    private void DrawMesh()
    {
        // reset vertex counts and triangles
        chevVertCount = 0;
        chevTriCount = 0;
        netVertCount = 0;
        netTriCount = 0;
        mpVertCount = 0;
        mpTriCount = 0;

        // add to vert and tri Counts
        if (chevManager != null) {chevVertCount = chevManager.mesh.vertexCount;chevTriCount = chevManager.mesh.triangles.Length;}
        if (netManager != null) {netVertCount = netManager.mesh.vertexCount;netTriCount = netManager.mesh.triangles.Length;}
        if (mpManager != null) {mpVertCount = mpManager.mesh.vertexCount;mpTriCount = mpManager.mesh.triangles.Length;}

        // resize arrays
        verts = new Vector3[chevVertCount + netVertCount + mpVertCount];
        vertColor = new Color[chevVertCount + netVertCount + mpVertCount];
        tris = new int[chevTriCount + netTriCount + mpTriCount];

        // fill in temp data into primary data structures
        if (chevManager != null)
        {
            tempVerts = chevManager.mesh.vertices;
            tempColors = chevManager.mesh.colors;
            for (int i = 0; i < chevVertCount; i++)
            {
                verts[i] = tempVerts[i];
                vertColor[i] = tempColors[i];
            }
        }
        if (netManager != null)
        {
            tempVerts = netManager.mesh.vertices;
            tempColors = netManager.mesh.colors;
            for (int i = 0; i < netVertCount; i++)
            {
                verts[i + chevVertCount] = tempVerts[i];
                vertColor[i + chevVertCount] = tempColors[i];
            }
        }
        if (mpManager != null)
        {
            tempVerts = mpManager.mesh.vertices;
            tempColors = mpManager.mesh.colors;
            for (int i = 0; i < mpVertCount; i++)
            {
                verts[i + chevVertCount + netVertCount] = tempVerts[i];
                vertColor[i + chevVertCount + netVertCount] = tempColors[i];
            }
        }
        if (chevManager != null)
        {
            tempTris = chevManager.mesh.triangles;
            for (int i = 0; i < chevTriCount; i++)
            {
                tris[i] = tempTris[i];
            }
        }
        if (netManager != null)
        {
            tempTris = netManager.mesh.triangles;
            for (int i = 0; i < netTriCount; i++)
            {
                // Without the offset, net force triangles would point at chevron vertices.
                tris[i + chevTriCount] = tempTris[i] + chevVertCount;
            }
        }
        if (mpManager != null)
        {
            tempTris = mpManager.mesh.triangles;
            for (int i = 0; i < mpTriCount; i++)
            {
                tris[i + (chevTriCount + netTriCount)] = tempTris[i] + chevVertCount + netVertCount;
            }
        }

        // fill the mesh in
        mesh.Clear();
        mesh.vertices = verts;
        mesh.colors = vertColor;
        mesh.triangles = tris;

    }

    private Vector3[] ArrayOfZeros8()
    {
        Vector3[] temp = new Vector3[8];
        for (int i = 0; i < temp.Length; i++)
        {
            temp[i] = Vector3.zero;
        }
        return temp;
    }

    private Vector3[] ArrayOfZeros6()
    {
        Vector3[] temp = new Vector3[6];
        for (int i = 0; i < temp.Length; i++)
        {
            temp[i] = Vector3.zero;
        }
        return temp;
    }

    private Vector3[] ArrayOfZeros4()
    {
        Vector3[] temp = new Vector3[4];
        for (int i = 0; i < temp.Length; i++)
        {
            temp[i] = Vector3.zero;
        }
        return temp;
    }

    /// <summary>
    /// Editor aid that draws a 0.05-unit cube at every vertex of the shared mesh.
    /// </summary>
    void OnDrawGizmos()
    {
        if (GetComponent<MeshFilter>().sharedMesh != null)
        {
            foreach (Vector3 vert in GetComponent<MeshFilter>().sharedMesh.vertices)
            {
                Gizmos.DrawCube(vert, Vector3.one * .05f);
            }
        }
    }
}
/// <summary>
/// Preallocates buffers for a strip of 300 vertices: a strip of n vertices has n - 2 triangles, so
/// 298 × 3 = 894 indices.
/// </summary>
public class MPObj
{
    public Vector3[] verts;
    public Color[] colors;
    public int[] triangles;

    public MPObj()
    {
        verts = new Vector3[300];
        colors = new Color[verts.Length];
        triangles = new int[(verts.Length - 2) * 3];
    }
}
