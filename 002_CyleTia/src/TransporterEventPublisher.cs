/// <summary>Raises TransporterConditionEvent for a transporter whose condition is met.</summary>
public class TransporterEventPublisher
{
	public delegate void transporterConditionDelegate(Transporter trans);
	public event transporterConditionDelegate TransporterConditionEvent;

	public void publish(Transporter trans)
	{
		if (TransporterConditionEvent != null)
		{
			TransporterConditionEvent(trans);
		}
	}
}
