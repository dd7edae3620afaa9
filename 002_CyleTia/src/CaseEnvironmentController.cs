/*
 * Moves a scene camera in two ways: by recording a goal position and rotation with an animation
 * time, and by driving the camera Animator through bool parameters. Awake registers the instance
 * as singleton or otherSingleton by controllerEnvironment, so one case controller and one guide
 * controller can each be reached statically. Start captures the starting position as the default
 * and subscribes to the AnimatorEventRelay, which routes animation strings out through
 * onAnimEvent. Each Go and MoveCameraToLocation method clears every animator bool before setting
 * one, so only one transition request is active at a time.
 */
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Units;

public class CaseEnvironmentController : MonoBehaviour {
	
	public enum environment {CASE, GUIDE};
	
	public environment controllerEnvironment;
	
	public static CaseEnvironmentController otherSingleton;
	public static CaseEnvironmentController singleton;
	
	public delegate void FinishZoom ();
	public event FinishZoom OnFinishZoom;
	
	public Vector3 defaultPosition;
	/// <summary>
	/// Goal and lerp state are per instance, so the case and guide instances each keep their own
	/// goal.
	/// </summary>
	static Quaternion defaultQuaternion = new Quaternion();
	Vector3 goalPosition;
	Quaternion goalRotation = Quaternion.identity;
	Camera cam;
	float positionLerpT = 0f;
	float roationLerpT = 0f;
	float animationTime;
	Bounds totalBounds;
	
	public Transform cameraTrans;
	public Transform srTransform;
	public Transform pmTransform;
	
	bool posEvent =false;
	bool rotEvent = false;
	
	public Animator cameraAnimator;
	
	AnimatorEventRelay relay;
	
	int idleHash = Animator.StringToHash("Base Layer.Cam_Idle");
	int loc01Hash = Animator.StringToHash("Base Layer.GoToLocation1");
	int loc02Hash = Animator.StringToHash("Base Layer.GoToLocation2");
	int loc03Hash = Animator.StringToHash("Base Layer.GoToLocation3");
	
	void Awake()
	{
		switch(controllerEnvironment)
		{
			case environment.CASE:
				singleton = this;
				break;
			case environment.GUIDE:
				otherSingleton = this;
				break;
		}
	}
	
	// Use this for initialization
	void Start () {
		// The inspector value of defaultPosition is replaced by the object's position at Start, so
		// later resets return to where the object began.
		goalPosition = defaultPosition = transform.position;
		goalPosition = defaultPosition;
		goalRotation = defaultQuaternion;
		cam = cameraAnimator.GetComponent<Camera>();

		// The relay must sit on the same GameObject as cameraAnimator, and camera animation events
		// reach onAnimEvent only after this subscription in Start.
		relay = cameraAnimator.GetComponent<AnimatorEventRelay>();
		relay.OnAnimationStringEvent += OnCameraAnimationEvent;
	}	

	/// <summary>
	/// True once the single-argument ZoomToPosition has run, which also covers
	/// ResetCameraToDefaultPosition and AnimateCameraToGameObject.
	/// </summary>
	public bool isMoving{
		get{ return posEvent;}
	}
	
	public void ResetCameraToDefaultPosition()
	{
		ZoomToPosition(defaultPosition);
	}
	
	public void ResetCameraToDefaultTransform(float animationLength)
	{
		goalPosition = defaultPosition;
		goalRotation = defaultQuaternion;
		animationTime = animationLength;
		
		positionLerpT = 0f;
		roationLerpT = 0f;
	}
	
	public void ZoomToPosition(Vector3 position)
	{
		posEvent = true;
		ZoomToPosition(position, 3f);
	}
	
	public void ZoomToPosition(Vector3 position, float animationLength)
	{
		ZoomToPosition(position, animationLength, true);
	}

	/// <summary>
	/// Every zoom overload ends here: it sets the goal and restarts position progress at zero, and
	/// it restarts rotation toward identity only when resetRotation is true.
	/// </summary>
	public void ZoomToPosition(Vector3 position, float animationLength, bool resetRotation)
	{
		Debug.Log("Zooming Camera to: " + position);
		goalPosition = position;
		
		if(resetRotation)
		{
			goalRotation = Quaternion.identity;
			
			roationLerpT = 0f;
		}
		
		positionLerpT = 0f;
		animationTime = animationLength;
	}
	
	public void ZoomToTransform(Transform trans, float animationLength)
	{
		Debug.Log("Zooming Camera to: " + trans.name);
		goalPosition = trans.position;
		goalRotation = trans.rotation;
		
		positionLerpT = 0f;
		roationLerpT = 0f;
		
		animationTime = animationLength;
	}
	
	public void ZoomToRotation(Vector3 rot, float animationLength)
	{
		Quaternion newRot = Quaternion.identity;
		newRot.eulerAngles = rot;
		
		goalRotation = newRot;
		
		roationLerpT = 0f;
		
		animationTime = animationLength;
	}
	
	/// <summary>
	/// Frames the object's counted renderers: the largest bounds side divided by the sine of half
	/// the field of view gives the distance. With a 60 degree view and a largest side of 4, sin 30
	/// is 0.5, so the camera goes to z = -8 at the bounds' x and y, over three seconds.
	/// </summary>
	public void AnimateCameraToGameObject(GameObject go)
	{
		totalBounds = new Bounds();
		RecursivelyAddChildrenToTotalBounds(go.transform);
		
		Vector3 size = totalBounds.size;
		
		float maxSize = Mathf.Max(size.x, Mathf.Max(size.y, size.z));
		float zoom = maxSize / Mathf.Sin(cam.fieldOfView * Mathf.Deg2Rad / 2.0f);
		
		ZoomToPosition(new Vector3(totalBounds.center.x, totalBounds.center.y, -zoom));
	}
	
	/// <summary>
	/// Inactive or disabled renderers are skipped, but their children are still visited. The first
	/// counted renderer replaces the empty bounds instead of being encapsulated, so the world
	/// origin is not pulled in.
	/// </summary>
	void RecursivelyAddChildrenToTotalBounds(Transform transform)
	{
		if (transform.GetComponent<Renderer>() != null && transform.gameObject.activeSelf && transform.GetComponent<Renderer>().enabled)
		{
			if (totalBounds.size == Vector3.zero)
			{
				totalBounds = transform.GetComponent<Renderer>().bounds;
			}
			else 
			{
				totalBounds.Encapsulate(transform.GetComponent<Renderer>().bounds);
			}		
		}	
		foreach (Transform child in transform)
			RecursivelyAddChildrenToTotalBounds(child);
	}
	
	public void GoToStart()
	{
		ClearAnimatorBools();
		
		cameraAnimator.Play(idleHash);
	}
	
	public void GoToFoot()
	{
		ClearAnimatorBools();
		
		cameraAnimator.SetBool("Foot", true);
	}
	
	public void GoToSynapse()
	{
		ClearAnimatorBools();
		
		cameraAnimator.SetBool("Cleft", true);
	}
	
	public void GoUpNeuron()
	{
		ClearAnimatorBools();
		
		cameraAnimator.SetBool("UpNeuron", true);
	}
	public void GoUpInhibitory()
	{
		ClearAnimatorBools();
		
		cameraAnimator.SetBool("Inhibitory", true);
	}
	
	// Loc 01
	public void MoveCameraToLocation1()
	{
		ClearAnimatorBools();
		
		// If layer 0 is in the idle state the Start transition is requested; from any other state
		// the Switch transition is.
		if(cameraAnimator.GetCurrentAnimatorStateInfo(0).nameHash == idleHash)
		{
			cameraAnimator.SetBool("StartLoc1", true);
		}
		else
		{
			cameraAnimator.SetBool("SwitchToLoc1", true);
		}
		
	}
	
	// Loc 02
	public void MoveCameraToLocation2()
	{
		ClearAnimatorBools();
		
		if(cameraAnimator.GetCurrentAnimatorStateInfo(0).nameHash == idleHash)
		{
			cameraAnimator.SetBool("StartLoc2", true);
		}
		else
		{
			cameraAnimator.SetBool("SwitchToLoc2", true);
		}
	}
	
	// Loc 03
	public void MoveCameraToLocation3()
	{
		ClearAnimatorBools();
		
		if(cameraAnimator.GetCurrentAnimatorStateInfo(0).nameHash == idleHash)
		{
			cameraAnimator.SetBool("StartLoc3", true);
		}
		else
		{
			cameraAnimator.SetBool("SwitchToLoc3", true);
		}
	}
	
	/// <summary>
	/// Resets all eleven bool parameters, including every one that the Go and MoveCameraToLocation
	/// methods set.
	/// </summary>
	public void ClearAnimatorBools()
	{
		cameraAnimator.SetBool("StartLoc1", false);
		cameraAnimator.SetBool("SwitchToLoc1", false);
	
		cameraAnimator.SetBool("StartLoc2", false);
		cameraAnimator.SetBool("SwitchToLoc2", false);

		cameraAnimator.SetBool("StartLoc3", false);
		cameraAnimator.SetBool("SwitchToLoc3", false);
		
		cameraAnimator.SetBool("Start", false);
		cameraAnimator.SetBool("Foot", false);
		cameraAnimator.SetBool("Cleft", false);
		cameraAnimator.SetBool("UpNeuron", false);
		cameraAnimator.SetBool("Inhibitory", false);
	}

	public event AnimatorEventRelay.relayAnimationStringEvent onAnimEvent;

	
	/// <summary>
	/// Passes each relay string on to onAnimEvent subscribers; the null check skips the call when
	/// there are none.
	/// </summary>
	void OnCameraAnimationEvent (string s)
	{
		if(onAnimEvent != null)
		{
			onAnimEvent(s);
		}
	}

	public void SetToAbnormal()
	{
	}
	
	public void SetToNormal()
	{
	}
	
	public void Stop()
	{
		
	}
}
