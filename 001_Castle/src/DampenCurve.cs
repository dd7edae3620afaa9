/// <summary>
/// Falls linearly from startVal to zero over timeToExtinguish_Sec; e.g. 10 over 2 s gives slope -5,
/// so 5 at 1 s. valAtPlusInterval advances a stored clock that isDone checks, and valAtTime samples
/// any time without moving it.
/// </summary>
public class DampenCurve
{
	private float startVal;
	private float endTime_Sec;
	private float currentTime_Sec;
	private float slope;
	
	public DampenCurve (float startVal, float timeToExtinguish_Sec)
	{
		this.startVal = startVal;
		this.endTime_Sec = timeToExtinguish_Sec;
		
		slope = -startVal / endTime_Sec;
	}
	
	public float valAtPlusInterval (float incrementTime_Sec)
	{
		currentTime_Sec += incrementTime_Sec;
		if (endTime_Sec <= currentTime_Sec) {
			return 0;	
		}
		
		return  (startVal + slope * currentTime_Sec);
	}

	public float valAtTime (float time_Sec)
	{
		if (endTime_Sec <= time_Sec) {
			return 0;	
		}
		
		return (startVal + slope * time_Sec);
	}
	
	public bool isDone()
	{
		return endTime_Sec <= currentTime_Sec; 
	}
	
}
