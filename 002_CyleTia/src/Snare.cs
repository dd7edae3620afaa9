/*
 * Adds the isBsnare flag, which subclasses read to choose their membrane orientation.
 */
using UnityEngine;
public class Snare : MoleculeInterationObject
{
	public bool isBsnare;

	protected override void Start()
	{
		base.Start();
	}
	protected override void Update()
	{
		base.Update();
	}
}
