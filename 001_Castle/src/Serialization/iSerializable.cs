namespace Castle.Serialization
{
	/// <summary>
	/// Marks a type for cauSerializer: every implementing class is known to its XmlSerializers.
	/// </summary>
	public interface iSerializable
	{
	}
}
