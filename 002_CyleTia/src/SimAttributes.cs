/// <summary>
/// Declares an empty class with only a parameterless constructor.
/// </summary>
public class SimAttributes
{
	public SimAttributes()
	{
	}
}
