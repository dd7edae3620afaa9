/*
 * Serializable objects that also keep their last serialization time as a string.
 */
namespace Castle.Serialization
{
	public interface iSerializableDated : iSerializable
	{
		string LastSerializationDateTime { get; set; }
	} //end iSerializableDated
}
