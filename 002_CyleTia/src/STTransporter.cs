using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// This is the class that describes transporter proteins in the model. This includes channels, pumps, and cotransporters.
/// </summary>
public class STTransporter : MoleculeInterationObject {
	
	/// <summary>
	/// The direction of flow for the transporter.
	/// </summary>
	public enum TransportDirections{
		InsideToOutside, OutsideToInside
	}

	/// <summary>
	/// The direction of travel. This is for transporters that only move solute in one direction.
	/// </summary>
	public enum OneWayDirections{
		InToCell, OutOfCell
	}

	/// <summary>
	/// The types of animations that can be played by the animator.
	/// </summary>
	public enum  AnimationTypes
	{
		Triggered
	}

	/// <summary>
	/// The net potential built up from this transporter.
	/// </summary>
	public int netPotential;
	
	/// <summary>
	/// A value indicating whether the channel has configured for transporting waste or only nutrients.
	/// </summary>
	public OneWayDirections oneWayDirection;
	
	/// <summary>
	/// All transporter events pass this field as the sender, not this. Listeners receive whatever
	/// it holds.
	/// </summary>
	private STTransporter transporter;
	
	/// <summary>
	/// The TransportEvent is called everytime there is a transport.
	/// </summary>
	public delegate void TransporterDelegate(STTransporter trans);

	/// <summary>
	/// Happens for start of transport event.
	/// </summary>
	public event TransporterDelegate TransportEvent;
	/// <summary>
	/// Happens for end of transport.
	/// </summary>
	public event TransporterDelegate EndTransportEvent;
	/// <summary>
	/// Called when we start transporting.
	/// </summary>
	public event TransporterDelegate StartTransportEvent;

	/// <summary>
	/// Transporter binding atp delegate.
	/// </summary>
	public delegate void TransporterBindDelegate(STTransporter trans, GameObject objBound);
	/// <summary>
	/// Indcates that we bound atp.
	/// </summary>
	public event TransporterBindDelegate BindATPEvent;
	/// <summary>
	/// Inidcates when we bound our ligand.
	/// </summary>
	public event TransporterBindDelegate BindLigandEvent;

	private void TriggerSoluteSetUp (GameObject solute){
	}
	
	/// <summary>
	/// Trigger the first release for the transporter.
	/// </summary>
	/// <param name="index">The number of particles of the type.</param>
	public void TriggerFirstSoluteRelease(int index){
	}
	
	/// <summary>
	/// Trigger the second release for the transporter. This is for when the transport takes two steps.
	/// </summary>
	/// <param name="index">The number of particles of the type.</param>
	public void TriggerSecondSoluteRelease(int index){
	}
	
	/// <summary>
	/// Triggers the release. This is a general use method that controls the opening and closing of release protein.
	/// </summary>
	/// <param name="detector">The sliding door object that moves when the transport occurs.</param>
	/// <param name="originalMat">The particle material that was in the particle.</param>
	/// <param name="endList">The transformation position for the transported particles.</param>
	/// <param name="tempList">The holding transformation positions for transporter particles.</param>
	/// <param name="container">The particle container for the transport particles.</param>
	private void TriggerSoluteRelease(GameObject detector, Material originalMat, List<GameObject> endList, 
			List<GameObject> tempList, ParticleContainer container){
	}
	
	/// <summary>
	/// Returns all solute in temp containers back to their original containers.
	/// </summary>
	public void ReturnAllSolute(){
	}
	
	/// <summary>
	/// Transport the specified solute by swapping their container positions.
	/// </summary>
	/// <param name="m">The MoleculeObject that is transported.</param>
	protected virtual void Transport(STMolecule m)
	{
		// Catch cases where solute produced inside but appears outside (as far as it is concerned).
		if ( membrane.insideRegion.particlesEnum.ContainsKey( m.type ) && membrane.insideRegion.particlesEnum[m.type].Contains( m ) ) {
			// transport from inside to outside
			membrane.insideRegion.removeParticle( m );
			// Remove before add, so the molecule is never counted in both regions at once. The
			// region is chosen by where the molecule is actually listed, not by m.myRegion,
			// because the molecule's own view of its side can be stale.
			membrane.outsideRegion.addParticle( m );

			// Notify the transported particle, listeners should auto attach.
			m.myRegion = membrane.outsideRegion;
		} else if ( membrane.outsideRegion.particlesEnum.ContainsKey( m.type ) && membrane.outsideRegion.particlesEnum[m.type].Contains( m ) ) {
			// transport from outside to inside
			membrane.outsideRegion.removeParticle(m);
			// Same order as the outward branch: take it out of the outside region before adding it
			// inside. A molecule listed in neither region is not moved, but its z is still reset
			// below.
			membrane.insideRegion.addParticle(m);

			// Notify the transported particle, listeners should auto attach.
			m.myRegion = membrane.insideRegion;
		}


		// molecule has been transported; reset z to front
		m.transform.position = new Vector3 (m.transform.position.x, m.transform.position.y, 0);
	}

	/// <summary>
	/// Triggers the transport event.
	/// </summary>
	public void TriggerTransportEvent()
	{
		// An event with no subscribers is null, and invoking it would throw a
		// NullReferenceException. The same guard is used in every Trigger method below.
		if(TransportEvent != null)
			TransportEvent(transporter);
	}

	/// <summary>
	/// Triggers the start transport event.
	/// </summary>
	public void TriggerStartTransportEvent()
	{
		if (StartTransportEvent != null)
			StartTransportEvent (transporter);
	}

	/// <summary>
	/// Triggers the end transport event.
	/// </summary>
	public void TriggerEndTransportEvent()
	{
		if (EndTransportEvent != null)
			EndTransportEvent (transporter);
	}

	/// <summary>
	/// Triggers the bind A TP event.
	/// </summary>
	public void TriggerBindATPEvent(GameObject bound)
	{
		if (BindATPEvent != null)
			BindATPEvent (transporter, bound);
	}

	/// <summary>
	/// Triggers the the event for binding an activator.
	/// </summary>
	/// <param name="bound">The GameObject that was bound to the binding site.</param>
	public void TriggerBindLigandEvent(GameObject bound)
	{
		if (BindLigandEvent != null)
			BindLigandEvent (transporter, bound);
	}

	/// <summary>
	/// Class for holding relevant information about the state of a transporter. This is for save and load type functions.
	/// </summary>
	public class TransporterState{

		/// <summary>
		/// The type of the first solute.
		/// </summary>
		public string firstSoluteType = string.Empty;

		/// <summary>
		/// First solute container.
		/// </summary>
		public ParticleContainer firstSoluteContainer;

		/// <summary>
		/// The type of the second solute. Used for two step transporters only.
		/// </summary>
		public string secondSoluteType = string.Empty;

		/// <summary>
		/// Second solute container.
		/// </summary>
		public ParticleContainer secondSoluteContainer;

		/// <summary>
		/// The ligand bound to our transporter.
		/// </summary>
		public string boundActivator = string.Empty;

		// Values
		/// <summary>
		/// First solute instances count.
		/// </summary>
		public int firstSoluteAmt;
		/// <summary>
		/// Second solute intance count.
		/// </summary>
		public int secondSoluteAmt;
		/// <summary>
		/// The cost of the activator.
		/// </summary>
		public int activatorCost;
		/// <summary>
		/// The activator container.
		/// </summary>
		public ParticleContainer activatorContainer;

		/// <summary>
		/// Initializes a new instance of the <see cref="STTransporter+TransporterState"/> class. If no second solute is 
		/// given, it will be treated as a transporter with a single step for transport. If no activator cotainer or value
		/// is given, it will be treated as not having an activator.
		/// </summary>
		/// <param name="firstType">The type of the first solute.</param>
		/// <param name="firstAmt">The amount term for the first solute.</param>
		/// <param name="firstContainer">The first solute container.</param>
		/// <param name="secType">The type of the second solute.</param>
		/// <param name="secAmt">The amount of the second solute.</param>
		/// <param name="secContainer">The second solute container.</param>
		/// <param name="act">The type of the bound activator.</param>
		/// <param name="actCost">The net gain of transport pushed or pulled by the activator.</param>
		/// <param name="actCont">The activator particle container.</param>
		public TransporterState(string firstType, int firstAmt, ParticleContainer firstContainer, 
								string secType = "", int secAmt = 0, ParticleContainer secContainer = null,
								string act = "", int actCost = 0, ParticleContainer actCont = null){
			// Values are stored exactly as given, with no checks. Null or negative inputs pass
			// through unchanged.
			this.firstSoluteType = firstType;
			this.firstSoluteAmt = firstAmt;
			this.firstSoluteContainer = firstContainer;

			// The defaults "", 0 and null mark a missing second solute. Readers of this state
			// treat that as a one-step transport.
			this.secondSoluteType = secType;
			this.secondSoluteAmt = secAmt;
			this.secondSoluteContainer = secContainer;

			// The defaults "", 0 and null here mark that no activator is bound.
			this.boundActivator = act;
			this.activatorCost = actCost;
			this.activatorContainer = actCont;
		}
	}
	
	/// <summary>
	/// Indication that we want to draw a semi-circle for net forces. Unused in current release, was design cut.
	/// </summary>
	public bool drawNetForceIndicators;

	/// <summary>
	/// Indicates whether or not we transport waste and new molecules both ways.
	/// </summary>
	public bool transportsBothWays = true;
	
	protected override void Awake ()
	{
		// These overrides only chain to the base class. Subclasses overriding Awake, Start or
		// Update should still call base so the shared setup runs.
		base.Awake ();
	}

	protected override void Start ()
	{
		base.Start ();
		
		// This runs after base.Start, so any netPotential set in the inspector or before Start is
		// discarded. Every transporter begins at 0.
		this.netPotential = 0;
	}
	
	protected override void Update ()
	{
		base.Update ();
	}

	/// <summary>
	/// Gets the state of the transporter, including particle counts and containers
	/// </summary>
	/// <returns>The transporter state.</returns>
	public virtual TransporterState GetTransporterState()
	{
		// This is the base default for a transporter with no solutes: empty types, zero amounts
		// and null containers. Under the constructor's rules it reads as single-step with no
		// activator. Subclasses override this to report real counts.
		return new TransporterState( string.Empty, 0, null, string.Empty, 0, null, string.Empty, 0, null );
	}
}
