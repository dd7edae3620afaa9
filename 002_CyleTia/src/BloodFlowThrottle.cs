/*
 * When enabled at any quality level below the highest, deactivates the first throttle[k] blood
 * cell objects in each of the four arrays, with their children, so lower settings show fewer
 * cells.
 */
using UnityEngine;


public class BloodFlowThrottle : MonoBehaviour
{
	/// <summary>
	/// Needs at least four counts, and each count must not exceed the length of its array.
	/// </summary>
	public int[] throttle;
	public GameObject[] BloodCells1;
	public GameObject[] BloodCells2;
	public GameObject[] BloodCells3;
	public GameObject[] BloodCells4;

	void OnEnable ()
	{
		if (QualitySettings.GetQualityLevel() < QualitySettings.names.Length - 1)
		{
			for (int i = 0;  i < throttle[0]; i++)
				BloodCells1[i].SetActiveRecursively (false);
			for (int i = 0;  i < throttle[1]; i++)
				BloodCells2[i].SetActiveRecursively (false);
			for (int i = 0;  i < throttle[2]; i++)
				BloodCells3[i].SetActiveRecursively (false);
			for (int i = 0;  i < throttle[3]; i++)
				BloodCells4[i].SetActiveRecursively (false);
		}
	}
}
