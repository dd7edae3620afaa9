using UnityEngine;
using System;

/// <summary>
/// This class keeps a set of points with the largest charge correspoding to the highest(most-positive) 
/// voltage level.This is the same class as VoltageTracker but it allows you to set it's 
/// ParticleContainers outside and inside via the constructor and includes convenience methods that use 
/// the setting if needed. 
/// </summary>
public class MembraneVoltageTracker : VoltageTracker
{
    //holds the outside
    private ParticleContainer outside;
    public ParticleContainer Outside
    {
        get { return outside; }
        set { outside = value; }
    }
    //holds the inside
    private ParticleContainer inside;
    public ParticleContainer Inside
    {
        get { return inside; }
        set { inside = value; }
    }


    /// <summary>
    /// Constructors to make MVT. The last one lets the caller specify the 
    /// endpoints of the line going through the points.
    /// </summary>
    public MembraneVoltageTracker() : base() { }

    public MembraneVoltageTracker(ParticleContainer _outside, ParticleContainer _inside) 
    {
        Outside = _outside;
        Inside = _inside;
    }

    public MembraneVoltageTracker(ParticleContainer _outside, ParticleContainer _inside, int anionCount, int cationCount,
                                    float leastNegativeVoltage, float mostNegativeVoltage)
        : base(anionCount, cationCount, leastNegativeVoltage, mostNegativeVoltage) 
    {
        Outside = _outside;
        Inside = _inside;
    }

    /// <summary>
    /// Reset the range using the contained particle containers for the cationMinChargeCount and anion combinations.
    /// If the cargecounts for each container have changed this will reset the range with the new charges.
    /// If the particleContainers (inside and outside) are not null then the range will be reset and true is returned,
    /// otherwise false.
    /// </summary>
    public bool resetRangeByContain(float leastNegativeVoltage, float mostNegativeVoltage)
    {
        if (outside != null && inside != null)
        {
            list.Clear();

            //this doesn't need to be smarter like the other resetRange because this is an internal thing
            //which doesn't accept custom setup from the user though you can get the list then edit it.
            list.Add(new VoltagePoint(-1 * (inside.AnionChargeCount() + outside.AnionChargeCount()), mostNegativeVoltage));
            list.Add(new VoltagePoint(inside.CationChargeCount() + outside.CationChargeCount(), leastNegativeVoltage));

            return true;
            
        }
        return false;
    }// end resetRangeByContain()

    /// <summary>
    /// Given the Outside and Inside, will compute the MembraneVoltage and return it.
    /// </summary>
    public float MembraneVoltage
    {
        get 
        { 
            // Net charge is inside minus outside. PositiveInfinity marks unset containers, the
            // same sentinel EqPotTracker uses.
            if(outside != null && inside != null)
                return getVoltage(inside.getCharge() - outside.getCharge());
            else
                return Single.PositiveInfinity;
        }
    }

}// end MembraneVoltageTracker
