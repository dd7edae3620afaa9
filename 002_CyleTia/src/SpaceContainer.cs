/*
 * Builds and keeps track of the pieces of a 2D membrane simulation under one background
 * GameObject: curved membranes fitted through points, circular vesicles, and the regions lying on
 * either side of each. A membrane or vesicle is made in two steps. First a builder creates its
 * GameObject tree, meshes and evenly spaced magnet transforms. Then AssignRegions links its inside
 * and outside to entries of the shared regions list and, for non-vesicles, gives each magnet an
 * inside normal from the fitted curve's slope; that step reads magnetGizmos, so it must follow the
 * builder. Regions can be merged later, moving particles, summed goal counts and mitochondria into
 * the first. The remaining public methods walk a membrane's transporter slots or the vesicle list
 * and switch flags on the components they find.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpaceContainer
{
    /// <summary>
    /// Every object made by either AddMembrane overload is appended here. Vesicles also go into
    /// vesicles, so each vesicle appears in both lists.
    /// </summary>
    public List<Membrane> membranes = new List<Membrane>();
    /// <summary>
    /// Filled only by the radius overload of AddMembrane. The snare toggles near the end walk this
    /// list and nothing else.
    /// </summary>
    public List<Vesicle> vesicles = new List<Vesicle>();

    public enum MembraneRegion
    {
        nill,
        inside,
        outside
    }

    /// <summary>
    /// The background object passed to the constructor. It is put on the membraneSim layer and
    /// becomes the parent of every membrane and vesicle built later.
    /// </summary>
    private GameObject main;

    /// <summary>
    /// Two-element array holding the smallest and the biggest corner given to the constructor, in
    /// that order.
    /// </summary>
    public Vector3[] bounds;
    private Vector3 smallestCorner;
    private Vector3 biggestCorner;

    /// <summary>
    /// Scratch references reused by the toggle methods below. A call overwrites the field it uses
    /// with the GetComponent result of each occupied slot it checks, so afterwards the field holds
    /// the result for the last occupied slot, which may be null.
    /// </summary>
    private STNaLigandChannel nalg;
    private STClLigandChannel cllg;
    private STNaVGChannel vgNa;
    private AchEsterase est;
    private STCaATPase CaATP;
    private AchEsterase achEst;

    /// <summary>
    /// transSpaceHeight is the arc length between neighbouring magnets on vesicles and curve
    /// membranes, and a curve membrane's mesh vertices are an eighth of it, 0.25, apart. spacing
    /// sets the vesicle rim step: an angle of π*spacing/radius gives an arc of π/12, about 0.26,
    /// between rim vertices at any radius.
    /// </summary>
    private float transSpaceHeight = 2, height = 10, spacing = 1 / 12f;


    //Top level constructor
    public SpaceContainer(GameObject background, Vector3 smallestCorner, Vector3 biggestCorner)
    {
        this.smallestCorner = smallestCorner;
        this.biggestCorner = biggestCorner;

        // Region 0 exists from construction on, and AssignRegions uses it as the inside when both
        // indices are -1. The regions field is declared further down, but field initializers run
        // before the constructor body, so the list already exists here.
        regions.Add(new Region());

        main = background;
        main.layer = LayerMask.NameToLayer("membraneSim");
        bounds = new Vector3[] { smallestCorner, biggestCorner };
    }

    public List<Region> regions = new List<Region>();
    public Vector3 SmallestCorner
    {
        get { return smallestCorner; }
    }
    public Vector3 BiggestCorner
    {
        get { return biggestCorner; }
    }

    /// <summary>
    /// Folds b into a and returns a. Particles move through a.addParticle and b's particle lists
    /// end up empty. Goals and mitochondria are combined into new collections assigned to a, so b's
    /// goal dictionary and mitochondria list stay as they were. Neither region is removed from
    /// regions here, so a caller that wants b gone has to remove it separately.
    /// </summary>
    public Region MergeRegions(Region a, Region b)
    {
        MergeParticlesEnum(a, b);
        a.goals = MergeGoals(a.goals, b.goals);
        a.mitoList = MergeMitocondria(a.mitoList, b.mitoList);

        return a;
    }

    /// <summary>
    /// Builds a circular vesicle of the given radius centred at center, links its regions and
    /// registers it in both membranes and vesicles. The region indices follow AssignRegions: -1
    /// asks for a new region, and any other value indexes regions.
    /// </summary>
    public void AddMembrane(Vector2 center, float radius, int insideRegion = -1, int outsideRegion = -1)
    {
        Membrane polyvesicle = CreateVesicleMesh(main.transform, radius, center);
        AssignRegions(polyvesicle, insideRegion, outsideRegion);
        membranes.Add(polyvesicle);
        // CreateVesicleMesh returns a Vesicle, so this as-cast gives back the same object and
        // never adds null to the list.
        vesicles.Add(polyvesicle as Vesicle);

        // CreateVesicleMesh puts the child parts it makes on membraneSim but not the root object,
        // so the root's layer is set here.
        polyvesicle.gameObject.layer = LayerMask.NameToLayer("membraneSim");
        return;
    }

    /// <summary>
    /// Builds a membrane along a polynomial fitted through pts and registers it in membranes only,
    /// not in vesicles. flipped becomes flipInsideNormal, which reverses every magnet's inside
    /// normal in AssignRegions.
    /// </summary>
    public void AddMembrane(Vector2[] pts, int insideRegion = -1, int outsideRegion = -1, bool flipped = false)
    {
        Membrane polyvesicle = CreateMembraneMesh(main.transform, pts, flipped);
        AssignRegions(polyvesicle, insideRegion, outsideRegion);
        membranes.Add(polyvesicle);
        polyvesicle.gameObject.layer = LayerMask.NameToLayer("membraneSim");
        return;
    }

    /// <summary>
    /// Picks the two regions from the indices. A -1 on one side means that side gets a freshly
    /// created region appended to regions. Only -1 is treated this way; any other index must lie
    /// inside regions. Example with 3 existing regions: (1, -1) makes regions[1] the inside and a
    /// new regions[3] the outside, while (-1, -1) pairs regions[0] with the new regions[3]. Every
    /// branch then sets insideNormal on each magnet gizmo unless the membrane's exact type is
    /// Vesicle.
    /// </summary>
    private void AssignRegions(Membrane newMem, int insideRegion, int outsideRegion)
    {
        if (insideRegion == -1 && outsideRegion == -1)
        {
            // With both indices at -1, this branch uses regions[0] as inside and the region just
            // added as outside.
            regions.Add(new Region());
            newMem.insideRegion = regions[0];
            newMem.outsideRegion = regions[regions.Count - 1];
            for (int i = 0; i < newMem.magnetGizmos.Length; i++)
            {
                // The exact-type test skips vesicles, so their gizmos keep the insideNormal they
                // already had. A type derived from Vesicle would not match and would get normals
                // computed from coEffs.
                if (newMem.GetType() == typeof(Vesicle))
                    continue;

                // The fitted curve is y = f(x) when xDirection is set and x = f(y) otherwise. The
                // derivative gives the slope and Atan turns it into an angle. Example for y =
                // f(x): slope 0 gives angle 0 and a normal of (0, 1). Slope 1 without flip gives
                // angle -pi/4 and (-0.707, 0.707).
                if (newMem.coEffs.xDirection)
                {
                    float slope = AdvancedMath.GetPolynomialValue(newMem.magnetPositions[i].position.x, AdvancedMath.GetDeriviative(newMem.coEffs));
                    // flipInsideNormal reverses the normal.
                    float angle = -Mathf.Atan(slope);
                    newMem.magnetGizmos[i].insideNormal = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0) * (newMem.flipInsideNormal ? -1f : 1f); 
                }
                else
                {
                    // Here the curve is x = f(y), so the normal is (cos, sin) of the angle. Slope
                    // 0 gives (1, 0). Slope 1 gives angle -pi/4 and (0.707, -0.707), which is
                    // perpendicular to the tangent (1, 1).
                    float slope = AdvancedMath.GetPolynomialValue(newMem.magnetPositions[i].position.y, AdvancedMath.GetDeriviative(newMem.coEffs));
                    float angle = -Mathf.Atan(slope);
                    newMem.magnetGizmos[i].insideNormal = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * (newMem.flipInsideNormal ? -1f : 1f);
                }
            }
        }
        else if (outsideRegion == -1)
        {
            // An explicit inside index with -1 outside: the outside region is created and
            // appended, so it always ends up last in regions.
            newMem.insideRegion = regions[insideRegion];
            newMem.outsideRegion = new Region();
            regions.Add(newMem.outsideRegion); 
            for (int i = 0; i < newMem.magnetGizmos.Length; i++)
            {
                if (newMem.GetType() == typeof(Vesicle))
                    continue;

                if (newMem.coEffs.xDirection)
                {
                    float slope = AdvancedMath.GetPolynomialValue(newMem.magnetPositions[i].position.x, AdvancedMath.GetDeriviative(newMem.coEffs));
                    float angle = -Mathf.Atan(slope);
                    newMem.magnetGizmos[i].insideNormal = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0) * (newMem.flipInsideNormal ? -1f : 1f);
                }
                else
                {
                    float slope = AdvancedMath.GetPolynomialValue(newMem.magnetPositions[i].position.y, AdvancedMath.GetDeriviative(newMem.coEffs));
                    float angle = -Mathf.Atan(slope);
                    newMem.magnetGizmos[i].insideNormal = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * (newMem.flipInsideNormal ? -1f : 1f);
                }
            }
        }
        else if (insideRegion == -1)
        {
            // The mirror case: the new region becomes the inside and is appended after every
            // existing region.
            newMem.insideRegion = new Region();
            newMem.outsideRegion = regions[outsideRegion];
            regions.Add(newMem.insideRegion);
            for (int i = 0; i < newMem.magnetGizmos.Length; i++)
            {
                if (newMem.GetType() == typeof(Vesicle))
                    continue;

                if (newMem.coEffs.xDirection)
                {
                    float slope = AdvancedMath.GetPolynomialValue(newMem.magnetPositions[i].position.x, AdvancedMath.GetDeriviative(newMem.coEffs));
                    float angle = -Mathf.Atan(slope);
                    newMem.magnetGizmos[i].insideNormal = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0) * (newMem.flipInsideNormal ? -1f : 1f);
                }
                else
                {
                    float slope = AdvancedMath.GetPolynomialValue(newMem.magnetPositions[i].position.y, AdvancedMath.GetDeriviative(newMem.coEffs));
                    float angle = -Mathf.Atan(slope);
                    newMem.magnetGizmos[i].insideNormal = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * (newMem.flipInsideNormal ? -1f : 1f);
                }
            }
        }
        else
        {
            // Both indices given: no region is created. Equal indices put the same Region object
            // on both sides.
            newMem.insideRegion = regions[insideRegion];
            newMem.outsideRegion = regions[outsideRegion];
            for (int i = 0; i < newMem.magnetGizmos.Length; i++)
            {
                if (newMem.GetType() == typeof(Vesicle))
                    continue;

                if (newMem.coEffs.xDirection)
                {
                    float slope = AdvancedMath.GetPolynomialValue(newMem.magnetPositions[i].position.x, AdvancedMath.GetDeriviative(newMem.coEffs));
                    float angle = -Mathf.Atan(slope);
                    newMem.magnetGizmos[i].insideNormal = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0) * (newMem.flipInsideNormal ? -1f : 1f);
                }
                else
                {
                    float slope = AdvancedMath.GetPolynomialValue(newMem.magnetPositions[i].position.y, AdvancedMath.GetDeriviative(newMem.coEffs));
                    float angle = -Mathf.Atan(slope);
                    newMem.magnetGizmos[i].insideNormal = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * (newMem.flipInsideNormal ? -1f : 1f);
                }
            }
        }
    }

    /// <summary>
    /// Creates the vesicle's GameObject tree and all of its meshes. The root holds the Vesicle, the
    /// base ring mesh and the magnets. Layer1, Layer2, Background and two door groups, VesicleDoor
    /// and MembraneDoor, each with four swinging doors and a door background, hang under
    /// retVal.transf. Ring meshes are sampled at rim vertices about π/12 apart in arc length and
    /// magnets near transSpaceHeight apart. Vertex groups record which rim vertices lie between
    /// neighbouring magnets. The finished base mesh also goes into a SteeringMeshCollider stored on
    /// the vesicle.
    /// </summary>
    private Vesicle CreateVesicleMesh(Transform parent, float radius, Vector2 center)
    {
        #region Base
        GameObject base_obj = new GameObject("Vesicle");
        // Each part is placed in world space before it is parented. Assigning transform.parent
        // keeps the world position, so the parts stay at center wherever the parent sits.
        base_obj.transform.position = new Vector3(center.x, center.y, 0);
        base_obj.transform.parent = parent;
        base_obj.AddComponent<AnimatedTexture>().autoPlay = true;
        base_obj.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer1");

        Vesicle retVal = base_obj.AddComponent<Vesicle>();
        retVal.radius = radius;

        GameObject layer1_obj = new GameObject("Layer1");
        layer1_obj.layer = LayerMask.NameToLayer("membraneSim");
        layer1_obj.transform.position = new Vector3(center.x, center.y, 0);
        layer1_obj.transform.parent = retVal.transf;
        layer1_obj.AddComponent<AnimatedTexture>().autoPlay = true;
        layer1_obj.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer2");

        GameObject layer2_obj = new GameObject("Layer2");
        layer2_obj.layer = LayerMask.NameToLayer("membraneSim");
        layer2_obj.transform.position = new Vector3(center.x, center.y, 0);
        layer2_obj.transform.parent = retVal.transf;
        layer2_obj.AddComponent<AnimatedTexture>().autoPlay = true;
        layer2_obj.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer3");

        GameObject layer3_obj = new GameObject("Background");
        layer3_obj.layer = LayerMask.NameToLayer("membraneSim");
        layer3_obj.transform.position = new Vector3(center.x, center.y, 0);
        layer3_obj.transform.parent = retVal.transf;
        // Only the Background part has autoPlay off; every other animated part of the vesicle
        // starts playing at once.
        layer3_obj.AddComponent<AnimatedTexture>().autoPlay = false;
        layer3_obj.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer4");


        GameObject doors_obj = new GameObject("VesicleDoor");
        doors_obj.layer = LayerMask.NameToLayer("membraneSim");
        doors_obj.transform.parent = retVal.transf;

        GameObject door1_obj = new GameObject("SwingingDoor1");
        door1_obj.layer = LayerMask.NameToLayer("membraneSim");
        door1_obj.transform.parent = doors_obj.transform;
        door1_obj.AddComponent<AnimatedTexture>().autoPlay = true;
        door1_obj.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer1");
        // Only the four doors of the VesicleDoor group get a VesicleDoor component. The
        // MembraneDoor group's doors carry just a mesh and an animated texture.
        door1_obj.AddComponent<VesicleDoor>();

        GameObject door2_obj = new GameObject("SwingingDoor2");
        door2_obj.layer = LayerMask.NameToLayer("membraneSim");
        door2_obj.transform.parent = doors_obj.transform;
        door2_obj.AddComponent<AnimatedTexture>().autoPlay = true;
        door2_obj.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer1");
        door2_obj.AddComponent<VesicleDoor>();

        GameObject door3_obj = new GameObject("SwingingDoor3");
        door3_obj.layer = LayerMask.NameToLayer("membraneSim");
        door3_obj.transform.parent = doors_obj.transform;
        door3_obj.AddComponent<AnimatedTexture>().autoPlay = true;
        door3_obj.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer1");
        door3_obj.AddComponent<VesicleDoor>();

        GameObject door4_obj = new GameObject("SwingingDoor4");
        door4_obj.layer = LayerMask.NameToLayer("membraneSim");
        door4_obj.transform.parent = doors_obj.transform;
        door4_obj.AddComponent<AnimatedTexture>().autoPlay = true;
        door4_obj.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer1");
        door4_obj.AddComponent<VesicleDoor>();

        GameObject doorBase_obj = new GameObject("DoorBackground1");
        doorBase_obj.layer = LayerMask.NameToLayer("membraneSim");
        doorBase_obj.transform.parent = doors_obj.transform;
        doorBase_obj.AddComponent<AnimatedTexture>().autoPlay = true;
        doorBase_obj.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer3");



        GameObject doors_obj2 = new GameObject("MembraneDoor");
        doors_obj2.layer = LayerMask.NameToLayer("membraneSim");
        doors_obj2.transform.parent = retVal.transf;

        GameObject door1_obj2 = new GameObject("SwingingDoor1");
        door1_obj2.layer = LayerMask.NameToLayer("membraneSim");
        door1_obj2.transform.parent = doors_obj2.transform;
        door1_obj2.AddComponent<AnimatedTexture>().autoPlay = true;
        door1_obj2.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer1");

        GameObject door2_obj2 = new GameObject("SwingingDoor2");
        door2_obj2.layer = LayerMask.NameToLayer("membraneSim");
        door2_obj2.transform.parent = doors_obj2.transform;
        door2_obj2.AddComponent<AnimatedTexture>().autoPlay = true;
        door2_obj2.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer1");

        GameObject door3_obj2 = new GameObject("SwingingDoor3");
        door3_obj2.layer = LayerMask.NameToLayer("membraneSim");
        door3_obj2.transform.parent = doors_obj2.transform;
        door3_obj2.AddComponent<AnimatedTexture>().autoPlay = true;
        door3_obj2.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer1");

        GameObject door4_obj2 = new GameObject("SwingingDoor4");
        door4_obj2.layer = LayerMask.NameToLayer("membraneSim");
        door4_obj2.transform.parent = doors_obj2.transform;
        door4_obj2.AddComponent<AnimatedTexture>().autoPlay = true;
        door4_obj2.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer1");

        GameObject doorBase_obj2 = new GameObject("DoorBackground1");
        doorBase_obj2.layer = LayerMask.NameToLayer("membraneSim");
        doorBase_obj2.transform.parent = doors_obj2.transform;
        doorBase_obj2.AddComponent<AnimatedTexture>().autoPlay = true;
        doorBase_obj2.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer3");
        #endregion

        #region Magnets
        List<Transform> magnetPos = new List<Transform>();
        List<MagnetGizmo> gizmos = new List<MagnetGizmo>();
        // The magnet count is the circumference divided by transSpaceHeight, floored, and the
        // angle between magnets spreads that count evenly over the full circle. Radius 3:
        // circumference 18.85, ls = floor(9.42) = 9, sectionLength about 2.09 and angle 2π/9, 40
        // degrees. A radius below about 0.32 gives ls = 0, and (int)ls is an integer divisor
        // further down, so the radius has to be at least that.
        float circumfrence = radius * Mathf.PI * 2;
        float ls = circumfrence / transSpaceHeight;
        ls = Mathf.Floor(ls);
        float sectionLength = circumfrence / ls;
        float angle = sectionLength / radius;

        Mesh baseMesh = new Mesh();
        Mesh layer1Mesh = new Mesh();
        Mesh layer2Mesh = new Mesh();
        Mesh backgroundMesh = new Mesh();
        Mesh vesicleDoorMeshA = new Mesh();
        Mesh vesicleDoorMeshB = new Mesh();
        Mesh vesicleDoorBaseMesh = new Mesh();
        Mesh membraneDoorMeshA = new Mesh();
        Mesh membraneDoorMeshB = new Mesh();
        Mesh membraneDoorBaseMesh = new Mesh();

        for (int i = 0; i < ls; i++)
        {
            GameObject newMag = new GameObject("transporterMagnet_" + i);
            newMag.AddComponent<MagnetGizmo>();
            newMag.transform.parent = base_obj.transform;
            // Magnet i sits on the rim at angle*i in the root's local space, and its z rotation is
            // that angle in degrees minus 180. With radius 3, magnet 2 sits at 80 degrees with
            // rotation -100.
            newMag.transform.localPosition = new Vector3(Mathf.Cos(angle * i) * radius, Mathf.Sin(angle * i) * radius, 0);
            newMag.transform.localRotation = Quaternion.Euler(0, 0, (angle * i * (180 / Mathf.PI)) - 180);
            magnetPos.Add(newMag.transform);
            gizmos.Add(newMag.GetComponent<MagnetGizmo>());
        }

        retVal.magnetPositions = magnetPos.ToArray();
        retVal.magnetGizmos = gizmos.ToArray();
        #endregion

        #region Rings
        // Circumference over π*spacing is 2*radius/spacing, 24 per unit of radius, so radius 3
        // gives about 72 steps. The extra slot lets the ring end on a vertex at its starting
        // angle, closing the loop.
        Vector3[] innerVertices = new Vector3[Mathf.CeilToInt(circumfrence / (Mathf.PI * spacing)) + 1];
        Vector3[] outerVertices = new Vector3[innerVertices.Length];
        Vector3[] innerVertices2 = new Vector3[innerVertices.Length];
        Vector3[] outerVertices2 = new Vector3[innerVertices.Length];
        Vector3[] layer1InnerVertices = new Vector3[innerVertices.Length];
        Vector3[] layer1OuterVertices = new Vector3[innerVertices.Length];
        Vector3[] layer1InnerVertices2 = new Vector3[innerVertices.Length];
        Vector3[] layer1OuterVertices2 = new Vector3[innerVertices.Length];
        Vector3[] layer2InnerVertices = new Vector3[innerVertices.Length];
        Vector3[] layer2OuterVertices = new Vector3[innerVertices.Length];

        Vector2[] innerUVs = new Vector2[innerVertices.Length];
        Vector2[] outerUVs = new Vector2[innerVertices.Length];
        Vector2[] innerUVs2 = new Vector2[innerVertices.Length];
        Vector2[] outerUVs2 = new Vector2[innerVertices.Length];
        Vector2[] layer1InnerUVs = new Vector2[innerVertices.Length];
        Vector2[] layer1OuterUVs = new Vector2[innerVertices.Length];
        Vector2[] layer2InnerUVs = new Vector2[innerVertices.Length];
        Vector2[] layer2OuterUVs = new Vector2[innerVertices.Length];
        Vector2[] layer1InnerUVs2 = new Vector2[innerVertices.Length];
        Vector2[] layer1OuterUVs2 = new Vector2[innerVertices.Length];
        #endregion

        #region Door
        // The number of 8-vertex rings in the background disc. The hand-written doorTriangles
        // table below fills exactly 24 + 48*(3-1) = 120 entries, so it matches this value of 3
        // only.
        int heightOnVesicle = 3;
        Vector3[] doorVertices = new Vector3[8 * heightOnVesicle + 1];
        Vector2[] doorUVs = new Vector2[doorVertices.Length];
        int[] doorTriangles = new int[24 + 48 * (heightOnVesicle - 1)];

        // The door strip length is the rim vertices per magnet section, halved, plus one. Radius 3
        // with 73 rim slots gives 73 / 9 = 8, then 4, then 5 vertices per column.
        Vector3[] doorAVertices1 = new Vector3[innerVertices.Length / (int)ls / 2 + 1];
        Vector3[] doorAVertices2 = new Vector3[doorAVertices1.Length];
        Vector3[] doorBVertices1 = new Vector3[doorAVertices1.Length];
        Vector3[] doorBVertices2 = new Vector3[doorAVertices1.Length];
        Vector2[] doorAUVs1 = new Vector2[doorAVertices1.Length];
        Vector2[] doorAUVs2 = new Vector2[doorAVertices1.Length];
        Vector2[] doorBUVs1 = new Vector2[doorAVertices1.Length];
        Vector2[] doorBUVs2 = new Vector2[doorAVertices1.Length];
        int[] doorATriangles = new int[(doorAVertices1.Length * 2 + 2) * 3];
        int[] doorBTriangles = new int[doorATriangles.Length];

        // The door base grid has that many columns and 5 rows. gridTriangles keeps 6 indices per
        // column gap in each of the 4 row gaps, one row gap per second index.
        Vector3[,] grid = new Vector3[doorAVertices1.Length, 5];
        Vector2[,] gridUVs = new Vector2[grid.GetLength(0), grid.GetLength(1)];
        int[,] gridTriangles = new int[(grid.GetLength(0) - 1) * 2 * 3, grid.GetLength(1) - 1];
        #endregion

        #region Triangles
        // Sized (2n+2)*3 for n rim vertices, but only the first (n-1)*6 entries are written below.
        // The rest stay 0, which makes triangles whose corners are all vertex 0.
        int[] baseTriangles = new int[(innerVertices.Length * 2 + 2) * 3];
        int[] baseTriangles2 = new int[baseTriangles.Length];
        int[] layer1Triangles = new int[baseTriangles.Length];
        int[] layer1Triangles2 = new int[baseTriangles.Length];
        int[] layer2Triangles = new int[baseTriangles.Length];
        #endregion

        #region Node
        // One index array per magnet section. layer0Group covers the first band of the base mesh,
        // and layer4Group the second band, whose vertices start baseRing.Length = 2n further on.
        int[][] layer0Group = new int[(int)ls][];
        int[][] layer4Group = new int[(int)ls][];
        #endregion

        List<int> layer0Tri = new List<int>();
        List<int> layer4Tri = new List<int>();

        // The angle between rim vertices, chosen so that the arc between them is π*spacing, about
        // 0.26, at any radius. Radius 3 gives π/36, 5 degrees.
        float step = (Mathf.PI * spacing / radius);
        int j = -1;
        for (int i = 0; i <= Mathf.PI * 2 / step; i++)
        {
            // A vertex ends the current group when it is the vertex nearest the next magnet angle.
            // For radius 3, step is 5 degrees and the magnet angle is 40 degrees, so a group
            // closes every 8 vertices.
            if (i != Mathf.RoundToInt((j + 1) * angle / step))
            {
                // Each rim vertex i becomes two mesh vertices, 2i inner and 2i+1 outer, because
                // the ring arrays below are interleaved. The second band's copies sit 2n later, so
                // layer4 gets the same pair shifted by innerVertices.Length*2.
                layer0Tri.Add(i * 2);
                layer0Tri.Add(i * 2 + 1);
                layer4Tri.Add(i * 2 + innerVertices.Length * 2);
                layer4Tri.Add(i * 2 + innerVertices.Length * 2 + 1);
            }
            else
            {
                // The boundary at i = 0 only opens group 0. Each later boundary stores the indices
                // gathered since the previous one. A group therefore holds the vertices strictly
                // between the vertices nearest two neighbouring magnets, and boundary vertices are
                // in no group. For radius 3, group 0 holds vertices 1 to 7 and group 1 holds 9 to
                // 15.
                if (j != -1)
                {
                    layer0Group[j] = layer0Tri.ToArray();
                    layer4Group[j] = layer4Tri.ToArray();
                }
                layer0Tri.Clear();
                layer4Tri.Clear();
                j++;
            }

            // Base band 1 runs from radius-0.2 to radius and band 2 from radius to radius+0.2, so
            // the base ring is 0.4 wide and centred on the rim. Layer1 has the same width but is
            // centred 0.075 further in at z 0.005. Layer2 is 0.2 wide, from radius-0.45 to
            // radius-0.25, at z 0.01, so each layer has its own depth.
            innerVertices[i] = new Vector3(Mathf.Cos(step * i) * (radius - 0.2f), Mathf.Sin(step * i) * (radius - 0.2f), 0);
            outerVertices[i] = new Vector3(Mathf.Cos(step * i) * radius, Mathf.Sin(step * i) * radius, 0);
            outerVertices2[i] = new Vector3(Mathf.Cos(step * i) * (radius + 0.2f), Mathf.Sin(step * i) * (radius + 0.2f), 0);
            innerVertices2[i] = new Vector3(Mathf.Cos(step * i) * radius, Mathf.Sin(step * i) * radius, 0);
            layer1InnerVertices[i] = new Vector3(Mathf.Cos(step * i) * (radius - 0.275f), Mathf.Sin(step * i) * (radius - 0.275f), 0.005f);
            layer1OuterVertices[i] = new Vector3(Mathf.Cos(step * i) * (radius - 0.075f), Mathf.Sin(step * i) * (radius - 0.075f), 0.005f);
            layer1InnerVertices2[i] = new Vector3(Mathf.Cos(step * i) * (radius - 0.275f + 0.2f), Mathf.Sin(step * i) * (radius - 0.275f + 0.2f), 0.005f);
            layer1OuterVertices2[i] = new Vector3(Mathf.Cos(step * i) * (radius - 0.075f + 0.2f), Mathf.Sin(step * i) * (radius - 0.075f + 0.2f), 0.005f);
            layer2InnerVertices[i] = new Vector3(Mathf.Cos(step * i) * (radius - 0.45f), Mathf.Sin(step * i) * (radius - 0.45f), 0.01f);
            layer2OuterVertices[i] = new Vector3(Mathf.Cos(step * i) * (radius - 0.25f), Mathf.Sin(step * i) * (radius - 0.25f), 0.01f);

            // u runs from 0 to 1 across the first band and from 1 to 0 across the second, so both
            // bands have u = 1 on the shared middle edge and the texture mirrors there. v is the
            // vertex index, so the texture repeats once per vertex step.
            layer2InnerUVs[i] = layer1InnerUVs[i] = innerUVs[i] = new Vector2(0, i);
            layer2OuterUVs[i] = layer1OuterUVs[i] = outerUVs[i] = new Vector2(1, i);
            layer1InnerUVs2[i] = innerUVs2[i] = new Vector2(1, i);
            layer1OuterUVs2[i] = outerUVs2[i] = new Vector2(0, i);
        }
        for (int i = 0; i < doorAVertices1.Length; i++)
        {
            // All four door columns get the same points (0, i, 0) on the y axis, so each strip's
            // two columns coincide. Only the UVs differ, with u values 1 and 0 swapped between
            // mesh A and mesh B.
            doorAVertices1[i] = doorAVertices2[i] = doorBVertices1[i] = doorBVertices2[i] = new Vector3(0, i, 0);
            doorBUVs2[i] = doorAUVs1[i] = new Vector2(1, i);
            doorBUVs1[i] = doorAUVs2[i] = new Vector2(0, i);
        }
        for (int iH = 0; iH < grid.GetLength(1); iH++)
        {
            for (int iW = 0; iW < grid.GetLength(0); iW++)
            {
                // Grid point (iW, iH) is placed at (0, iH), so all columns of a row share one
                // point. Its UV is the integer grid coordinate.
                grid[iW, iH] = new Vector3(0, iH);
                gridUVs[iW, iH] = new Vector2(iW, iH);
            }
        }
        // The background disc's centre sits at z 0.5 with UV (0.5, 0.5), the middle of the
        // texture.
        doorVertices[0] = new Vector3(0, 0, 0.5f);
        doorUVs[0] = new Vector2(0.5f, 0.5f);
        // vertexGroups[0][j] and vertexGroups[1][j] list the base-mesh vertex indices of the two
        // bands lying between magnet j and magnet j+1.
        retVal.vertexGroups[0] = layer0Group;
        retVal.vertexGroups[1] = layer4Group;

        float angleLimit = (Mathf.PI / 4);

        for (int i = 1; i < doorVertices.Length; i++)
        {
            // Integer division sorts vertices 1 to 8, 9 to 16 and 17 to 24 into rings with percent
            // 1/3, 2/3 and 1, so ring k reaches (radius-0.3)*k/3 from the centre. z is
            // cos(percent) - 0.5, about 0.445, 0.286 and 0.040, so the disc rises towards its
            // centre at 0.5. The angle is (i % 8) * 45 degrees, so each ring's first vertex is at
            // 45 and its eighth at 0.
            float percent = (float)((8 + i - 1) / 8) / (heightOnVesicle);
            float depth = (radius - 0.3f) * percent;
            doorVertices[i] = new Vector3(Mathf.Cos((i % 8) * (angleLimit)) * (depth), Mathf.Sin((i % 8) * (angleLimit)) * (depth), Mathf.Cos(percent) - 0.5f);
            // UVs lie on a circle of radius 0.32*depth around (0.5, 0.5), using the angle ((i-1) %
            // 8) * 45 degrees.
            doorUVs[i] = new Vector2(Mathf.Cos(((i - 1) % 8) * (angleLimit)) * 0.32f * depth + 0.5f, Mathf.Sin(((i - 1) % 8) * (angleLimit)) * 0.32f * depth + 0.5f);
        }

        #region Fill Rings
        // The ring arrays interleave the inner and outer edge of each band, inner at 2i and outer
        // at 2i+1. The group indices recorded above already assume this layout.
        Vector3[] baseRing = new Vector3[innerVertices.Length * 2];
        Vector3[] baseRing2 = new Vector3[baseRing.Length];
        Vector3[] layer1Ring = new Vector3[baseRing.Length];
        Vector3[] layer1Ring2 = new Vector3[baseRing.Length];
        Vector3[] layer2Ring = new Vector3[baseRing.Length];
        Vector2[] baseRingUV = new Vector2[baseRing.Length];
        Vector2[] baseRing2UV = new Vector2[baseRing.Length];
        Vector2[] layer1RingUV = new Vector2[baseRing.Length];
        Vector2[] layer1Ring2UV = new Vector2[baseRing.Length];
        Vector2[] layer2RingUV = new Vector2[baseRing.Length];
        Vector3[] doorARing = new Vector3[doorAVertices1.Length * 2];
        Vector3[] doorBRing = new Vector3[doorARing.Length];
        Vector2[] doorARingUV = new Vector2[doorARing.Length];
        Vector2[] doorBRingUV = new Vector2[doorARing.Length];

        for (int i = 0; i < innerVertices.Length; i++)
        {
            baseRing[i * 2] = innerVertices[i];
            baseRing[i * 2 + 1] = outerVertices[i];
            baseRing2[i * 2] = innerVertices2[i];
            baseRing2[i * 2 + 1] = outerVertices2[i];
            layer1Ring[i * 2] = layer1InnerVertices[i];
            layer1Ring[i * 2 + 1] = layer1OuterVertices[i];
            layer2Ring[i * 2] = layer2InnerVertices[i];
            layer2Ring[i * 2 + 1] = layer2OuterVertices[i];
            layer1Ring2[i * 2] = layer1InnerVertices2[i];
            layer1Ring2[i * 2 + 1] = layer1OuterVertices2[i];

            baseRingUV[i * 2] = innerUVs[i];
            baseRingUV[i * 2 + 1] = outerUVs[i];
            baseRing2UV[i * 2] = innerUVs2[i];
            baseRing2UV[i * 2 + 1] = outerUVs2[i];
            layer1RingUV[i * 2] = layer1InnerUVs[i];
            layer1RingUV[i * 2 + 1] = layer1OuterUVs[i];
            layer2RingUV[i * 2] = layer2InnerUVs[i];
            layer2RingUV[i * 2 + 1] = layer2OuterUVs[i];
            layer1Ring2UV[i * 2] = layer1InnerUVs2[i];
            layer1Ring2UV[i * 2 + 1] = layer1OuterUVs2[i];

            if (i < innerVertices.Length - 1)
            {
                // Quad i joins rim vertices i and i+1 with triangles (2i+1, 2i+2, 2i+3) and (2i+2,
                // 2i+1, 2i). The layer arrays below write the same two triangles into other slots,
                // so every band has the same winding.
                baseTriangles[i * 6 + 5] = i * 2;
                baseTriangles[i * 6 + 4] = i * 2 + 1;
                baseTriangles[i * 6 + 3] = (i + 1) * 2;
                baseTriangles[i * 6] = i * 2 + 1;
                baseTriangles[i * 6 + 1] = (i + 1) * 2;
                baseTriangles[i * 6 + 2] = (i + 1) * 2 + 1;

                baseTriangles2[i * 6 + 5] = i * 2;
                baseTriangles2[i * 6 + 4] = i * 2 + 1;
                baseTriangles2[i * 6 + 3] = (i + 1) * 2;
                baseTriangles2[i * 6] = i * 2 + 1;
                baseTriangles2[i * 6 + 1] = (i + 1) * 2;
                baseTriangles2[i * 6 + 2] = (i + 1) * 2 + 1;

                layer1Triangles[i * 6 + 2] = i * 2;
                layer1Triangles[i * 6 + 1] = i * 2 + 1;
                layer1Triangles[i * 6] = (i + 1) * 2;
                layer1Triangles[i * 6 + 3] = i * 2 + 1;
                layer1Triangles[i * 6 + 4] = (i + 1) * 2;
                layer1Triangles[i * 6 + 5] = (i + 1) * 2 + 1;

                layer2Triangles[i * 6 + 2] = i * 2;
                layer2Triangles[i * 6 + 1] = i * 2 + 1;
                layer2Triangles[i * 6] = (i + 1) * 2;
                layer2Triangles[i * 6 + 3] = i * 2 + 1;
                layer2Triangles[i * 6 + 4] = (i + 1) * 2;
                layer2Triangles[i * 6 + 5] = (i + 1) * 2 + 1;

                layer1Triangles2[i * 6 + 2] = i * 2;
                layer1Triangles2[i * 6 + 1] = i * 2 + 1;
                layer1Triangles2[i * 6] = (i + 1) * 2;
                layer1Triangles2[i * 6 + 3] = i * 2 + 1;
                layer1Triangles2[i * 6 + 4] = (i + 1) * 2;
                layer1Triangles2[i * 6 + 5] = (i + 1) * 2 + 1;
            }
        }
        for (int i = 0; i < doorAVertices1.Length; i++)
        {
            doorARing[i * 2] = doorAVertices1[i];
            doorARing[i * 2 + 1] = doorAVertices2[i];
            doorBRing[i * 2] = doorBVertices1[i];
            doorBRing[i * 2 + 1] = doorBVertices2[i];
            doorARingUV[i * 2] = doorAUVs1[i];
            doorARingUV[i * 2 + 1] = doorAUVs2[i];
            doorBRingUV[i * 2] = doorBUVs1[i];
            doorBRingUV[i * 2 + 1] = doorBUVs2[i];

            if (i < doorAVertices1.Length - 1)
            {
                doorATriangles[i * 6 + 2] = i * 2;
                doorATriangles[i * 6 + 1] = i * 2 + 1;
                doorATriangles[i * 6] = (i + 1) * 2;
                doorATriangles[i * 6 + 3] = i * 2 + 1;
                doorATriangles[i * 6 + 4] = (i + 1) * 2;
                doorATriangles[i * 6 + 5] = (i + 1) * 2 + 1;

                doorBTriangles[i * 6 + 2] = i * 2;
                doorBTriangles[i * 6 + 1] = i * 2 + 1;
                doorBTriangles[i * 6] = (i + 1) * 2;
                doorBTriangles[i * 6 + 3] = i * 2 + 1;
                doorBTriangles[i * 6 + 4] = (i + 1) * 2;
                doorBTriangles[i * 6 + 5] = (i + 1) * 2 + 1;
            }
        }
        #endregion

        for (int iH = 0; iH < gridTriangles.GetLength(1); iH++)
        {
            // Each row of the grid produces one quad of 6 indices per column gap, using a row
            // stride of grid.GetLength(0) vertices.
            int w = grid.GetLength(0);
            for (int q = 0; q < w - 1; q++)
            {
                // With w = 5, gap 0 of row 0 gives triangles (0, 5, 1) and (1, 5, 6), joining
                // points 0 and 1 to the two points directly above them in row 1.
                gridTriangles[q * 6 + 2, iH] = iH * w + q + 1;
                gridTriangles[q * 6 + 1, iH] = iH * w + q + w;
                gridTriangles[q * 6, iH] = iH * w + q;

                gridTriangles[q * 6 + 3, iH] = iH * w + q + 1;
                gridTriangles[q * 6 + 4, iH] = iH * w + q + w;
                gridTriangles[q * 6 + 5, iH] = iH * w + q + w + 1;
            }
        }
        // Hand-written triangles for the background disc. The first 24 indices fan the centre 0
        // over ring 1 to 8. Each following block of 48 joins one ring to the next with two
        // triangles per side, such as (1, 2, 10) and (9, 1, 10). The last side of each ring wraps
        // back, as in (8, 1, 9) and (16, 8, 9).
        doorTriangles[0] = 1;
        doorTriangles[1] = 0;
        doorTriangles[2] = 2;
        doorTriangles[3] = 2;
        doorTriangles[4] = 0;
        doorTriangles[5] = 3;
        doorTriangles[6] = 3;
        doorTriangles[7] = 0;
        doorTriangles[8] = 4;
        doorTriangles[9] = 4;
        doorTriangles[10] = 0;
        doorTriangles[11] = 5;
        doorTriangles[12] = 5;
        doorTriangles[13] = 0;
        doorTriangles[14] = 6;
        doorTriangles[15] = 6;
        doorTriangles[16] = 0;
        doorTriangles[17] = 7;
        doorTriangles[18] = 7;
        doorTriangles[19] = 0;
        doorTriangles[20] = 8;
        doorTriangles[21] = 8;
        doorTriangles[22] = 0;
        doorTriangles[23] = 1;

        doorTriangles[24] = 1;
        doorTriangles[25] = 2;
        doorTriangles[26] = 10;

        doorTriangles[27] = 9;
        doorTriangles[28] = 1;
        doorTriangles[29] = 10;

        doorTriangles[30] = 2;
        doorTriangles[31] = 3;
        doorTriangles[32] = 11;

        doorTriangles[33] = 10;
        doorTriangles[34] = 2;
        doorTriangles[35] = 11;

        doorTriangles[36] = 3;
        doorTriangles[37] = 4;
        doorTriangles[38] = 12;

        doorTriangles[39] = 11;
        doorTriangles[40] = 3;
        doorTriangles[41] = 12;

        doorTriangles[42] = 4;
        doorTriangles[43] = 5;
        doorTriangles[44] = 13;

        doorTriangles[45] = 12;
        doorTriangles[46] = 4;
        doorTriangles[47] = 13;

        doorTriangles[48] = 5;
        doorTriangles[49] = 6;
        doorTriangles[50] = 14;

        doorTriangles[51] = 13;
        doorTriangles[52] = 5;
        doorTriangles[53] = 14;

        doorTriangles[54] = 6;
        doorTriangles[55] = 7;
        doorTriangles[56] = 15;

        doorTriangles[57] = 14;
        doorTriangles[58] = 6;
        doorTriangles[59] = 15;

        doorTriangles[60] = 7;
        doorTriangles[61] = 8;
        doorTriangles[62] = 16;

        doorTriangles[63] = 15;
        doorTriangles[64] = 7;
        doorTriangles[65] = 16;

        doorTriangles[66] = 8;
        doorTriangles[67] = 1;
        doorTriangles[68] = 9;

        doorTriangles[69] = 16;
        doorTriangles[70] = 8;
        doorTriangles[71] = 9;

        // From here the same pattern joins ring 9 to 16 with ring 17 to 24, each index 8 higher
        // than in the block above.
        doorTriangles[72] = 9;
        doorTriangles[73] = 10;
        doorTriangles[74] = 18;

        doorTriangles[75] = 17;
        doorTriangles[76] = 9;
        doorTriangles[77] = 18;

        doorTriangles[78] = 10;
        doorTriangles[79] = 11;
        doorTriangles[80] = 19;

        doorTriangles[81] = 18;
        doorTriangles[82] = 10;
        doorTriangles[83] = 19;

        doorTriangles[84] = 11;
        doorTriangles[85] = 12;
        doorTriangles[86] = 20;

        doorTriangles[87] = 19;
        doorTriangles[88] = 11;
        doorTriangles[89] = 20;

        doorTriangles[90] = 12;
        doorTriangles[91] = 13;
        doorTriangles[92] = 21;

        doorTriangles[93] = 20;
        doorTriangles[94] = 12;
        doorTriangles[95] = 21;

        doorTriangles[96] = 13;
        doorTriangles[97] = 14;
        doorTriangles[98] = 22;

        doorTriangles[99] = 21;
        doorTriangles[100] = 13;
        doorTriangles[101] = 22;

        doorTriangles[102] = 14;
        doorTriangles[103] = 15;
        doorTriangles[104] = 23;

        doorTriangles[105] = 22;
        doorTriangles[106] = 14;
        doorTriangles[107] = 23;

        doorTriangles[108] = 15;
        doorTriangles[109] = 16;
        doorTriangles[110] = 24;

        doorTriangles[111] = 23;
        doorTriangles[112] = 15;
        doorTriangles[113] = 24;

        doorTriangles[114] = 16;
        doorTriangles[115] = 9;
        doorTriangles[116] = 17;

        doorTriangles[117] = 24;
        doorTriangles[118] = 16;
        doorTriangles[119] = 17;

        #region Fill Mesh
        // The base and layer1 meshes each stack their two bands into one vertex array, band 2
        // after band 1. Band 2's triangle indices are therefore shifted by baseRing.Length in the
        // copy loop below.
        Vector3[] baseVert = new Vector3[baseRing.Length * 2];
        Vector2[] baseUV = new Vector2[baseRing.Length * 2];
        int[] baseTri = new int[baseTriangles.Length * 2];
        Vector3[] layer1Vert = new Vector3[baseRing.Length * 2];
        Vector2[] layer1UV = new Vector2[baseRing.Length * 2];
        int[] layer1Tri = new int[baseTriangles.Length * 2];
        Vector3[] gridVert = new Vector3[grid.Length];
        Vector2[] gridUV = new Vector2[gridUVs.Length];
        int[] gridTri = new int[gridTriangles.Length];

        for (int i = 0; i < baseRing.Length; i++)
        {
            baseVert[i] = baseRing[i];
            baseVert[i + baseRing.Length] = baseRing2[i];
            layer1Vert[i] = layer1Ring[i];
            layer1Vert[i + layer1Ring.Length] = layer1Ring2[i];
            baseUV[i] = baseRingUV[i];
            baseUV[i + baseRingUV.Length] = baseRing2UV[i];
            layer1UV[i] = layer1RingUV[i];
            layer1UV[i + layer1RingUV.Length] = layer1Ring2UV[i];
        }
        for (int i = 0; i < grid.GetLength(1); i++)
        {
            for (int iW = 0; iW < grid.GetLength(0); iW++)
            {
                // Row-major flattening with stride grid.GetLength(0), the same stride the
                // gridTriangles indices assumed.
                gridVert[i * grid.GetLength(0) + iW] = grid[iW, i];
                gridUV[i * gridUVs.GetLength(0) + iW] = gridUVs[iW, i];
            }
        }
        for (int i = 0; i < baseTriangles.Length; i++)
        {
            baseTri[i] = baseTriangles[i];
            baseTri[i + baseTriangles.Length] = baseTriangles2[i] + baseRing.Length;
            layer1Tri[i] = layer1Triangles[i];
            layer1Tri[i + layer1Triangles.Length] = layer1Triangles2[i] + layer1Ring.Length;
        }
        for (int i = 0; i < gridTriangles.GetLength(1); i++)
        {
            for (int iW = 0; iW < gridTriangles.GetLength(0); iW++)
            {
                // The rows of gridTriangles are laid end to end, row 0 first, giving 6*(w-1)
                // indices per row.
                gridTri[i * gridTriangles.GetLength(0) + iW] = gridTriangles[iW, i];
            }
        }
        #endregion

        baseMesh.vertices = baseVert;
        baseMesh.uv = baseUV;
        baseMesh.triangles = baseTri;
        layer1Mesh.vertices = layer1Vert;
        layer1Mesh.uv = layer1UV;
        layer1Mesh.triangles = layer1Tri;
        // Layer2 is a single band, so its interleaved ring and triangle arrays go into the mesh
        // directly without stacking.
        layer2Mesh.vertices = layer2Ring;
        layer2Mesh.uv = layer2RingUV;
        layer2Mesh.triangles = layer2Triangles;
        backgroundMesh.vertices = doorVertices;
        backgroundMesh.uv = doorUVs;
        backgroundMesh.triangles = doorTriangles;

        #region Door
        vesicleDoorMeshA.vertices = doorARing;
        vesicleDoorMeshA.uv = doorARingUV;
        vesicleDoorMeshA.triangles = doorATriangles;
        vesicleDoorMeshB.vertices = doorBRing;
        vesicleDoorMeshB.uv = doorBRingUV;
        vesicleDoorMeshB.triangles = doorBTriangles;
        vesicleDoorBaseMesh.vertices = gridVert;
        vesicleDoorBaseMesh.uv = gridUV;
        vesicleDoorBaseMesh.triangles = gridTri;
        membraneDoorMeshA.vertices = doorARing;
        membraneDoorMeshA.uv = doorARingUV;
        membraneDoorMeshA.triangles = doorATriangles;
        membraneDoorMeshB.vertices = doorBRing;
        membraneDoorMeshB.uv = doorBRingUV;
        membraneDoorMeshB.triangles = doorBTriangles;
        membraneDoorBaseMesh.vertices = gridVert;
        membraneDoorBaseMesh.uv = gridUV;
        membraneDoorBaseMesh.triangles = gridTri;
        #endregion

        base_obj.AddComponent<MeshFilter>().mesh = baseMesh;
        layer1_obj.AddComponent<MeshFilter>().mesh = layer1Mesh;
        layer2_obj.AddComponent<MeshFilter>().mesh = layer2Mesh;
        layer3_obj.AddComponent<MeshFilter>().mesh = backgroundMesh;
        // A chained assignment passes on the assigned value, so doors 1 and 3 receive the same
        // vesicleDoorMeshA instance and doors 2 and 4 share vesicleDoorMeshB. The MembraneDoor
        // group uses its own Mesh objects, filled from the same arrays.
        door3_obj.AddComponent<MeshFilter>().mesh = door1_obj.AddComponent<MeshFilter>().mesh = vesicleDoorMeshA;
        door4_obj.AddComponent<MeshFilter>().mesh = door2_obj.AddComponent<MeshFilter>().mesh = vesicleDoorMeshB;
        doorBase_obj.AddComponent<MeshFilter>().mesh = vesicleDoorBaseMesh;
        door3_obj2.AddComponent<MeshFilter>().mesh = door1_obj2.AddComponent<MeshFilter>().mesh = membraneDoorMeshA;
        door4_obj2.AddComponent<MeshFilter>().mesh = door2_obj2.AddComponent<MeshFilter>().mesh = membraneDoorMeshB;
        doorBase_obj2.AddComponent<MeshFilter>().mesh = membraneDoorBaseMesh;

        // The collider is given the base mesh, the root transform, the vesicle and the root's
        // name; none of the layer, background or door meshes are passed to it.
        retVal.steeringCollider = new Behaviors.Steering.SteeringMeshCollider(ref baseMesh, base_obj.transform, retVal, base_obj.name, true);
        return retVal;
    }

    /// <summary>
    /// Creates a membrane as one mesh along a polynomial fitted to pts. Centre points are walked
    /// along the curve 0.25 apart, starting at pts[0], and each is copied into four arrays. Two of
    /// those copies are pushed 0.2 to opposite sides along the curve's normal, giving two bands,
    /// one on each side of the centre line, stacked into a single mesh. Vertex groups are recorded
    /// at the magnet spacing. Magnets are then placed along the same curve, and the mesh goes into
    /// the steering collider.
    /// </summary>
    private Membrane CreateMembraneMesh(Transform parent, Vector2[] pts, bool flipped)
    {
        #region Base
        GameObject base_obj = new GameObject("Membrane");
        base_obj.transform.parent = parent;

        Membrane retVal = base_obj.AddComponent<Membrane>();
        retVal.flipInsideNormal = flipped;
        base_obj.AddComponent<MeshRenderer>().material = (Material)Resources.Load("Simulation/Materials/MembraneLayer1");

        Mesh newMesh = new Mesh();
        base_obj.layer = LayerMask.NameToLayer("membraneSim");

        // The fit decides both the axis, through xDirection, and the coefficients used for every
        // position and slope below.
        retVal.coEffs = AdvancedMath.SolvePolynomial(pts);

        // The number of whole 2-unit sections along the curve; it sizes the group arrays, which
        // get one extra slot. The vertex count is four per unit of length, rounded up, plus one. A
        // curve 10 long gives length 5, 41 vertices and group arrays of 6.
        float length = AdvancedMath.GetLineLengthDirvAprox(pts, retVal.coEffs, 0.01f) / transSpaceHeight;
        length = Mathf.Floor(length);

        Vector3[] layer1Vert = new Vector3[Mathf.CeilToInt(AdvancedMath.GetLineLengthDirvAprox(pts, retVal.coEffs, 0.01f) / (transSpaceHeight/8))+1];
        Vector3[] layer3Vert = new Vector3[layer1Vert.Length];
        Vector3[] doorVert = new Vector3[layer1Vert.Length];
        Vector3[] doorgridVert = new Vector3[layer1Vert.Length];
        Vector2[] layer1UV = new Vector2[layer1Vert.Length];
        Vector2[] layer3UV = new Vector2[layer1Vert.Length];
        Vector2[] doorUV = new Vector2[layer1Vert.Length];
        Vector2[] doorgridUV = new Vector2[layer1Vert.Length];
        int[] layer1Tri = new int[layer1Vert.Length * 2 * 3];
        int[] layer3Tri = new int[layer1Tri.Length];
        Vector3[] ringVert = new Vector3[(layer1Vert.Length) * 2];
        Vector3[] ring2Vert = new Vector3[ringVert.Length];
        Vector2[] ringUV = new Vector2[ringVert.Length];
        Vector2[] ring2UV = new Vector2[ringVert.Length];
        Vector3[] nodeVert = new Vector3[ringVert.Length * 2];
        Vector2[] nodeUV = new Vector2[nodeVert.Length];
        int[] nodeTri = new int[layer1Tri.Length * 2];
        int[][] layer1Tree = new int[(int)length + 1][];
        int[][] layer3Tree = new int[(int)length + 1][];

        List<int> layer1Tri_list = new List<int>();
        List<int> layer3Tri_list = new List<int>();
        #endregion

        // Without xDirection the curve is x = f(y). The slope is read at a point's y, and the unit
        // offset (cos a, sin a), with a = -atan(slope), is perpendicular to the tangent (slope,
        // 1). In this branch layer3Vert and doorVert stay on the centre line, while layer1Vert
        // moves 0.2 to one side and doorgridVert 0.2 to the other.
        if (!retVal.coEffs.xDirection)
        {
            float distance = (transSpaceHeight/8);

            float angle = -Mathf.Atan(AdvancedMath.GetPolynomialValue(pts[0].y, AdvancedMath.GetDeriviative(retVal.coEffs)));
            doorgridVert[0] = doorVert[0] = layer3Vert[0] = layer1Vert[0] = (Vector3)pts[0];
            layer1Vert[0] += new Vector3(-0.2f * Mathf.Cos(angle), -0.2f * Mathf.Sin(angle), 0);
            doorgridVert[0] += new Vector3(0.2f * Mathf.Cos(angle), 0.2f * Mathf.Sin(angle), 0);
            layer1UV[0] = new Vector2(0, 0);
            layer3UV[0] = new Vector2(1, 0);
            doorUV[0] = new Vector2(1, 0);
            doorgridUV[0] = new Vector2(0, 0);
            int j = -1;
            for (int i = 0; i < layer1Vert.Length; i++)
            {
                // 0.25 and 2 are exact in binary, so i*distance equals (j+1)*2 exactly at every
                // eighth vertex. i = 0 only opens group 0, i = 8 stores vertices 1 to 7 as group
                // 0, and i = 16 stores 9 to 15 as group 1. A group is stored only when a boundary
                // closes it. For a 10-long curve, boundaries at 0 to 40 fill groups 0 to 4, and
                // slot 5 stays null.
                if (i * distance != (j + 1) * transSpaceHeight)
                {
                    layer1Tri_list.Add(i * 2);
                    layer1Tri_list.Add(i * 2 + 1);
                    layer3Tri_list.Add(i * 2 + layer1Vert.Length * 2);
                    layer3Tri_list.Add(i * 2 + layer1Vert.Length * 2 + 1);
                }
                else
                {
                    if (j != -1)
                    {
                        layer1Tree[j] = layer1Tri_list.ToArray();
                        layer3Tree[j] = layer3Tri_list.ToArray();
                    }
                    layer1Tri_list.Clear();
                    layer3Tri_list.Clear();
                    j++;
                }

                // Each centre point is found 0.25 along the curve from the previous centre. It is
                // read from layer3Vert because that array keeps the unshifted point in this
                // branch.
                if (i != 0)
                    doorgridVert[i] = doorVert[i] = layer3Vert[i] = layer1Vert[i] = (Vector3)AdvancedMath.GetPosOnLineFromLength((Vector2)layer3Vert[i - 1], retVal.coEffs, distance, 0.01f);
                else
                    doorgridVert[0] = doorVert[0] = layer3Vert[0] = layer1Vert[0] = (Vector3)pts[0];

                // The slope is taken at layer1Vert[i].y, which still holds the centre point here
                // because the offset is added only on the next line.
                angle = -Mathf.Atan(AdvancedMath.GetPolynomialValue(layer1Vert[i].y, AdvancedMath.GetDeriviative(retVal.coEffs)));

                layer1Vert[i] += new Vector3(-0.2f * Mathf.Cos(angle), -0.2f * Mathf.Sin(angle), 0);
                doorgridVert[i] += new Vector3(0.2f * Mathf.Cos(angle), 0.2f * Mathf.Sin(angle), 0);

                // u is 0 on both outer edges and 1 on the centre line, so each band's texture
                // mirrors across the middle. v is the vertex index.
                layer1UV[i] = new Vector2(0, (float)i);
                layer3UV[i] = new Vector2(1, (float)i);
                doorUV[i] = new Vector2(1, (float)i);
                doorgridUV[i] = new Vector2(0, (float)i);
            }
        }
        else
        {
            // For y = f(x) the offset is (sin a, cos a), perpendicular to the tangent (1, slope).
            // The roles swap here: layer1Vert and doorgridVert stay on the centre line, layer3Vert
            // moves 0.2 to one side and doorVert 0.2 to the other. The UVs swap with them, so u is
            // still 1 on the centre line.
            float distance = (transSpaceHeight/8);

            float angle = -Mathf.Atan(AdvancedMath.GetPolynomialValue(pts[0].x, AdvancedMath.GetDeriviative(retVal.coEffs)));
            doorgridVert[0] = doorVert[0] = layer3Vert[0] = layer1Vert[0] = (Vector3)pts[0];
            layer3Vert[0] += new Vector3(-0.2f * Mathf.Sin(angle), -0.2f * Mathf.Cos(angle), 0);
            doorVert[0] += new Vector3(0.2f * Mathf.Sin(angle), 0.2f * Mathf.Cos(angle), 0);
            layer1UV[0] = new Vector2(1, 0);
            layer3UV[0] = new Vector2(0, 0);
            doorUV[0] = new Vector2(0, 0);
            doorgridUV[0] = new Vector2(1, 0);

            // This branch counts groups differently: j starts at 1 and i at 1. Vertex i joins the
            // open group once (i+1)*0.25 passes j*2, and the group is closed into slot j-1 when
            // (i+1)*0.25 equals (j+1)*2. Traced: vertices 1 to 7 join nothing, 8 to 14 form group
            // 0, closed at i = 15, and 16 to 22 form group 1, closed at i = 23.
            int j = 1;
            for (int i = 1; i < layer1Vert.Length; i++)
            {
                if ((i + 1) * distance == (j + 1) * transSpaceHeight)
                {
                    if (j != -1)
                    {
                        layer1Tree[j - 1] = layer1Tri_list.ToArray();
                        layer3Tree[j - 1] = layer3Tri_list.ToArray();
                    }
                    layer1Tri_list.Clear();
                    layer3Tri_list.Clear();
                    j++;
                }
                else if ((i + 1) * distance > j * transSpaceHeight)
                {
                    layer1Tri_list.Add(i * 2);
                    layer1Tri_list.Add(i * 2 + 1);
                    layer3Tri_list.Add(i * 2 + layer1Vert.Length * 2);
                    layer3Tri_list.Add(i * 2 + layer1Vert.Length * 2 + 1);
                }

                // Centres advance from layer1Vert[i-1], which holds the unshifted point in this
                // branch.
                doorgridVert[i] = doorVert[i] = layer3Vert[i] = layer1Vert[i] = (Vector3)AdvancedMath.GetPosOnLineFromLength((Vector2)layer1Vert[i - 1], retVal.coEffs, distance, 0.01f);

                angle = -Mathf.Atan(AdvancedMath.GetPolynomialValue(layer1Vert[i].x, AdvancedMath.GetDeriviative(retVal.coEffs)));

                layer3Vert[i] += new Vector3(-0.2f * Mathf.Sin(angle), -0.2f * Mathf.Cos(angle), 0);
                doorVert[i] += new Vector3(0.2f * Mathf.Sin(angle), 0.2f * Mathf.Cos(angle), 0);

                layer1UV[i] = new Vector2(1, (float)i);
                layer3UV[i] = new Vector2(0, (float)i);
                doorUV[i] = new Vector2(0, (float)i);
                doorgridUV[i] = new Vector2(1, (float)i);
            }
        }
        // Ring 1 interleaves layer1Vert and layer3Vert, and ring 2 interleaves doorVert and
        // doorgridVert. With the roles set above, each ring is one band running from a side edge
        // to the centre line, in either branch.
        for (int i = 0; i < layer1Vert.Length; i++)
        {
            ringVert[i * 2] = layer1Vert[i];
            ringVert[i * 2 + 1] = layer3Vert[i];
            ring2Vert[i * 2] = doorVert[i];
            ring2Vert[i * 2 + 1] = doorgridVert[i];
            ringUV[i * 2] = layer1UV[i];
            ringUV[i * 2 + 1] = layer3UV[i];
            ring2UV[i * 2] = doorUV[i];
            ring2UV[i * 2 + 1] = doorgridUV[i];

            if (i < layer1Vert.Length - 1)
            {
                // These are the same two triangles per step as on the vesicle layers. layer1Tri
                // has n*6 slots for n vertices but only (n-1)*6 are written, so its last six stay
                // 0.
                layer1Tri[i * 6 + 2] = i * 2;
                layer1Tri[i * 6 + 1] = i * 2 + 1;
                layer1Tri[i * 6] = (i + 1) * 2;

                layer1Tri[i * 6 + 3] = i * 2 + 1;
                layer1Tri[i * 6 + 4] = (i + 1) * 2;
                layer1Tri[i * 6 + 5] = (i + 1) * 2 + 1;

                layer3Tri[i * 6 + 2] = i * 2;
                layer3Tri[i * 6 + 1] = i * 2 + 1;
                layer3Tri[i * 6] = (i + 1) * 2;

                layer3Tri[i * 6 + 3] = i * 2 + 1;
                layer3Tri[i * 6 + 4] = (i + 1) * 2;
                layer3Tri[i * 6 + 5] = (i + 1) * 2 + 1;
            }
        }
        // The second band's vertices follow the first. That is why the layer3Tree indices and the
        // ring-2 triangles are offset by ringVert.Length, which is layer1Vert.Length*2.
        for (int i = 0; i < ringVert.Length; i++)
        {
            nodeVert[i] = ringVert[i];
            nodeVert[i + ringVert.Length] = ring2Vert[i];
            nodeUV[i] = ringUV[i];
            nodeUV[i + ringUV.Length] = ring2UV[i];
        }
        for (int i = 0; i < layer1Tri.Length; i++)
        {
            nodeTri[i] = layer1Tri[i];
            nodeTri[i + layer1Tri.Length] = layer3Tri[i] + ringVert.Length;
        }

        newMesh.vertices = nodeVert;
        newMesh.uv = nodeUV;
        newMesh.triangles = nodeTri;
        
        base_obj.AddComponent<MeshFilter>().mesh = newMesh;

        // vertexGroups[0] indexes ring 1, and vertexGroups[1] indexes the matching positions in
        // ring 2.
        retVal.vertexGroups[0] = layer1Tree;
        retVal.vertexGroups[1] = layer3Tree;

        // Magnets are placed on the same fitted curve. AssignRegions runs after this method
        // returns and reads them to set inside normals.
        PlaceMagnets(retVal, pts, retVal.coEffs, base_obj.transform);

        retVal.steeringCollider = new Behaviors.Steering.SteeringMeshCollider(ref newMesh, base_obj.transform, retVal, base_obj.name, true);
        return retVal;
    }

    /// <summary>
    /// Builds a membrane from phosoLipid prefab instances instead of a mesh. Pairs of instances are
    /// placed 0.2 to either side of the fitted curve every 0.1 of arc length and turned 180 degrees
    /// apart, and then magnets are placed as for the mesh membrane. Each walk starts at pts[0] and
    /// continues while the stepped coordinate stays below the last point's. That coordinate is y
    /// for x = f(y) and x otherwise, and it has to grow from the first point to the last, or no
    /// instances are made.
    /// </summary>
    private Membrane CreateMembrane(Transform parent, Vector2[] pts, bool flipped)
    {
        #region Base
        GameObject base_obj = new GameObject("Membrane");
        base_obj.transform.parent = parent;
        Membrane retVal = base_obj.AddComponent<Membrane>();

        retVal.flipInsideNormal = flipped;
        base_obj.layer = LayerMask.NameToLayer("membraneSim");

        retVal.coEffs = AdvancedMath.SolvePolynomial(pts);

        if(float.IsNegativeInfinity(retVal.coEffs.coEffs[0]))
        {
            retVal.coEffs = AdvancedMath.SolvePolynomial(pts);
        }
        #endregion

        //Vertical
        if (!retVal.coEffs.xDirection)
        {
            float angle;
            float distance = 0.1f;

            float extra;
            float yPos;
            float xPos;

            extra = pts[0].y - AdvancedMath.GetPosOnLineFromLength(pts[0], retVal.coEffs, distance, -0.01f).y;
            yPos = AdvancedMath.GetPosOnLineFromLength(pts[0], retVal.coEffs, distance, 0.01f).y;

            // Each pass reads x and the slope at yPos, places the pair, and then moves yPos to the
            // y of the point 0.1 further along the curve.
            while (yPos < pts[pts.Length - 1].y)
            {
                GameObject h1 = (GameObject)Object.Instantiate(Resources.Load("Simulation/Prefabs/phosoLipid"));
                h1.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                h1.transform.parent = base_obj.transform;

                GameObject h2 = (GameObject)Object.Instantiate(Resources.Load("Simulation/Prefabs/phosoLipid"));
                h2.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                h2.transform.parent = base_obj.transform;

                xPos = AdvancedMath.GetPolynomialValue(yPos, retVal.coEffs);
                float modY = AdvancedMath.GetPolynomialValue(yPos, AdvancedMath.GetDeriviative(retVal.coEffs));
                angle = -Mathf.Atan(modY);

                // After the 180-degree turn about y, h1 turns 180 - angle degrees about z and h2
                // turns -angle degrees, so the two face opposite ways across the curve.
                h1.transform.position = new Vector3(xPos + -0.2f * Mathf.Cos(angle), yPos + -0.2f * Mathf.Sin(angle), 0);
                h1.transform.Rotate(new Vector3(0, 180, 180 - angle * (180 / Mathf.PI)));
                h2.transform.position = new Vector3(xPos + 0.2f * Mathf.Cos(angle), yPos + 0.2f * Mathf.Sin(angle), 0);
                h2.transform.Rotate(new Vector3(0, 180, -angle * (180 / Mathf.PI)));

                extra = AdvancedMath.GetPosOnLineFromLength(new Vector2(xPos, yPos), retVal.coEffs, distance, 0.01f).y - yPos;
                yPos += extra;
            }
        }
        else if (pts[0].y > pts[pts.Length - 1].y)
        {
            float angle;
            float distance = 0.1f;
            
            float extra;
            float yPos;
            float xPos;

            extra = pts[0].x - AdvancedMath.GetPosOnLineFromLength(pts[0], retVal.coEffs, distance, -0.01f).x;
            xPos = AdvancedMath.GetPosOnLineFromLength(pts[0], retVal.coEffs, distance, 0.01f).x;

            // The same walk, stepped in x, for a y = f(x) curve whose last point is lower than its
            // first. Positions here are set in world space.
            while(xPos < pts[pts.Length - 1].x)
            {
                GameObject h1 = (GameObject)Object.Instantiate(Resources.Load("Simulation/Prefabs/phosoLipid"));
                h1.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                h1.transform.parent = base_obj.transform;

                GameObject h2 = (GameObject)Object.Instantiate(Resources.Load("Simulation/Prefabs/phosoLipid"));
                h2.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                h2.transform.parent = base_obj.transform;

                yPos = AdvancedMath.GetPolynomialValue(xPos, retVal.coEffs);
                float modY = AdvancedMath.GetPolynomialValue(xPos, AdvancedMath.GetDeriviative(retVal.coEffs));
                angle = -Mathf.Atan(modY);

                h1.transform.position = new Vector3(xPos + -0.2f * Mathf.Sin(angle), yPos + -0.2f * Mathf.Cos(angle), 0);
                h1.transform.Rotate(new Vector3(0, 180, angle * (180/Mathf.PI) + 90));
                h2.transform.position = new Vector3(xPos + 0.2f * Mathf.Sin(angle), yPos + 0.2f * Mathf.Cos(angle), 0);
                h2.transform.Rotate(new Vector3(0, 180, angle * (180 / Mathf.PI) - 90));

                extra = AdvancedMath.GetPosOnLineFromLength(new Vector2(xPos, yPos), retVal.coEffs, distance, 0.01f).x - xPos;
                xPos += extra;
            }
        }
        else
        {
            float angle;
            float distance = 0.1f;
            
            float extra;
            float yPos;
            float xPos;

            extra = pts[0].x - AdvancedMath.GetPosOnLineFromLength(pts[0], retVal.coEffs, distance, -0.01f).x;
            xPos = AdvancedMath.GetPosOnLineFromLength(pts[0], retVal.coEffs, distance, 0.01f).x;

            while (xPos < pts[pts.Length - 1].x)
            {
                GameObject h1 = (GameObject)Object.Instantiate(Resources.Load("Simulation/Prefabs/phosoLipid"));
                h1.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                h1.transform.parent = base_obj.transform;

                GameObject h2 = (GameObject)Object.Instantiate(Resources.Load("Simulation/Prefabs/phosoLipid"));
                h2.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                h2.transform.parent = base_obj.transform;

                yPos = AdvancedMath.GetPolynomialValue(xPos, retVal.coEffs);
                float modY = AdvancedMath.GetPolynomialValue(xPos, AdvancedMath.GetDeriviative(retVal.coEffs));
                angle = -Mathf.Atan(modY);

                // This branch sets localPosition, so the points are taken in base_obj's space,
                // where the two branches above set world positions.
                h1.transform.localPosition = new Vector3(xPos + -0.2f * Mathf.Sin(angle), yPos + -0.2f * Mathf.Cos(angle), 0);
                h1.transform.Rotate(new Vector3(0, 180, angle * (180 / Mathf.PI) + 90));
                h2.transform.localPosition = new Vector3(xPos + 0.2f * Mathf.Sin(angle), yPos + 0.2f * Mathf.Cos(angle), 0);
                h2.transform.Rotate(new Vector3(0, 180, angle * (180 / Mathf.PI) - 90));

                extra = AdvancedMath.GetPosOnLineFromLength(new Vector2(xPos, yPos), retVal.coEffs, distance, 0.01f).x - xPos;
                xPos += extra;
            }
        }

        PlaceMagnets(retVal, pts, retVal.coEffs, base_obj.transform);
        return retVal;
    }

    /// <summary>
    /// Places MagnetGizmo objects every transSpaceHeight of arc length along the fitted curve, in
    /// the parent's local space. The first magnet is 2 units from pts[0] and each next one 2 units
    /// past the previous, giving floor(length/2) magnets but never fewer than one. A 10-long curve
    /// gets 5 magnets, at arc 2, 4, 6, 8 and 10. Each magnet's z rotation is the slope angle at its
    /// x, in degrees, with 90 subtracted or added.
    /// </summary>
    private void PlaceMagnets(Membrane mem, Vector2[] pts, AdvancedMath.CoEffs coEffs, Transform parent)
    {
        List<Transform> magnetPos = new List<Transform>();
        List<MagnetGizmo> gizmos = new List<MagnetGizmo>();
        float length = AdvancedMath.GetLineLengthDirvAprox(pts, coEffs, 0.01f) / transSpaceHeight;
        length = Mathf.Floor(length);

        GameObject newMag = new GameObject("transporterMagnet_" + 0);
        newMag.AddComponent<MagnetGizmo>();
        newMag.transform.parent = parent;

        Vector2 pos = AdvancedMath.GetPosOnLineFromLength(pts[0], coEffs, transSpaceHeight, 0.01);
        newMag.transform.localPosition = (Vector3)pos;
        newMag.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan(AdvancedMath.GetPolynomialValue(pos.x, AdvancedMath.GetDeriviative(coEffs))) * (180 / Mathf.PI) - 90);

        magnetPos.Add(newMag.transform);
        gizmos.Add(newMag.GetComponent<MagnetGizmo>());

        // When the curve's last point is lower than its first, the magnets after the first get +90
        // added to their slope angle; otherwise they get -90.
        if (pts[0].y > pts[pts.Length - 1].y)
        {
            for (int i = 1; i < (int)length; i++)
            {
                newMag = new GameObject("transporterMagnet_" + (i));
                newMag.AddComponent<MagnetGizmo>();
                newMag.transform.parent = parent;

                // Stepping from the previous magnet's localPosition measures each gap along the
                // curve from the last magnet rather than from pts[0].
                pos = AdvancedMath.GetPosOnLineFromLength((Vector2)magnetPos[i - 1].localPosition, coEffs, transSpaceHeight, 0.01);
                newMag.transform.localPosition = (Vector3)pos;
                newMag.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan(AdvancedMath.GetPolynomialValue(pos.x, AdvancedMath.GetDeriviative(coEffs))) * (180 / Mathf.PI) + 90);
                magnetPos.Add(newMag.transform);
                gizmos.Add(newMag.GetComponent<MagnetGizmo>());
            }
        }
        else
        {
            for (int i = 1; i < (int)length; i++)
            {
                newMag = new GameObject("transporterMagnet_" + (i));
                newMag.AddComponent<MagnetGizmo>();
                newMag.transform.parent = parent;

                pos = AdvancedMath.GetPosOnLineFromLength((Vector2)magnetPos[i - 1].localPosition, coEffs, transSpaceHeight, 0.01);
                newMag.transform.localPosition = (Vector3)pos;
                newMag.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan(AdvancedMath.GetPolynomialValue(pos.x, AdvancedMath.GetDeriviative(coEffs))) * (180 / Mathf.PI) - 90);

                magnetPos.Add(newMag.transform);
                gizmos.Add(newMag.GetComponent<MagnetGizmo>());
            }
        }

        // AssignRegions iterates these arrays, using magnetGizmos for its loop and magnetPositions
        // for the slope lookup.
        mem.magnetPositions = magnetPos.ToArray();
        mem.magnetGizmos = gizmos.ToArray();
    }

    /// <summary>
    /// The circle form of the method above, with the same spacing as the magnet loop in
    /// CreateVesicleMesh: floor(circumference/2) magnets, 2π/ls apart, each rotated to its angle in
    /// degrees minus 180. Radius 3 gives 9 magnets named transporterMagnet_0 to
    /// transporterMagnet_8, 40 degrees apart. The loop counts from 1 to ls and uses i-1, so the
    /// first magnet sits at angle 0.
    /// </summary>
    private void PlaceMagnets(Membrane mem, float radius, Transform parent)
    {
        List<Transform> magnetPos = new List<Transform>();
        List<MagnetGizmo> gizmos = new List<MagnetGizmo>();
        float circumfrence = radius * Mathf.PI * 2;
        float ls = circumfrence / transSpaceHeight;
        ls = Mathf.Floor(ls);
        float sectionArc = circumfrence / ls;
        float angle = sectionArc / radius;

        
        for (int i = 1; i <= ls; i++)
        {
            GameObject newMag = new GameObject("transporterMagnet_" + (i-1));
            newMag.AddComponent<MagnetGizmo>();
            newMag.transform.parent = parent;
            newMag.transform.localPosition = new Vector3(Mathf.Cos(angle * (i-1)) * radius, Mathf.Sin(angle * (i-1)) * radius, 0);
            newMag.transform.localRotation = Quaternion.Euler(0, 0, (angle * (i-1) * (180 / Mathf.PI)) - 180);
            magnetPos.Add(newMag.transform);
            gizmos.Add(newMag.GetComponent<MagnetGizmo>());
        }

        mem.magnetPositions = magnetPos.ToArray();
        mem.magnetGizmos = gizmos.ToArray();
    }

    /// <summary>
    /// Returns a new dictionary holding a's entries, but the lists inside are the lists of a and b
    /// themselves. Molecules of b under a key that a also has are appended to a's list object, and
    /// keys found only in b share b's list.
    /// </summary>
    private Dictionary<ParticleFactory.ParticleEnum, List<STMolecule>> MergeParticlesEnum(Dictionary<ParticleFactory.ParticleEnum, List<STMolecule>> a,
        Dictionary<ParticleFactory.ParticleEnum, List<STMolecule>> b)
    {
        Dictionary<ParticleFactory.ParticleEnum, List<STMolecule>> retVal = new Dictionary<ParticleFactory.ParticleEnum, List<STMolecule>>();
        foreach (KeyValuePair<ParticleFactory.ParticleEnum, List<STMolecule>> kvp in a)
        {
            retVal.Add(kvp.Key, kvp.Value);
        }
        foreach (KeyValuePair<ParticleFactory.ParticleEnum, List<STMolecule>> kvp in b)
        {
            if (retVal.ContainsKey(kvp.Key))
            {
                for (int i = 0; i < kvp.Value.Count; i++)
                    retVal[kvp.Key].Add(kvp.Value[i]);
            }
            else
            {
                retVal.Add(kvp.Key, kvp.Value);
            }
        }
        return retVal;
    }

    /// <summary>
    /// Each molecule of b is added to a through addParticle, and b's lists are emptied.
    /// </summary>
    private void MergeParticlesEnum(Region a, Region b)
    {
        // Each list is cleared only after its loop has read every molecule, so the index walk is
        // not disturbed. The keys stay in b.particlesEnum with empty lists.
        foreach (KeyValuePair<ParticleFactory.ParticleEnum, List<STMolecule>> kvp in b.particlesEnum)
        {
            for (int i = 0; i < kvp.Value.Count; i++)
                a.addParticle(kvp.Value[i]);
            kvp.Value.Clear();
        }
    }

    /// <summary>
    /// Builds a new dictionary with a's counts, then adds b's per key; neither input is changed.
    /// With a holding K:2 and b holding K:3 and L:1, the result is K:5, L:1.
    /// </summary>
    private Dictionary<ParticleFactory.ParticleEnum, int> MergeGoals(Dictionary<ParticleFactory.ParticleEnum, int> a,
        Dictionary<ParticleFactory.ParticleEnum, int> b)
    {
        Dictionary<ParticleFactory.ParticleEnum, int> retVal = new Dictionary<ParticleFactory.ParticleEnum, int>();
        foreach (KeyValuePair<ParticleFactory.ParticleEnum, int> kvp in a)
        {
            retVal.Add(kvp.Key, kvp.Value);
        }
        foreach (KeyValuePair<ParticleFactory.ParticleEnum, int> kvp in b)
        {
            if (retVal.ContainsKey(kvp.Key))
            {
                retVal[kvp.Key] += kvp.Value;
            }
            else
            {
                retVal.Add(kvp.Key, kvp.Value);
            }
        }
        return retVal;
    }

    /// <summary>
    /// Concatenation, a's entries first and then b's. The same Mitochondria objects are kept, and
    /// duplicates are not removed.
    /// </summary>
    private List<Mitochondria> MergeMitocondria(List<Mitochondria> a, List<Mitochondria> b)
    {
        List<Mitochondria> retVal = new List<Mitochondria>();
        foreach (Mitochondria m in a)
        {
            retVal.Add(m);
        }
        foreach (Mitochondria m in b)
        {
            retVal.Add(m);
        }
        return retVal;
    }

    /// <summary>
    /// The same concatenation for spawn points, a before b, duplicates kept.
    /// </summary>
    private List<Vector3> MergeSpawnPoints(List<Vector3> a, List<Vector3> b)
    {
        List<Vector3> retval = new List<Vector3>();
        foreach (Vector3 s in a)
        {
            retval.Add(s);
        }
        foreach (Vector3 s in b)
        {
            retval.Add(s);
        }
        return retval;
    }

    /// <summary>
    /// Concatenates only the outer lists. Each inner list is the same object as in a or b, so later
    /// edits to it show through both.
    /// </summary>
    private List<List<Vector3>> MergeSpawnGroups(List<List<Vector3>> a, List<List<Vector3>> b)
    {
        List<List<Vector3>> retval = new List<List<Vector3>>();
        foreach (List<Vector3> l in a)
        {
            retval.Add(l);
        }
        foreach (List<Vector3> l in b)
        {
            retval.Add(l);
        }
        return retval;
    }

    #region Front end manipulations
    /// <summary>
    /// Turns on ion detection on both SNARE components of every vesicle in vesicles. Membranes made
    /// by the point overload are not in that list and are not touched.
    /// </summary>
    public void EnableAllSnares()
    {
        for (int i = 0; i < vesicles.Count; i++)
        {
            vesicles[i].vSNARE_AComp.detectIonsEnabled = true;
            vesicles[i].vSNARE_BComp.detectIonsEnabled = true;
        }
    }
    /// <summary>
    /// The counterpart of EnableAllSnares, over the same vesicles.
    /// </summary>
    public void DisableAllSnares()
    {
        for (int i = 0; i < vesicles.Count; i++)
        {
            vesicles[i].vSNARE_AComp.detectIonsEnabled = false;
            vesicles[i].vSNARE_BComp.detectIonsEnabled = false;
        }
    }
    #endregion

    #region Front End Manipulations
    /// <summary>
    /// Sets pullLigands on every STNaLigandChannel and STClLigandChannel found on the membrane's
    /// occupied transporter slots. A slot with both components gets both set, and a slot with
    /// neither is skipped.
    /// </summary>
    public void EnableAllLigandsOnMembrane(Membrane membrane)
    {
        for (int i = 0; i < membrane.transportersInPositions.Length; i++)
        {
            if (membrane.transportersInPositions[i] != null)
                if (membrane.transportersInPositions[i] != null)
                {
                    nalg = membrane.transportersInPositions[i].GetComponent<STNaLigandChannel>();
                    if(nalg != null)
                    {
                        nalg.pullLigands = true;
                    }
                    cllg = membrane.transportersInPositions[i].GetComponent<STClLigandChannel>();
                    if(cllg != null)
                    {
                        cllg.pullLigands = true;
                    }
                }
        }
    }

    /// <summary>
    /// The counterpart of EnableAllLigandsOnMembrane, over the same occupied slots.
    /// </summary>
    public void DisableAllLigandsOnMembrane(Membrane membrane)
    {
        for (int i = 0; i < membrane.transportersInPositions.Length; i++)
        {
            if (membrane.transportersInPositions[i] != null)
            {
                nalg = membrane.transportersInPositions[i].GetComponent<STNaLigandChannel>();
                if (nalg != null)
                {
                    nalg.pullLigands = false;
                }
                cllg = membrane.transportersInPositions[i].GetComponent<STClLigandChannel>();
                if (cllg != null)
                {
                    cllg.pullLigands = false;
                }
            }
        }
    }

    /// <summary>
    /// Sets forceOpen on every STNaVGChannel found in the membrane's occupied slots; slots without
    /// one are skipped.
    /// </summary>
    public void ForceOpenAllVGNaOnMembrane(Membrane membrane)
    {
        for (int i = 0; i < membrane.transportersInPositions.Length; i++)
        {
            if(membrane.transportersInPositions[i] != null)
            {
                vgNa = membrane.transportersInPositions[i].GetComponent<STNaVGChannel>();
                if(vgNa != null)
                {
                    vgNa.forceOpen = true;
                }
            }
        }
    }

    public void DisableForceOpenAllVGNaOnMembrane(Membrane membrane)
    {
        for (int i = 0; i < membrane.transportersInPositions.Length; i++)
        {
            if (membrane.transportersInPositions[i] != null)
            {
                vgNa = membrane.transportersInPositions[i].GetComponent<STNaVGChannel>();
                if (vgNa != null)
                {
                    vgNa.forceOpen = false;
                }
            }
        }
    }

    /// <summary>
    /// Turns on both PullLigands and detectLigands on each AchEsterase in the membrane's occupied
    /// slots. DisableAllAchEst clears both again.
    /// </summary>
    public void EnableAllAchEst(Membrane membrane)
    {
        for (int i = 0; i < membrane.transportersInPositions.Length; i++)
        {
            if (membrane.transportersInPositions[i] != null)
                if (membrane.transportersInPositions[i] != null)
                {
                    est = membrane.transportersInPositions[i].GetComponent<AchEsterase>();
                    if(est != null)
                    {
                        est.PullLigands = true;
                        est.detectLigands = true;
                    }
                }
        }
    }

    public void DisableAllAchEst(Membrane membrane)
    {
        for (int i = 0; i < membrane.transportersInPositions.Length; i++)
        {
            if (membrane.transportersInPositions[i] != null)
                if (membrane.transportersInPositions[i] != null)
                {
                    est = membrane.transportersInPositions[i].GetComponent<AchEsterase>();
                    if (est != null)
                    {
                        est.PullLigands = false;
                        est.detectLigands = false;
                    }
                }
        }
    }


    /// <summary>
    /// Sets PullParticles on every STCaATPase found in the membrane's occupied slots; the Disable
    /// counterpart below clears it.
    /// </summary>
    public void EnablePullOnAllCaATPaseOnMembrane(Membrane membrane)
    {
        for (int i = 0; i < membrane.transportersInPositions.Length; i++)
        {
            if (membrane.transportersInPositions[i] != null)
                if (membrane.transportersInPositions[i] != null)
                {
                    CaATP = membrane.transportersInPositions[i].GetComponent<STCaATPase>();
                    if (CaATP != null)
                    {
                        CaATP.PullParticles = true;
                    }
                }
        }
    }

    public void DisablePullOnAllCaATPaseOnMembrane(Membrane membrane)
    {
        for (int i = 0; i < membrane.transportersInPositions.Length; i++)
        {
            if (membrane.transportersInPositions[i] != null)
                if (membrane.transportersInPositions[i] != null)
                {
                    CaATP = membrane.transportersInPositions[i].GetComponent<STCaATPase>();
                    if (CaATP != null)
                    {
                        CaATP.PullParticles = false;
                    }
                }
        }
    }

    /// <summary>
    /// Sets only detectLigands to the given value, leaving PullLigands as EnableAllAchEst or
    /// DisableAllAchEst last set it. It stores the component it finds in achEst rather than est.
    /// </summary>
    public void SetAchEsteraseDetectOnMembrane(Membrane membrane, bool set)
    {
        for (int i = 0; i < membrane.transportersInPositions.Length; i++)
        {
            if (membrane.transportersInPositions[i] != null)
                if (membrane.transportersInPositions[i] != null)
                {
                    achEst = membrane.transportersInPositions[i].GetComponent<AchEsterase>();
                    if (achEst != null)
                    {
                        achEst.detectLigands = set;
                    }
                }
        }
    }
    #endregion
}
