using UnityEngine;

/// <summary>A channel that opens by the charge across its membrane.</summary>
public interface VoltageGateInterface
{
	int localCharge { get; set; }
	int openThreshold { get; set; }
	bool voltageGateOpen { get; set; }
	VoltageTracker voltageTracker { get; set; }

	void ActivateGate();
	void ProcessGate();
}

/// <summary>A channel whose gate stays open for a time, then closes.</summary>
public interface TimerGatedInterface
{
	float timeOpen { get; set; }
	float timer { get; set; }
	bool timerGateOpen { get; set; }
}

/// <summary>A channel that opens while ligands are bound to its slots.</summary>
public interface STLigandGatedInterface
{
	int bindingSlots { get; set; }
	int openSlots { get; set; }
	STMolecule[] bonded { get; set; }
	float bondedTimer { get; set; }
	float bondLength { get; set; }
	Transform[] ligandDetectors { get; set; }

	void DetectLigand();
	void AcceptLigand(STMolecule m, int index);
	void RemoveLigands();
}

/// <summary>A transporter that a bound toxin blocks.</summary>
public interface STBlockingToxinInterface
{
	int toxinBindingSlots { get; set; }
	int toxinOpenSlots { get; set; }
	STMolecule[] toxinsBonded { get; set; }
	float toxinBondedTimer { get; set; }
	float toxinBondLength { get; set; }
	Transform[] toxinDetectors { get; set; }
	bool blocked { get; set; }

	void InitializeBlockingInterface();
	void DetectToxin();
	void AcceptToxin(STMolecule m, int index);
	void RemoveToxin();
}

/// <summary>A transporter blocked by a toxin from inside the cell (marker).</summary>
public interface STIntraCellularBlockingToxinInterface
{
}

/// <summary>A transporter that a toxin holds back by an amount.</summary>
public interface STInhibitoryToxinInterface
{
	float inhibitionAmount { get; set; }

	void InitializeInhibitoryInterface();
	void ProcessInhibitoryInterface();
}
