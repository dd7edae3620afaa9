/*
 * Animates a single camera toward goal positions and rotations. Static state is shared through the
 * singleton set in Awake. The Zoom and Animate methods only set goals, reset the interpolation
 * progress and set the duration, and Update then moves the transform each frame. OnFinishZoom is
 * raised once after a position animation settles. Start runs lazily from the static entry points
 * if they are called before Unity has started the component.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
    private static Quaternion goalRotation = Quaternion.identity;
    private static float positionLerpT = 0f;
    private static float roationLerpT = 0f;
    private static Vector3 zoomPositionLeft = new Vector3(-3.75f, 0f, -7.5f);
    private static Vector3 zoomPositionCenter = new Vector3(0f, 0f, -7.5f);
    private static Vector3 zoomPositionRight = new Vector3(3.75f, 0f, -7.5f);
    public static CameraController singleton;
    private static Vector3 defaultPosition;
    private static Quaternion defaultQuaternion;
    private static Vector3 goalPosition;
    private static Camera cam;
    private static Transform myTransform;
    private static float animationTime;
    private static Bounds totalBounds;

    /// <summary>
    /// True while a position animation is in progress and its finish event has not yet been raised.
    /// isMoving reports this value.
    /// </summary>
    private bool posEvent = false;
    private bool rotEvent = false;
    private bool initialized = false;

    public delegate void FinishZoom();
    public event FinishZoom OnFinishZoom;

    void Awake()
    {
        singleton = this;
    }

    void Start()
    {
        if (!initialized)
        {
            myTransform = transform;
            // The reset position is fixed at (0, 0, -10) and is not taken from the scene. Only the
            // rotation is read from the transform.
            defaultPosition = new Vector3(0, 0, -10);
            goalPosition = myTransform.position;
            defaultQuaternion = myTransform.rotation;
            goalRotation = defaultQuaternion;
            cam = GetComponent<Camera>();
            initialized = true;
        }
    }

    void Update()
    {
        // Any goal that differs from the current position is animated toward, including
        // defaultPosition.
        if (myTransform.position != goalPosition)
        {
            // Lerp always starts from the current position while t keeps growing, so the camera
            // reaches the goal exactly once t reaches 1. With animationTime 3 at 60 fps, t grows
            // by about 0.0056 per frame. The last part of the path is covered faster than linearly
            // because both the start point and t advance.
            positionLerpT += Time.deltaTime / animationTime;
            myTransform.position = Vector3.Lerp(myTransform.position, goalPosition, positionLerpT);
            posEvent = true;
        }
        else if (posEvent)
        {
            posEvent = false;
            // posEvent is cleared before the event is raised, so each arrival fires the event only
            // once.
            if (OnFinishZoom != null)
            {
                OnFinishZoom();
            }
        }

        // Any rotation goal that differs from the current rotation is animated toward, including
        // Quaternion.identity.
        if (myTransform.rotation != goalRotation)
        {
            roationLerpT += Time.deltaTime / animationTime;
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, goalRotation, roationLerpT);
        }
    }

    public static bool isMoving
    {
        get { return singleton.posEvent; }
    }

    public static void ResetCameraToDefaultPosition() {
        ZoomToPosition(defaultPosition);
    }

    public static void ResetCameraToDefaultTransform()
    {
        // The camera snaps without animating, because the goals now equal the transform. If
        // posEvent was still set, the next Update sees no difference and raises OnFinishZoom.
        goalPosition = defaultPosition;
        myTransform.position = defaultPosition;

        goalRotation = defaultQuaternion;
        myTransform.rotation = defaultQuaternion;
    }

    public static void ZoomLeft()
    {
        ZoomToPosition(zoomPositionLeft);
    }

    public static void ZoomCenter()
    {
        ZoomToPosition(zoomPositionCenter);
    }

    public static void ZoomRight()
    {
        ZoomToPosition(zoomPositionRight);
    }

    public static void ZoomToPosition(Vector3 position)
    {
        // Setting posEvent here makes isMoving true at once. If the camera is already at the goal,
        // OnFinishZoom still fires on the next frame. The overloads that take a duration do not
        // set posEvent, so they raise the event only when the camera actually moves.
        singleton.posEvent = true;
        ZoomToPosition(position, 3f);
    }

    public static void ZoomToPosition(Vector3 position, float animationLength) {
        ZoomToPosition(position, animationLength, true);
    }

    /// <summary>
    /// With resetRotation set, the rotation goal becomes Quaternion.identity, not the default
    /// rotation.
    /// </summary>
    public static void ZoomToPosition(Vector3 position, float animationLength, bool resetRotation) {
        if (!singleton.initialized)
        {
            singleton.Start();
        }
        goalPosition = position;
        if (resetRotation)
        {
            goalRotation = Quaternion.identity;
            roationLerpT = 0f;
        }
        positionLerpT = 0f;

        animationTime = animationLength;
    }

    public static void ZoomToTransform(Transform trans, float animationLength)
    {
        if (!singleton.initialized)
        {
            singleton.Start();
        }
        goalPosition = trans.position;
        goalRotation = trans.rotation;
        positionLerpT = 0f;
        roationLerpT = 0f;

        animationTime = animationLength;
    }

    public static void ZoomToRotation(Vector3 rot, float animationLength)
    {
        if (!singleton.initialized)
        {
            singleton.Start();
        }
        Quaternion quat = Quaternion.identity;
        quat.eulerAngles = rot;
        goalRotation = quat;
        roationLerpT = 0f;
        
        animationTime = animationLength;
    }

    public static void AnimateCameraToGameObject(GameObject go)
    {
        totalBounds = new Bounds();
        RecursivelyAddChildrenToTotalBounds(go.transform);
        Vector3 objectSize = totalBounds.size;
        float objectSizeMax = Mathf.Max(objectSize.x, Mathf.Max(objectSize.y, objectSize.z));
        // Chooses a distance from which the largest side of the bounds fills about the field of
        // view. With a 60° field of view, sin(30°) is 0.5, so a 2-unit object gives a distance of
        // 4. The camera is placed at z = -4 in world space, centered on the bounds in x and y.
        float distance = objectSizeMax / Mathf.Sin(cam.fieldOfView * Mathf.PI / 180.0f / 2);
        ZoomToPosition(new Vector3(totalBounds.center.x, totalBounds.center.y, - distance));
    }

    static void RecursivelyAddChildrenToTotalBounds(Transform transform)
    {
        if (transform.GetComponent<Renderer>() != null 
            && transform.gameObject.activeSelf 
            && transform.GetComponent<Renderer>().enabled)
        {
            // The first renderer replaces the empty Bounds instead of being encapsulated into it,
            // so the world origin is not pulled into the total. activeSelf checks only the
            // object's own flag, not the flags of its parents.
            if (totalBounds.size == Vector3.zero)
            {
                totalBounds = transform.GetComponent<Renderer>().bounds;
            }
            else
            {
                totalBounds.Encapsulate(transform.GetComponent<Renderer>().bounds);
            }
        }
        
        foreach (Transform t in transform)
        {
            RecursivelyAddChildrenToTotalBounds(t);
        }
    }

    public static Camera Cam
    {
        get { return cam; }
    }

    public void MoveCameraToPositionImmediate(Vector3 newPos)
    {
        if (!singleton.initialized)
        {
            singleton.Start();
        }
        // Setting the goal as well keeps Update from animating the camera back to the old goal.
        goalPosition = newPos;
        myTransform.position = newPos;
    }
}
