using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helper structure that ties containers and conditions together.
/// </summary>
public class ParticleConditionEventDesc
{
    public ParticleCondition condition;
    public List<string> containers = new List<string>();
    public ParticleConditionEventDesc(List<string> cont, ParticleCondition cond) 
    {
        // The caller's list is stored by reference, which replaces the empty list made at
        // construction.
        containers = cont;
        condition = cond;
    }
}
