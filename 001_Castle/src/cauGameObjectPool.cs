/*
 * Keeps a queue of inactive blank GameObjects, parented under the pool's own object, so callers
 * can withdraw and deposit objects instead of creating and destroying them. Static entry points
 * reach the instance through get(), which searches for or creates a pool only during the window
 * manager's update loop and otherwise returns the cached instance. Deposited objects are stripped
 * to a bare Transform, their children are destroyed, and the transform is reset. Once quit sets
 * the shutdown flag, the static calls return early or return defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class cauGameObjectPool : MonoBehaviour {

    //////
    // statics and associates

    private Queue<GameObject> pool = new Queue<GameObject>();
    /// <summary>
    /// Target size from the last reserve or cull; withdraw refills to this level when the queue is
    /// empty, and PoolSize reports it.
    /// </summary>
    private int reserveLevel = 10;
    public cauGameObjectPool() {
    }


    private const string PoolName = "Castle.PoolHome";
    /// <summary>
    /// Static, so it outlives the instance; after quit, HideInHierarchy, PoolSize, Reserve, Cull,
    /// Withdraw and Deposit return early or return a default, and Deposit then leaves the caller's
    /// reference unchanged.
    /// </summary>
    protected static bool shutdown = false;
    protected static cauGameObjectPool inst = null;
    protected bool hideInHierarchy = false;

    public static cauGameObjectPool get() {
        // Outside the update loop a null cache stays null, and the callers fall back to their
        // defaults.
        if(inst == null && cuiWindowManager_Unity.InUpdateLoop) {
            try {
                // The first pool found becomes the instance, and any other pool on a different
                // GameObject has its object destroyed.
                cauGameObjectPool[] objs = Resources.FindObjectsOfTypeAll<cauGameObjectPool>();
                if(objs.Length > 0) {
                    inst = objs[0];
                    for(int i = 1; i < objs.Length; ++i) {
                        if(objs[i].gameObject != inst.gameObject) {
                            DestroyThis(objs[i].gameObject);
                        }
                    }
                }
                // With no pool found, a new DontSave object carries the component; its Start then
                // sets inst again and reserves 50 objects.
                if(objs == null || objs.Length == 0) {
                    GameObject obj = new GameObject(PoolName);
                    obj.SetActive(true);
                    obj.hideFlags = HideFlags.DontSave;
                    inst = obj.AddComponent<cauGameObjectPool>();
                }
            }
            catch(Exception e) {
                Debug.LogError("cauGameObjectPool Failed to get() self: " + e.Message);
            }
        }
        return inst;
    }

    protected void Start() {
        inst = this;
        reserve(50);
    }


    private void OnDestroy() {
        cull(pool.Count);
    }

    private void OnApplicationQuit() {
        Debug.Log("told to shutdown!");
        shutdown = true;
        cull(pool.Count);
        DestroyThis(this.gameObject);
    }


    /// <summary>
    /// control whether objects deposited in this pool 
    /// are hidden within the hierarchy, or kept available
    /// for immediate inspection
    /// </summary>
    public static bool HideInHierarchy {
        // Reports true when shut down or when no pool is reachable.
        get {
            if(shutdown) { return true; }
            cauGameObjectPool pool = get();
            if(pool != null) { return pool.hideInHierarchy; }
            return true;
        }
        set {
            if(!shutdown) {
                cauGameObjectPool pool = get();
                if(pool != null) { pool.hideInHierarchy = value; }
            }
        }
    }
    public static int PoolSize {
        get {
            if(shutdown) { return 0; }
            cauGameObjectPool pool = get();
            if(pool != null) { return pool.reserveLevel; }
            return 0;
        }
    }


    /// <summary>
    /// Reserve grows the pool such that 
    /// it has at least newCount capacity
    /// </summary>
    /// <param name="newCount"></param>
    public static void Reserve(int newCount) {
        if(shutdown) { return; }
        cauGameObjectPool pool = get();
        if(pool != null) { pool.reserve(newCount); }
    }

    /// <summary>
    /// Cull sets the pool down to no more 
    /// than the finalCount number of 
    /// objects within it
    /// </summary>
    /// <param name="finalCount"></param>
    public static void Cull(int finalCount) {
        if(shutdown) { return; }
        cauGameObjectPool pool = get();
        if(pool != null) { pool.cull(finalCount); }
    }



    



    /// <summary>
    /// Withdraw takes an existing gameObject from the pool 
    /// if there is one, or creates one if there is not 
    /// </summary>
    /// <returns>the object withdrawn from the pool</returns>
    public static GameObject Withdraw(string name = "") {
        if(shutdown) { return null; }
        if (name == "O2_NoMem_Movie")
        {
            Debug.Log("GameObjectPoo.Withdraw -> O2_NoMem_Movie");
        }

        cauGameObjectPool pool = get();
        if(pool != null) {
            return pool.withdraw(name);
        }
        // Without a pool, a fresh unpooled GameObject is returned and the name argument is not
        // applied.
        return new GameObject();
    }

    /// <summary>
    /// Deposit takes an existing gameObject and
    /// inserts it into the pool for later use
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static void Deposit(ref GameObject obj) {
        if(shutdown) { return; }
        cauGameObjectPool pool = get();
        if(pool != null) {
            pool.deposit(obj);
        }
        // The ref parameter lets the caller's variable be cleared, which happens even when no pool
        // was reached.
        obj = null;
    }

    public static void DestroyThis(UnityEngine.Object obj) {
        try {
            // Transform components are skipped because Unity cannot destroy a Transform on its
            // own; failures are logged rather than thrown.
            if (!IsTransformType(obj)) {
                Destroy(obj);
            }
        }
        catch(Exception e) {
            Debug.Log("cauGameObjectPool failed to destroy object " + e.Message);
        }
    }

    /*****
     * 
     * UTILITY Functions 
     * for managing subtypes of the pool
     *
     ****/

    /// <summary>
    /// the pool can be increased in size, but must not be reduced below its 
    /// current level
    /// </summary>
    /// <param name="count"></param>
    protected void reserve(int count) {
        
        // Adds objects only while the queue is below count, e.g. with 30 queued, reserve(50)
        // creates 20; a smaller count adds nothing but still lowers reserveLevel.
        for(int i = pool.Count; i < count; ++i) {
            GameObject obj = new GameObject("blank");
            obj.SetActive(false);

            obj.transform.parent = poolHome.transform;
            if(Application.isPlaying) {
                obj.hideFlags = HideFlags.DontSave;
            }
            else {
                obj.hideFlags = HideFlags.DontSave;
            }
            pool.Enqueue(obj);
        }
        reserveLevel = count;
        
    }

    protected void cull(int count) {
        
        // Dequeues from the front until count remain, e.g. 50 queued and cull(20) destroys 30;
        // reserveLevel becomes count either way.
        for(int i = pool.Count; i > count; --i) {
            GameObject obj = pool.Dequeue();
            DestroyThis(obj);
        }
        reserveLevel = count;

        
    }

    protected GameObject withdraw(string name = "") {
        // An empty queue is refilled to the reserve level through the static Reserve; if it is
        // still empty, for instance when reserveLevel is zero, ten more are reserved.
        if (pool.Count == 0) {
            Reserve(reserveLevel);
        }
        if(pool.Count == 0) { Reserve(10); } // paranoia growth
        
        
        GameObject target = pool.Dequeue();
        // An empty name keeps the current name, which is "blank" for reserved and cleaned objects.
        if (name != string.Empty) {
            target.name = name;
        }
        // Detaching moves the object out from under the pool object to the scene root before it is
        // activated.
        target.transform.parent = null;
        target.SetActive(true);
        
        return target;
        
    }

    protected void deposit(GameObject drop) {
        if (drop == null) {
            return;
        }

        
        clean(ref drop);
        drop.transform.parent = poolHome.transform;
        pool.Enqueue(drop);
        
    }


    private static System.Type TransformType;
    private static bool IsTransformType(object o) {
        // The Transform type is cached on first use; IsAssignableFrom also accepts subclasses such
        // as RectTransform.
        if(TransformType == null) {
            TransformType = typeof(UnityEngine.Transform);
        }
        return TransformType.IsAssignableFrom(o.GetType());
    }

    protected void clean(ref GameObject drop) {
        if(drop == null) { return; }
        Component[] comps = drop.GetComponents<Component>();
        Component comp = null;
        for(int i = 0; i < comps.Length; ++i) {
            comp = comps[i];
            // Every component except the Transform is destroyed, which leaves the GameObject bare.
            if(!IsTransformType(comp)) {
                DestroyThis(comp);
            }
        }
        drop.SetActive(false);
        drop.name = "blank";
        
        // Each child subtree is destroyed bottom-up through destroyRecursively; the transform is
        // then reset to identity rotation, origin and unit scale.
        for(int i = 0; i < drop.transform.childCount; ++i) {
            destroyRecursively(drop.transform.GetChild(i).gameObject);
        }
        
        drop.transform.localRotation = Quaternion.identity;
        drop.transform.localPosition = Vector3.zero;
        drop.transform.localScale = Vector3.one;
        drop.hideFlags = HideFlags.DontSave;
    }

    protected void destroyRecursively(GameObject drop) {
        for(int i = 0; i < drop.transform.childCount; ++i) {
            destroyRecursively(drop.transform.GetChild(i).gameObject);
        }
        DestroyThis(drop);
    }

    /// <summary>
    /// The pool object is the parent of every queued object, so destroying it also destroys the
    /// pooled objects.
    /// </summary>
    private GameObject poolHome {
        get { return this.gameObject; }
    }
}
