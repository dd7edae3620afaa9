/*
 * Builds and caches a simulation background for each requested height: a two-half textured
 * backdrop, two particle spawners, a flat membrane and a circular vesicle, all under one root
 * object that carries a DynamicBgInfo. The static entry points go through the singleton set in
 * Awake, so Awake must run before GenerateBG is called. Each built background is stored in
 * backgroundDict under its exact float height, and a repeat request for that height only
 * reactivates the cached one. ActivateBG leaves only the background for the requested height
 * active. The static getters read positions, membranes and corners back from that dictionary and
 * throw if the height was never generated.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundBuilder: MonoBehaviour {
    /// <summary>
    /// Assigned in Awake; both static GenerateBG overloads dereference it, so calling them earlier
    /// throws a NullReferenceException.
    /// </summary>
    public static BackgroundBuilder singleton;
    public Material bgMat;
    public Material membraneMat;
    public Rect testUV;
    /// <summary>
    /// Spacing between transporter magnets; PlaceMagnets places floor(length / 2) magnets along
    /// each membrane or vesicle.
    /// </summary>
    private float transSpaceHeight = 2f;

    public enum membranes : int {
        left = 0,
        right = 1,
        vesicle = 2,
    };

    public enum spawners : int {
        left = 0,
        middle = 1,
        right = 2,
    }
    /// <summary>
    /// Shared by all instances and keyed by exact float height, so 10f and 10.0001f produce two
    /// separate backgrounds.
    /// </summary>
    public static Dictionary<float, DynamicBgInfo> backgroundDict = new Dictionary<float, DynamicBgInfo>(); 
    public static float currentHeight;

	void Awake ()
	{
        singleton = this;
    }
    //for callers to static GenerateBG
    public static void GenerateBG(float height) {
        // A width of 0 tells GenerateDynamicBG to derive the width from the screen aspect ratio.
        singleton.GenerateDynamicBG(height, 0);
    }
    public static void GenerateBG(float height, float width)
    {
        singleton.GenerateDynamicBG(height, width);
    }


    private void GenerateDynamicBG(float height, float width) {
        currentHeight = height;
        // On a cache hit the width argument is ignored, so asking again for the same height with a
        // different width returns the first layout.
        if (backgroundDict.ContainsKey(height))
        {
            ActivateBG(height);
        }
        else
        {
            float widthToUse = 0f;
            if (width == 0)
            {
                // For height 10 on a 1920x1080 screen this gives 10 * 1.778 = 17.78.
                widthToUse = ConvertToAspect(height);
            }
            else
            {
                widthToUse = width;
            }


            var backGround = new GameObject("DyamicBackground");
            backGround.transform.position = Vector3.zero;
            backGround.AddComponent<DynamicBgInfo>();
            DynamicBgInfo myInfo = backGround.GetComponent<DynamicBgInfo>();

            myInfo.bgHeight = height;

            // CreateQuad meshes hang right and down from their origin, so placing this half at
            // (-w/2, h/2) covers x from -w/2 to 0; z = 1 keeps it behind objects at z = 0.
            GameObject outSide = CreateQuad("outSideBG", widthToUse / 2, height, new Rect(0, 0, 0.5f, 0.5f), bgMat);
            outSide.transform.parent = backGround.transform;
            outSide.transform.localPosition = new Vector3(-widthToUse / 2, height / 2, 1);

            GameObject inSide = CreateQuad("inSideBG", widthToUse / 2, height, new Rect(0, 0.5f, 0.5f, 1), bgMat);
            inSide.transform.parent = backGround.transform;
            // The 180 degree turn about z makes the quad extend left and up from its origin, so
            // the position (w/2, -h/2) covers the right half, x from 0 to w/2.
            inSide.transform.eulerAngles = new Vector3(0, 0, 180);
            inSide.transform.localPosition = new Vector3(widthToUse / 2, -height / 2, 1);

            // Corners are relative to the root, which was placed at the origin, e.g. (-8, 5) for
            // width 16 and height 10.
            myInfo.topLeft = new Vector2( -widthToUse/2, height/2);
            myInfo.topRight = new Vector2( widthToUse/2, height / 2);
            myInfo.bottomLeft = new Vector2( -widthToUse/2, -height/2);
            myInfo.bottomRight = new Vector2( widthToUse/2, -height/2);

            GameObject outSideSpawner = new GameObject("outsideSpawner");
            outSideSpawner.transform.parent = backGround.transform;
            // Each spawner sits at the horizontal centre of its half, e.g. x = -4 and 4 for width
            // 16.
            outSideSpawner.transform.localPosition = new Vector3(-widthToUse / 4, 0, 0);
            myInfo.spawnerTransDict.Add(spawners.left, outSideSpawner.transform);

            GameObject inSideSpawner = new GameObject("insideSpawner");
            inSideSpawner.transform.parent = backGround.transform;
            inSideSpawner.transform.localPosition = new Vector3(widthToUse / 4, 0, 0);
            myInfo.spawnerTransDict.Add(spawners.right, inSideSpawner.transform);

            //no longer uses the evenly distributed membrane transporter magnets
            myInfo.membraneDict.Add(membranes.right, CreateNewMembrane(backGround.transform, height, myInfo));
            // The vesicle radius is one twelfth of the height, e.g. 1 for height 12.
            myInfo.membraneDict.Add(membranes.vesicle, CreateVesicle(backGround.transform, height/12, myInfo));

            // Registered before activation so that ActivateBG sees the new entry and disables
            // every other background.
            backgroundDict.Add(height, myInfo);
            ActivateBG(height);
        }
    }
    /// <summary>
    /// Vertex 0 is at the local origin, and the quad extends width to the right and height
    /// downward. The Rect fields are read as corner coordinates, not as a size: x and y give the UV
    /// of the top-left vertex, and width and height give the far u and v. So Rect(0, 0.5f, 0.5f, 1)
    /// maps u from 0 to 0.5 and v from 0.5 to 1.
    /// </summary>
    public GameObject CreateQuad(string name, float width, float height, Rect UVs, Material mat)
    {
        GameObject quad = new GameObject(name);
        quad.AddComponent<MeshFilter>();
        quad.AddComponent<MeshRenderer>();
        quad.GetComponent<Renderer>().sharedMaterial = mat;

        Mesh m_mesh = new Mesh();
        quad.GetComponent<MeshFilter>().mesh = m_mesh;
        m_mesh.vertices = new Vector3[]{
            new Vector3( 0, 0, 0),
            new Vector3( width, 0, 0),
            new Vector3( 0, -height, 0),
            new Vector3( width, -height, 0)
        };
        m_mesh.uv = new Vector2[]{
            new Vector2(UVs.x, UVs.y),
            new Vector2(UVs.width, UVs.y),
            new Vector2(UVs.x, UVs.height),
            new Vector2(UVs.width, UVs.height)
        };
        // The two triangles share the edge between vertices 1 and 2, and are wound clockwise as
        // seen from negative z, which Unity treats as the front face.
        m_mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };

        return quad;

    }

    private float ConvertToAspect(float height) {
        float aspect = (float)Screen.width / (float)Screen.height;

        return height * aspect;
    }

    /// <summary>
    /// The kinematic, gravity-free Rigidbody lets the box collider take part in collisions without
    /// being moved by physics.
    /// </summary>
    private void AddBorderComponents(GameObject border){
        border.AddComponent<BoxCollider>();
        border.AddComponent<Rigidbody>();
        border.GetComponent<Rigidbody>().isKinematic = true;
        border.GetComponent<Rigidbody>().useGravity = false;
        border.layer = 1;
    }

    /// <summary>
    /// PlaceMagnets receives the circumference 2πr as its length and turns it back into a radius
    /// itself.
    /// </summary>
    private Membrane CreateVesicle(Transform parent, float radius, DynamicBgInfo myInfo){
        GameObject Vesicle = new GameObject("Vesicle");
        // This position is set in world space before parenting; the root was created at the
        // origin, so the vesicle ends up one unit right of the root's centre.
        Vesicle.transform.position = new Vector3(1,0,0);
        Vesicle.transform.parent = parent;
        Membrane mem = Vesicle.AddComponent<Membrane>();
        PlaceMagnets(true, mem, 2*Mathf.PI*radius, Vesicle.transform);
        MeshCollider coll = Vesicle.AddComponent<MeshCollider>();
        coll.sharedMesh = Tube.makeTube(radius, 0.4f, 0.1f,null).mesh;
        Vesicle.layer = 2;
        Vesicle.AddComponent<Rigidbody>();
        Vesicle.GetComponent<Rigidbody>().isKinematic = true;
        Vesicle.GetComponent<Rigidbody>().useGravity = false;

        //place a circle of phosphate lipids to represent the membrane
        GameObject ani;
        // This is the angle step in radians for an arc length of 0.1, and the loop runs
        // circumference / 0.1 times, so the ring closes. For radius 1 the step is 0.1 rad, and 63
        // lipids reach about 6.2 rad.
        float object_spacing = 0.1f/radius;
        for(int i = 0; i<(radius*Mathf.PI*2/0.1f); i++){
            ani = (GameObject)Instantiate(Resources.Load("Simulation/Prefabs/phosoLipid"));
            //scale the lipid is very small.
            ani.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            ani.transform.parent = Vesicle.transform;
            ani.transform.localPosition = new Vector3(Mathf.Cos(object_spacing*i)*(radius+0.2f), Mathf.Sin(object_spacing*i)*(radius+0.2f), 0);
            //points the head towards the outside of the vesicle
            ani.transform.localRotation = Quaternion.Euler(0, 0, (object_spacing*i)*Mathf.Rad2Deg-90);
        }

        // The same angles on a ring 0.2 inside the radius, rotated 180 degrees relative to the
        // outer ring.
        for (int i = 0; i < (radius * Mathf.PI * 2 / 0.1f); i++)
        {
            ani = (GameObject)Instantiate(Resources.Load("Simulation/Prefabs/phosoLipid"));
            //scale the lipid is very small.
            ani.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            ani.transform.parent = Vesicle.transform;
            ani.transform.localPosition = new Vector3(Mathf.Cos(object_spacing * i) * (radius - 0.2f), Mathf.Sin(object_spacing * i) * (radius - 0.2f), 0f);
            //points the head towards the inside of the vesicle
            ani.transform.localRotation = Quaternion.Euler(0, 0, object_spacing * i * Mathf.Rad2Deg + 90);
        }

        return mem;

    }

    private Membrane CreateNewMembrane(Transform parent, float height, DynamicBgInfo myInfo)
    {
        GameObject membrane = new GameObject("NewMembrane");
        membrane.transform.parent = parent;
        Membrane m_membrane = membrane.AddComponent<Membrane>();
        PlaceMagnets(false, m_membrane, height, membrane.transform);

        membrane.AddComponent<BoxCollider>();
        // The box collider is only height / 2 tall, centred on the membrane origin, while the
        // lipid rows cover the full height.
        membrane.GetComponent<BoxCollider>().size = new Vector3(0.4f, height/2, 1f);
        membrane.layer = 2;
        membrane.AddComponent<Rigidbody>();
        membrane.GetComponent<Rigidbody>().isKinematic = true;
        membrane.GetComponent<Rigidbody>().useGravity = false;

        //place two rows of phosphate lipids to represent the membrane
        GameObject ani;
        // The step is 0.1 and the count is height/0.1, so the rows span the whole height.
        float object_spacing = 0.1f;
        for (int i = 0; i < (height/0.1f); i++)
        {
            ani = (GameObject)Instantiate(Resources.Load("Simulation/Prefabs/phosoLipid"));
            //scale the lipid is very small.
            ani.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            ani.transform.parent = membrane.transform;
            // Rows start at -height / 2 and step upward; for height 10 the loop places 100 lipids,
            // from y = -5 to 4.9.
            ani.transform.localPosition = new Vector3(0.2f, i * object_spacing - height/2, 0);
            // The two rows get opposite rotations, matching the vesicle's outer and inner rings at
            // angle 0.
            ani.transform.localRotation = Quaternion.Euler(0, 0, -90);
        }

        for (int i = 0; i < (height / 0.1f); i++)
        {
            ani = (GameObject)Instantiate(Resources.Load("Simulation/Prefabs/phosoLipid"));
            //scale the lipid is very small.
            ani.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            ani.transform.parent = membrane.transform;
            ani.transform.localPosition = new Vector3(-0.2f, i * object_spacing - height / 2, 0);
            ani.transform.localRotation = Quaternion.Euler(0, 0, 90);
        }

        return membrane.GetComponent<Membrane>();

    }

    /// <summary>
    /// Builds a textured membrane with lipid quads on both sides, a strip behind them and a trigger
    /// OxygenMembrane on layer 15. The OxygenMembrane is registered under membranes.left only if
    /// that slot is empty, so the first one created for a background is the one GetOxyMembrane
    /// returns.
    /// </summary>
    private Membrane CreateMembrane(Transform parent, float height, DynamicBgInfo myInfo){
        GameObject membrane = new GameObject("Membrane");
        membrane.transform.parent = parent;
        membrane.AddComponent<Membrane>();
        PlaceMagnets(false, membrane.GetComponent<Membrane>(), height, membrane.transform);

        membrane.AddComponent<BoxCollider>();
        membrane.GetComponent<BoxCollider>().size = new Vector3(0.4f, height/2, 1f);
        membrane.layer = 2;
        membrane.AddComponent<Rigidbody>();
        membrane.GetComponent<Rigidbody>().isKinematic = true;
        membrane.GetComponent<Rigidbody>().useGravity = false;

        // The v coordinate runs from 0 to height * 3.33, so a wrapping texture repeats about 3.33
        // times per unit of height; this quad covers x from -0.4 to -0.05.
        GameObject outsideLipids = CreateQuad("outsideLipids", 0.35f, height, new Rect(0f, 0f, 1f, height*3.33f), membraneMat);
        outsideLipids.transform.parent = membrane.transform;
        outsideLipids.transform.localPosition = new Vector3(-0.4f, height/2, 0f);
        outsideLipids.AddComponent<AnimatedTexture>();

        GameObject insideLipids = CreateQuad("insideLipids", 0.35f, height, new Rect(0f, 0f, 1f, height*3.33f), membraneMat);
        insideLipids.transform.parent = membrane.transform;
        insideLipids.transform.eulerAngles = new Vector3(0, 0, 180);
        insideLipids.transform.localPosition = new Vector3(0.4f, -height/2, 0f);
        insideLipids.AddComponent<AnimatedTexture>();

        // At 0.8 wide from x = -0.4, this strip spans both lipid quads, and z = 0.15 puts it
        // behind them.
        GameObject middleBG = CreateQuad("membraneBG", 0.8f, height, new Rect(0.5f, 0.02f, 0.75f, 0.25f), bgMat);
        middleBG.transform.parent = membrane.transform;
        middleBG.transform.localPosition = new Vector3(-0.4f, height / 2, 0.15f);

        GameObject oxyMembrane = new GameObject("oxygenMembrane");
        oxyMembrane.transform.parent = membrane.transform;
        oxyMembrane.AddComponent<OxygenMembrane>();
        oxyMembrane.AddComponent<BoxCollider>();
        oxyMembrane.GetComponent<BoxCollider>().size = new Vector3(0.4f, height/2, 1f);
        oxyMembrane.GetComponent<Collider>().isTrigger = true;
        oxyMembrane.AddComponent<Rigidbody>();
        oxyMembrane.GetComponent<Rigidbody>().isKinematic = true;
        oxyMembrane.GetComponent<Rigidbody>().useGravity = false;
        oxyMembrane.layer = 15;

        if (!myInfo.oxyMemDict.ContainsKey(membranes.left))
        {
            myInfo.oxyMemDict.Add(membranes.left,oxyMembrane.GetComponent<OxygenMembrane>());
        }

        return membrane.GetComponent<Membrane>();
    }


    /// <summary>
    /// Throws a KeyNotFoundException if the height was never generated or the slot was not
    /// registered.
    /// </summary>
    public static Membrane GetMembrane(float height, membranes mem) {
        return backgroundDict[height].membraneDict[mem];
    }

    /// <summary>
    /// Creates MagnetGizmo children spaced transSpaceHeight apart along a line or a circle, and
    /// hands their transforms to the membrane in creation order.
    /// </summary>
    void PlaceMagnets(bool isVesicle, Membrane mem, float height, Transform parent)
    {
        List<Transform> magnetGizmos = new List<Transform>();
        if (isVesicle){
            float magNumDecimal = height/transSpaceHeight;
            float magNum = Mathf.Floor(magNumDecimal);
            // Arc length per magnet; dividing it by the radius gives the angle step in radians.
            // For radius 1, the circumference 6.28 yields 3 magnets, 2.09 units of arc and 2.09
            // rad apart.
            float radiansPerMag = (height/magNum);
            float radius = height/(2*Mathf.PI);
            float angle = radiansPerMag/radius;
            
            // If the length is under 2, magNum is 0 and no magnets are placed.
            for(int i = 1; i <= magNum; i++) {
                GameObject temp = new GameObject("transporterMagnet_" + (i-1));
                temp.AddComponent<MagnetGizmo>();
                temp.transform.parent = parent;
                temp.transform.localPosition = new Vector3(Mathf.Cos(angle*(i-1))*radius, Mathf.Sin(angle*(i-1))*radius, 0);
                temp.transform.localRotation = Quaternion.Euler(0, 0, (angle*(i-1))*Mathf.Rad2Deg - 180);
                magnetGizmos.Add(temp.transform);
            }
        }
        else {
            float magNumDecimal = height/transSpaceHeight;
            float magNum = Mathf.Floor(magNumDecimal);
            for(int i = 1; i <= magNum; i++) {
                GameObject temp = new GameObject("transporterMagnet_" + (i-1));
                temp.AddComponent<MagnetGizmo>();
                temp.transform.parent = parent;
                // Even i go up and odd i go down, alternating outward from the centre: for height
                // 10, magNum 5 gives y = 0, 2, -2, 4, -4.
                if(i%2 == 0){
                    temp.transform.localPosition = new Vector3(0,i*(transSpaceHeight/2), 0);
                }
                else{
                    temp.transform.localPosition = new Vector3(0,-(i-1)*(transSpaceHeight/2), 0);
                }
                magnetGizmos.Add(temp.transform);
            }
        }
        mem.magnetPositions = magnetGizmos.ToArray();
    }


    /// <summary>
    /// Enables the background whose key equals height exactly and disables all others; if no key
    /// matches, all of them end up inactive.
    /// </summary>
    private void ActivateBG(float height)
    {
        foreach (KeyValuePair<float, DynamicBgInfo> bg in backgroundDict)
        {
            if (bg.Key != height) {
                bg.Value.gameObject.SetActive(false);
            }
            else {
                bg.Value.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Returns a world position, so it follows the root if the root moves.
    /// </summary>
    public static Vector3 GetSpawnerPos(float height, spawners sp) {
        return backgroundDict[height].spawnerTransDict[sp].position;
    }

    /// <summary>
    /// Throws a KeyNotFoundException unless mitoTransDict has an entry for sp; GenerateDynamicBG
    /// adds none.
    /// </summary>
    public static Vector3 GetMitoPos(float height, spawners sp) {
        return backgroundDict[height].mitoTransDict[sp].position;
    }

    /// <summary>
    /// GenerateDynamicBG registers no oxygen membrane, so this needs an entry added elsewhere, such
    /// as by CreateMembrane.
    /// </summary>
    public static OxygenMembrane GetOxyMembrane(float height, membranes mem) {
        return backgroundDict[height].oxyMemDict[mem];
    }

    public static GameObject GetParentObject(float height) {
        return backgroundDict[height].gameObject;
    }

    /// <summary>
    /// Returns the value stored at build time, which is not updated if the root later moves.
    /// </summary>
    public static Vector2 GetTopLeft(float height) {
        return backgroundDict[height].topLeft;
    }

    public static Vector2 GetTopRight(float height){
        return backgroundDict[height].topRight;
    }

    public static Vector2 GetBottomRight(float height){
        return backgroundDict[height].bottomRight;
    }

    public static Vector2 GetBottomLeft(float height){
        return backgroundDict[height].bottomLeft;
    }
}
