using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// This class has the same constructor as the MembraneVoltageTracker.
/// Instead of keeping track of a Membranes potential, it tracks an ions 
/// equilibrium potential at that location. This is a useful tool for setting up
/// a simulation since most of the molecules in this simulation are known to be at
/// equilibrium at their start. Using the Nernst Equation for equilibrium this class
/// allows the user to place a small number of points and to use a linear interpolation
/// between those points to get the corresponding voltage for a given ratio of 
/// inside ion count to outside ion count. 
/// </summary>
public class EqPotTracker
{
    //charge ratio Inside / Outside
    public struct EqPotPoint
    {
        public readonly float ratio;
        public readonly float voltage;
        public EqPotPoint(float _ratio, float _voltage)
        {
            ratio = _ratio;
            voltage = _voltage;
        }
    }

    /// <summary>
    /// holds all the points for each ion. The list for each ion is guaranteed to 
    /// be in order of smallest ratio(inside/outside) to greatest.
    /// </summary>
    Dictionary<ParticleFactory.ParticleEnum, List<EqPotPoint>> ParticlePotentials = new Dictionary<ParticleFactory.ParticleEnum, List<EqPotPoint>>();
    /// <summary>
    /// Returns the live dictionary, so callers who edit it can break the ratio ordering that
    /// lookups rely on.
    /// </summary>
    public Dictionary<ParticleFactory.ParticleEnum, List<EqPotPoint>> PotentialDict
    {
        get
        {
            return this.ParticlePotentials;
        }
    }

    public EqPotTracker() { }

    /// <summary>
    /// the constructor takes in the least negative ratio(inside/outside) and least negative voltage point as well as 
    /// the most negative ratio(inside/outside) and most negative voltage point. It is predicted that these two points 
    /// should be the two most contrasting situations in that the ion will be the least likely to flow in one direction.
    /// For example if you add the least negative Na ratio point of [In][Out]={10,1} and voltage=90
    /// and if you add the most negative Na ratio point of [In][Out]={1,10} and voltage=-30
    /// the get call will be able to use simple Linear interpolation to determine what voltage would be needed to give equilibrium
    /// for extracellular sodium oncentrations that are not 10 times less in the inside compared to the outside.
    /// 
    /// If for example, a user had a virtual environment with sodium, the user could call this constructor with {Na+, {1,160},{30,1.5},-60,40}.
    /// and later be able to call getEqPotential(Na+, 30, 1.5) and get 40 for 30mM of Na inside versus 1.5 mM of Na outside.
    /// </summary>
    public EqPotTracker(ParticleFactory.ParticleEnum ion, Vector2 leastNegRatio, Vector2 mostNegRatio, float leastNegativeVoltage, float mostNegativeVoltage)
    {
        ParticlePotentials.Clear();
        // Each Vector2 is (inside, outside) counts, so a y of 0 yields an infinite ratio.
        resetRange(ion, (leastNegRatio.x) / (leastNegRatio.y), (mostNegRatio.x) / (mostNegRatio.y), leastNegativeVoltage, mostNegativeVoltage);
    }

    /// <summary>
    /// Allows the user to add more points that lie in between the original points provided by the constructor.
    /// For example, in the constructor example above, you could add a middle point at {30, 30} representing the situation 
    /// when the catalyst has been activated and the environment is equilibrium by setting that middle point's voltage to 0.
    /// Once the molecule is at equilibrium, in the example a user could also call getEqPotential(Na+, 30, 30) and the result would be 0 given
    /// the added middle point. This way a user can create specialized behaviors for their environment. A straight line could be created using the original two points
    /// which could then be compared to another similar environment where above -10mV a drug was added behind the membrane to cause the 
    /// cell to become super polarized and not be able to continue it's voltage level past -10mV. Instead of being given a potential of 40 when 30 Na+
    /// were placed inside it would be given a value of -10.
    /// </summary>
    /// <param name="insideCount">count of ions inside the cell</param>
    /// <param name="outsideCount">count of ions outside the cell</param>
    /// <param name="voltage">equilibrium potential for that amount of ions</param>
    public void addPoint(ParticleFactory.ParticleEnum ion, float insideCount, float outsideCount, float voltage)
    {
        if (!ParticlePotentials.ContainsKey(ion))
        {
            UnityEngine.Debug.LogError("No range setup for " + ion.ToString() + ". You need to resetRange or use the Constructor before adding a point.");
            return;
        }
        // Points outside the open range between the current endpoints, or equal to either end, are
        // dropped silently. That keeps the endpoints as the first and last entries.
        float newRatio = (insideCount) / (outsideCount);
        if (newRatio > ParticlePotentials[ion][0].ratio)
        {
            if (newRatio < ParticlePotentials[ion][ParticlePotentials[ion].Count - 1].ratio)
            {
                int i = 0;
                // Inserts before the first larger ratio, so a duplicate interior ratio goes after
                // the existing one.
                while (i < ParticlePotentials[ion].Count)
                {
                    if (newRatio < ParticlePotentials[ion][i].ratio)
                        break;
                    i++;
                }
                ParticlePotentials[ion].Insert(i, new EqPotPoint(newRatio, voltage));
            }
        }
    }

    /// <summary>
    /// Returns the most negative voltage is the range of voltages for the tracked ion.
    /// This is useful when needing to know the start or end range of voltages when displaying
    /// a type of graph that is based off input voltage level.
    /// </summary>
    public float GetMostNegativeVoltage(ParticleFactory.ParticleEnum ion)
    {
        // Throws when the ion has no range, because the indexer is used before the count check.
        if (ParticlePotentials[ion].Count > 0)
            return ParticlePotentials[ion][0].voltage;
        return 0;
    }// end GetMostNegativeVoltage()

    /// <summary>
    /// Returns the least negative voltage is the range of voltages for the tracked ion.
    /// This is useful when needing to know the start or end range of voltages when displaying
    /// a type of graph that is based off input voltage level.
    /// </summary>
    public float GetLeastNegativeVoltage(ParticleFactory.ParticleEnum ion)
    {
        if (ParticlePotentials[ion].Count > 0)
            return ParticlePotentials[ion][ParticlePotentials[ion].Count - 1].voltage;
        return 0;
    }// end GetLeastNegativeVoltage()

    /// <summary>
    /// Exactly the same as using the constructor(with less parameters). This method allows you to reset the existing range/points created for this tracker.
    /// Reset the range for this ion. This function insures that there are only two points in the range.
    /// If points were added they will be cleared.
    /// </summary>
    public void resetRange(ParticleFactory.ParticleEnum ion, float leastRatio, float mostRatio, float leastNegativeVoltage, float mostNegativeVoltage)
    {
        if(ParticlePotentials.ContainsKey(ion))
            ParticlePotentials[ion].Clear();
        else
            ParticlePotentials.Add(ion, new List<EqPotPoint>());
        //Add the inital points for this ion.
        ParticlePotentials[ion].Insert(0, new EqPotPoint(leastRatio, leastNegativeVoltage));
        ParticlePotentials[ion].Add(new EqPotPoint(mostRatio, mostNegativeVoltage));
    }// end resetRange()

    /// <summary>
    /// Clear all the points for all ions in the tracker.
    /// </summary>
    public void clearAllPoints()
    {
        ParticlePotentials.Clear();
    }// end clearAllPoints()

    /// <summary>
    /// This will keep the range for this ion, but clear the points in between the two tracked endpoints.
    /// </summary>
    public void clearPoints(ParticleFactory.ParticleEnum ion)
    {
        //Remove points that are between the least and most.
        //length is total points, -2 for not removing the tracked end points.
        ParticlePotentials[ion].RemoveRange(1, ParticlePotentials[ion].Count - 2);
    }// end clearPoints()

    /// <summary>
    /// Given an ion and the count of inside and outside ions, it finds if the ratio of inside/outside falls between any 
    /// points saved and if not it uses the closest line to interpolate voltage.
    /// </summary>
    public float getEqPotential(ParticleFactory.ParticleEnum ion, int insideCount, int outsideCount)
    {
        //make sure we have the data loaded for the particle asked
        if (ParticlePotentials.ContainsKey(ion) && ParticlePotentials[ion].Count != 0)
        {
            // An outside count of 0 gives infinity, or NaN when both counts are 0. NaN fails every
            // comparison below and falls through to PositiveInfinity.
            float curRatio = ((float)insideCount) / ((float)outsideCount);
            //check for edge cases in the data first.

            //if the ratio is least negative
            if (curRatio <= ParticlePotentials[ion][0].ratio)
            {
                return ParticlePotentials[ion][0].voltage;
            }
            //if the ratio is most negative
            else if (curRatio >= ParticlePotentials[ion][ParticlePotentials[ion].Count-1].ratio)
            {
                return ParticlePotentials[ion][ParticlePotentials[ion].Count-1].voltage;
            }
            //if the ratio is in between least and most then you must find which line to interpolate across.
            else if (ParticlePotentials[ion].Count >= 2)
            {
                //while the index is less than the count you keep increasing it until the list is done
                int index = 0;
                // The loop breaks at the first point with a larger ratio, so index is always at
                // least 1 here and index - 1 is valid. For points (0.1, -60) and (20, 40), a ratio
                // of 10 gives about -9.7.
                while (index < ParticlePotentials[ion].Count)
                {
                    //find the first point whose ratio is greater than the given ratio
                    if (ParticlePotentials[ion][index].ratio > curRatio)
                        break; //you found the max of the two because it is greater than ur given
                    index++;
                }

                //if you searched through the whole list you must  be greater than the max ratio in the list.
                if (index >= ParticlePotentials[ion].Count)
                    index = ParticlePotentials[ion].Count - 1;

                //Using the equation of a line between these two points you can give them to a linear function for easy computations.
                float m = ((ParticlePotentials[ion][index].voltage - ParticlePotentials[ion][index - 1].voltage) /
                          (ParticlePotentials[ion][index].ratio - ParticlePotentials[ion][index - 1].ratio));
                // This is the intercept of the line through the lower point.
                float b = ParticlePotentials[ion][index - 1].voltage - (m * ParticlePotentials[ion][index - 1].ratio);
                return (m * curRatio) + b;
            }
        }
        else //dont have the param asked
            UnityEngine.Debug.LogWarning("Can't get equilibrium potential. No range setup for " + ion.ToString());

        //something went wrong from above, possibly a configuration by the user !!!.
        return Single.PositiveInfinity; //returning this makes it a lot easier to tell if something is wrong.
    }//end function getEqPotential()


    /// <summary>
    /// Returns the middle potential Points that have been setup for that ion, without the two end points. The List is internally in order by ratio(inside/outside).
    /// </summary>
    /// <param name="ion">Particle to get points for.</param>
    /// <returns>List of EqPotPoint for that ion inside the dictionary</returns>
    public List<EqPotPoint> GetEqPotPoints(ParticleFactory.ParticleEnum ion)
    {
        List<EqPotPoint> MiddlePoints = new List<EqPotPoint>();

        // Throws when the ion has no range. The list that comes back is a copy, so editing it does
        // not change the tracker.
        if (ParticlePotentials[ion].Count > 2)
            for (int ind=1; ind<(ParticlePotentials[ion].Count-1); ind++)
                MiddlePoints.Add(ParticlePotentials[ion][ind]);

        return MiddlePoints;
    }// end GetEqPotPoints()

}// end EqPotTracker class
