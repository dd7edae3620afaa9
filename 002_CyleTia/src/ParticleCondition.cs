using System.Collections.Generic;

/// <summary>A test on a particle container that ParticleEventPublisher runs on each container event.</summary>
public abstract class ParticleCondition
{
	/// <summary>Names of the containers the condition is about.</summary>
	public List<string> containers = new List<string>();

	public abstract bool isTriggered(ParticleContainer pc);

	public virtual ParticleConditionEventDesc getDescription()
	{
		return new ParticleConditionEventDesc(containers, this);
	}
}

/// <summary>Triggered when a container holds at least threshold particles of one type.</summary>
public class ThresholdParticleCondition : ParticleCondition
{
	public ParticleFactory.ParticleEnum type;
	public int threshold;

	public ThresholdParticleCondition() { }

	public ThresholdParticleCondition(ParticleFactory.ParticleEnum type, int threshold)
	{
		this.type = type;
		this.threshold = threshold;
	}

	public override bool isTriggered(ParticleContainer pc)
	{
		List<STMolecule> list;
		if (pc == null || pc.particlesEnum == null || !pc.particlesEnum.TryGetValue(type, out list))
		{
			return false;
		}
		return list.Count >= threshold;
	}
}
