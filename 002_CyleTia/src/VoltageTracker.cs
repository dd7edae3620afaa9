using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps a set of points (net charge, voltage), ordered by charge, and gives the voltage of a net
/// charge by linear interpolation between the two points around it; charges beyond the ends take
/// the end voltage.
/// </summary>
public class VoltageTracker
{
	public struct VoltagePoint
	{
		public readonly int charge;
		public readonly float voltage;

		public VoltagePoint(int _charge, float _voltage)
		{
			charge = _charge;
			voltage = _voltage;
		}
	}

	protected List<VoltagePoint> list = new List<VoltagePoint>();

	public VoltageTracker() { }

	/// <summary>A line from (-anionCount, mostNegativeVoltage) to (cationCount, leastNegativeVoltage).</summary>
	public VoltageTracker(int anionCount, int cationCount, float leastNegativeVoltage, float mostNegativeVoltage)
	{
		list.Add(new VoltagePoint(-anionCount, mostNegativeVoltage));
		list.Add(new VoltagePoint(cationCount, leastNegativeVoltage));
	}

	/// <summary>Voltage of a net charge; PositiveInfinity when no point is set.</summary>
	public float getVoltage(float charge)
	{
		if (list.Count == 0)
		{
			return Single.PositiveInfinity;
		}
		list.Sort((a, b) => a.charge.CompareTo(b.charge));
		if (charge <= list[0].charge)
		{
			return list[0].voltage;
		}
		if (charge >= list[list.Count - 1].charge)
		{
			return list[list.Count - 1].voltage;
		}
		int index = 1;
		while (list[index].charge < charge)
		{
			index++;
		}
		VoltagePoint lo = list[index - 1];
		VoltagePoint hi = list[index];
		float m = (hi.voltage - lo.voltage) / (hi.charge - lo.charge);
		return lo.voltage + m * (charge - lo.charge);
	}
}
