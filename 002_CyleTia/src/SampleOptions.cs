/// <summary>
/// What a profiler sample marks: the start or end of a step, or a label the user types.
/// </summary>
public static class SampleOptions
{
	public enum Option
	{
		Start,
		End,
		Other
	}
}
