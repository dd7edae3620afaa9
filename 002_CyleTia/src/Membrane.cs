/*
 * Holds a membrane's row of transporter slots, one per magnet position, and fills them through
 * TransporterFactory. Single transporters take one free slot, and snares take two adjacent free
 * slots. The slot array is rebuilt empty whenever its length no longer matches the magnet
 * positions. The other methods query, reorder, clear or pool the slot contents. Each frame the net
 * charge across the membrane is recomputed from its inside and outside regions. Selection swaps
 * the static selected-membrane reference and toggles a hit box.
 */
using System.Collections.Generic;
using UnityEngine;
using static AdvancedMath;
using Behaviors;
using Behaviors.Steering;

public class Membrane : MonoBehaviour
{
	public Transform transf;
	public Region insideRegion;
	public Region outsideRegion;
	public int charge;
	public CoEffs coEffs;

	public float[] dispCoEffs;
	public GameObject[] transportersInPositions = new GameObject[0];
	public Transform [] magnetPositions;
	public MagnetGizmo[] magnetGizmos;
	public bool flipInsideNormal=true;

	protected MembraneObject stTransporter;
	protected GameObject selectionHitBox;

	public APGizmo apGizmo;
	public STAPGizmo STapGizmo;

	/// <summary>
	/// Holds two outer groups, created in Awake.
	/// </summary>
	public int[][][] vertexGroups;
	public SteeringMeshCollider steeringCollider;
	public SteeringMeshCollider[] vDoorColliders = new SteeringMeshCollider[4];
	public SteeringMeshCollider[] mDoorColliders = new SteeringMeshCollider[4];

	public EqPotTracker eqPotentialTracker = new EqPotTracker();

	protected GameObject background;

	protected MembraneVoltageTracker voltageTracker;

	/// <summary>
	/// Reorders slots so odd indices come first in descending order, then even indices in ascending
	/// order. For length 5 the order is 3,1,0,2,4, and for length 4 it is 3,1,0,2. The setter
	/// ignores its value.
	/// </summary>
	public GameObject[] TransportersInStandardArray
	{
		get
		{
			GameObject[] output = new GameObject[transportersInPositions.Length];
			// swap the transporters around so that node transporters appear enclosed in the DMN 
			if(output.Length % 2 == 1)
			{
				for(int i =0; i < output. Length; i ++)
				{
					if(i < output.Length / 2)
						output[i] = transportersInPositions[transportersInPositions.Length - 2 - (i * 2)];
					else
						output[i] = transportersInPositions[(i - (transportersInPositions.Length / 2)) * 2];
				}
			}
			else
			{
				for(int i = 0; i < output.Length; i ++)
				{
					if(i < output.Length / 2)
						output[i] = transportersInPositions[transportersInPositions.Length - 1 - (i * 2)];
					else
						output[i] = transportersInPositions[(i - (transportersInPositions.Length / 2)) * 2];
				}
			}

			return output;
		}
		set
		{
		}
	}
	/// <summary>
	/// Uses the same odd-descending, then even-ascending order as TransportersInStandardArray,
	/// applied to the magnet positions.
	/// </summary>
	public Transform[] MagnetPositionsStandardArray
	{
		get
		{
			Transform[] output = new Transform[magnetPositions.Length];
			// swap the transporters around so that node transporters appear enclosed in the DMN 
			if(output.Length % 2 == 1)
			{
				for(int i =0; i < output. Length; i ++)
				{
					if(i < magnetPositions.Length / 2)
						output[i] = magnetPositions[magnetPositions.Length - 2 - (i * 2)];
					else
						output[i] = magnetPositions[(i - (magnetPositions.Length / 2)) * 2];
				}
			}
			else
			{
				for(int i = 0; i < output.Length; i ++)
				{
					if(i < magnetPositions.Length / 2)
						output[i] = magnetPositions[magnetPositions.Length - 1 - (i * 2)];
					else
						output[i] = magnetPositions[(i - (magnetPositions.Length / 2)) * 2];
				}
			}
			
			return output;
		}
		set
		{
		}
	}

	public MembraneVoltageTracker VoltageTracker
	{
		// Created on first access, so callers never get null.
		get
		{
			if(voltageTracker == null)
				voltageTracker = new MembraneVoltageTracker();
			return voltageTracker;
		}
	}

	protected virtual void Awake()
	{
		vertexGroups = new int[2][][];
		transf = transform;
	}

	protected virtual void Start()
	{
		// The slot array is only (re)built when magnet positions exist and the current array is
		// missing or the wrong size.
		if(magnetPositions.Length > 0)
			if(transportersInPositions == null || transportersInPositions.Length != magnetPositions.Length)
				Initialize();
	}
	protected virtual void makeBackground()
	{
		background = new GameObject("Background");
		background.transform.parent = transf;


		background.AddComponent<MeshRenderer>();
		background.AddComponent<MeshFilter>();

		// The vertex array holds width times height over two entries, with the corners'
		// differences truncated to ints.
		Vector3[] vert = new Vector3[(int)(SimulationManager.spaceContainer.BiggestCorner.x - SimulationManager.spaceContainer.SmallestCorner.x) * (int)(SimulationManager.spaceContainer.BiggestCorner.y - SimulationManager.spaceContainer.SmallestCorner.y) / 2];
		int[] triangles = new int[2000];

		

		float gridXsize = SimulationManager.spaceContainer.BiggestCorner.x - SimulationManager.spaceContainer.SmallestCorner.x;
		float gridYsize = SimulationManager.spaceContainer.BiggestCorner.y - SimulationManager.spaceContainer.SmallestCorner.y;

		// One column every 2 units across the container width. A 20 by 10 container gives 10
		// columns of 5 points each.
		Vector3[][] iVert = new Vector3[(int)(SimulationManager.spaceContainer.BiggestCorner.x - SimulationManager.spaceContainer.SmallestCorner.x) / 2][];
		int[][] iTriangles = new int[iVert.GetLength(0)][];

		// The loop bounds follow the truncated array lengths.
		for(int i =0; i <  iVert.Length; i++)
		{
			iVert[i] = new Vector3[(int)gridYsize / 2];
			for(int j = 0; j < iVert[i].Length; j ++)
			{
				// Points sit on a 2-unit grid with their origin at the background's local zero.
				iVert[i][j] = new Vector3(i * 2f, j * 2f, 0f);
			}
		}


		for(int i = 0; i < iVert.GetLength(0);i++)
		{

		}
	}

	protected void Update()
	{
		dispCoEffs = coEffs.coEffs;
		// Positive when the inside region carries more net charge than the outside.
		charge = insideRegion.getNetCharge () - outsideRegion.getNetCharge();
	}
	
	
	
	/// <summary>
	/// Replaces the slot array with an all-null one of the magnet count, dropping any previous
	/// assignments.
	/// </summary>
	protected void Initialize()
	{
		transportersInPositions = new GameObject[magnetPositions.Length];
	}

	protected void OnEnable()
	{
	}

	public void Reset()
	{
		// A null slot array means Start never ran Initialize, which only happens when magnet
		// positions exist.
		if(transportersInPositions == null)
		{
			Debug.LogWarning("You need to set up your magnet positions dog.");
			return;
		}
		for(int i = 0; i < transportersInPositions.Length; i++)
		{
			if(transportersInPositions[i] != null)
			{
				// Each occupied slot goes back to the pool keyed by its MembraneObject component,
				// then the slot is cleared so later adds can reuse it.
				TransporterFactory.PoolsEnum[transportersInPositions[i].GetComponent<MembraneObject>()].ReturnObjectToPool(transportersInPositions[i]);
				transportersInPositions[i] = null;
			}
		}
		if(selectionHitBox != null)
		{
			selectionHitBox = null;
		}
	}

	public void AddTransporter(MembraneObject type, int requestPos = 0)
	{
		_AddTransporter(null, type, requestPos);
	}

	public virtual void AddSnare(MembraneObject type, int requestPos = 0)
	{
		_AddSnare(null, type, requestPos);
	}

	/// <summary>
	/// Scans from requestPos up to the range (a negative or too-large range means all slots) and
	/// fills the first empty slot. If none is free and the scan did not start at 0, it retries once
	/// from 0 over the whole array. For 6 slots with requestPos 4 and slots 4 and 5 full, the retry
	/// fills the first free slot among 0 to 5.
	/// </summary>
	protected void _AddTransporter(string type = null, MembraneObject typeEnum = null, int requestPos = 0, int range = -1)
	{
		if(transportersInPositions == null || transportersInPositions.Length != magnetPositions.Length)
			Initialize();


		int limit = range;

		if(limit < 0 || limit > magnetPositions.Length)
		{
			limit = magnetPositions.Length;
		}
		bool sucess = false;
		for(int i = requestPos; i < limit; i++)
		{
			if(transportersInPositions[i] == null)
			{
				sucess = true;

				MembraneObject tInScript = null;
				if(typeEnum != null)
				{
					tInScript = TransporterFactory.make (typeEnum, magnetPositions[i].position);
					// The magnet's local rotation is used as is, plus 180 degrees about z when
					// flipInsideNormal is false.
					Vector3 rot = (magnetPositions[i].localRotation.eulerAngles + new Vector3(0,0,flipInsideNormal ? 0 : 180));
					Quaternion tQ = new Quaternion();
					tQ.eulerAngles = rot;

					tInScript.transform.localRotation =  tQ;
				}

				// A null type reaches here after the slot was found, so nothing is placed and the
				// wrap-around retry is skipped.
				if(tInScript == null) 
				{
					Debug.LogWarning ("Bad Transporter name supplied: " + type + " or Bad Transporter type supplied: " + typeEnum);
					return;
				}

				transportersInPositions[i] = (tInScript as Component).gameObject;
				
				// Single transporters are parented to the shared pool parent rather than to the
				// membrane.
				transportersInPositions[i].transform.parent = SimulationManager.poolParent;	

				stTransporter = (tInScript as Component).GetComponent<MembraneObject>();

				if(stTransporter != null)
				{
					// Tells the object its membrane and slot index, which MembraneObject stores
					// for GetMembraneIndex.
					stTransporter.AddToMembrane(this, i);
				}

				break;
				
			}
		}
		if(!sucess && requestPos > 0)
		{
			_AddTransporter(type, typeEnum, 0);
		}
	}


	/// <summary>
	/// Needs two neighbouring empty slots, i and i+1. The loop stops at limit - 1 so i+1 stays in
	/// range. Each half is made separately, parented to the membrane, and registered at its own
	/// index.
	/// </summary>
	protected virtual void _AddSnare(string type = null, MembraneObject typeEnum = null, int requestPos = 0, int range = -1)
	{
		if(transportersInPositions == null || transportersInPositions.Length != magnetPositions.Length)
			Initialize();
		int limit = range;
		
		if(limit < 0 || limit > magnetPositions.Length)
		{
			limit = magnetPositions.Length;
		}
		bool sucess = false;
		for(int i = requestPos; i < limit - 1; i++)
		{
			if(transportersInPositions[i] == null && transportersInPositions[i+1] == null)
			{
				sucess = true;
				MembraneObject tInScript = null;
				if(typeEnum != null)
				{
					tInScript = TransporterFactory.make (typeEnum, magnetPositions[i].position);
					// The first half is turned -90 degrees minus the magnet's z angle, and the
					// second half uses 90 degrees minus it. This makes the two halves mirror each
					// other.
					Vector3 rot = new Vector3(-90f - magnetPositions[i].localRotation.eulerAngles.z, 90f, flipInsideNormal ? 0 : 180);
					Quaternion tQ = new Quaternion();
					tQ.eulerAngles = rot;
					
					tInScript.transform.localRotation =  tQ;
					
					transportersInPositions[i] = (tInScript as Component).gameObject;
					
					transportersInPositions[i].transform.parent = transform;	
					
					stTransporter = transportersInPositions[i].GetComponent<MembraneObject>();
					
					if(stTransporter != null)
					{
						stTransporter.AddToMembrane(this, i);
					}

					tInScript = TransporterFactory.make (typeEnum, magnetPositions[i + 1].position);
					rot = new Vector3(90f - magnetPositions[i+1].localRotation.eulerAngles.z, 90f, flipInsideNormal ? 0 : 180);
					tQ = new Quaternion();
					tQ.eulerAngles = rot;
					
					tInScript.transform.localRotation =  tQ;
					
					transportersInPositions[i + 1] = (tInScript as Component).gameObject;
					
					transportersInPositions[i + 1].transform.parent = transform;	
					
					stTransporter = transportersInPositions[i + 1].GetComponent<MembraneObject>();
					(stTransporter as Snare).isBsnare = true;
					if(stTransporter != null)
					{
						stTransporter.AddToMembrane(this, i + 1);
					}

					break;
					
				}
				if(tInScript == null) 
				{
					Debug.LogWarning ("Bad Transporter name supplied: " + type + " or Bad Transporter type supplied: " + typeEnum);
					return;
				}

				break;
			}
		}
		// With no adjacent free pair and a non-zero start, a single transporter is placed from
		// requestPos instead.
		if(!sucess && requestPos > 0)
		{
			_AddTransporter(type, typeEnum, requestPos);
		}
	}
	
	/// <summary>
	/// True only when exactly count matching objects are present. A count of 0 therefore tests that
	/// none are present.
	/// </summary>
	public bool hasTransporter(string name, int count)
	{
		int transporterCount = 0;
		for(int i = 0; i < transportersInPositions.Length; i++)
		{
			if(transportersInPositions[i] != null)
			if(transportersInPositions[i].GetComponent<Transporter>().name == name)
				transporterCount ++;
		}
		if(transporterCount == count)
			return true;
		
		return false;
	}
	
	public bool hasTransporter(TransporterFactory.Transporters type, int count)
	{
		int transporterCount = 0;
		for(int i = 0; i < transportersInPositions.Length; i++)
		{
			if(transportersInPositions[i] != null)
				if(transportersInPositions[i].GetComponent<Transporter>().typeEnum == type)
					transporterCount++;
		}
		if(transporterCount == count)
			return true;
		
		return false;
	}
	
	public bool hasTransporterInPlace(TransporterFactory.Transporters type, int index)
	{
		// Indices past the last slot yield false.
		if(index < transportersInPositions.Length && transportersInPositions[index] != null)
			if(transportersInPositions[index].GetComponent<Transporter>().typeEnum == type)
				return true;
		
		return false;
	}

	/// <summary>
	/// Compares the slot's MembraneObject component with the given instance, so it matches only
	/// that same object.
	/// </summary>
	public bool hasTransporterInPlace(MembraneObject type, int index)
	{
		if(index < transportersInPositions.Length && transportersInPositions[index] != null)
			if(transportersInPositions[index].GetComponent<MembraneObject>() == type)
				return true;
		
		return false;
	}
	
	/// <summary>
	/// Returns the first match in slot order, or null when none match.
	/// </summary>
	public GameObject GetTransporter(string name)
	{
		for(int i = 0; i < transportersInPositions.Length; i++)
		{
			if(transportersInPositions[i] != null)
				if(transportersInPositions[i].GetComponent<Transporter>().name == name)
			{
				return transportersInPositions[i];
			}
		}
		return null;
	}
	
	public List<GameObject> GetTransporters(string name)
	{
		List<GameObject> returner = new List<GameObject>();
		for(int i = 0; i < transportersInPositions.Length; i++)
		{
			if(transportersInPositions[i] != null)
				if(transportersInPositions[i].GetComponent<Transporter>().name == name)
			{
				returner.Add(transportersInPositions[i]);
			}
		}
		return returner;
	}
	
	/// <summary>
	/// Collects the matches in slot order, and returns an empty list when none match.
	/// </summary>
	public List<GameObject> GetTransporters(TransporterFactory.Transporters name)
	{
		List<GameObject> returner = new List<GameObject>();
		for(int i = 0; i < transportersInPositions.Length; i++)
		{
			if(transportersInPositions[i] != null)
				if(transportersInPositions[i].GetComponent<Transporter>().typeEnum == name)
			{
				returner.Add(transportersInPositions[i]);
			}
		}
		return returner;
	}

	public List<GameObject> GetTransporters(MembraneObject name)
	{
		List<GameObject> returner = new List<GameObject>();
		for(int i = 0; i < transportersInPositions.Length; i++)
		{
			if(transportersInPositions[i] != null)
				if(transportersInPositions[i].GetComponent<MembraneObject>() == name)
				{
					returner.Add(transportersInPositions[i]);
				}
		}
		return returner;
	}
	
	public void RemoveTransporter(string type)
	{
		foreach(GameObject t in transportersInPositions)
		{
			if(t != null)
			{
				string tT = t.GetComponent<Transporter>().type;
				if(type == tT)
				{
				}
			}
		}
	}
	
	public void RemoveTransporter(TransporterFactory.Transporters type)
	{
		foreach(GameObject t in transportersInPositions)
		{
			if(t != null)
			{
				TransporterFactory.Transporters tT = t.GetComponent<Transporter>().typeEnum;
				if(type == tT)
				{
				}
			}
		}
	}
	/// <summary>
	/// Only clears slot references; unlike Reset, the objects are not returned to their pools.
	/// </summary>
	public void RemoveAllTransporters()
	{
		int i = 0;
		foreach(GameObject t in transportersInPositions)
		{
			if(t != null)
			{
				transportersInPositions[i] = null;
			}
			i++;
		}
	}
	
	/// <summary>
	/// Re-shows the hit box unless the background is MembraneOnly, in which case it is left as it
	/// is.
	/// </summary>
	public void Deselect()
	{
		if(selectionHitBox != null)
			if(SimulationManager.currentBackground != SimulationManager.Backgrounds.MembraneOnly)
				selectionHitBox.SetActive(true);
	}
	
	/// <summary>
	/// The previously selected membrane is deselected first, and this one's hit box is hidden while
	/// it stays selected.
	/// </summary>
	public void Select()
	{
		if(SimulationManager.currentlySelectedMembrane != null && SimulationManager.currentlySelectedMembrane != this)
			SimulationManager.currentlySelectedMembrane.Deselect();
		if(selectionHitBox != null)
			if(SimulationManager.currentBackground != SimulationManager.Backgrounds.MembraneOnly)
				selectionHitBox.SetActive(false);
	    SimulationManager.currentlySelectedMembrane = this;
	}
}
