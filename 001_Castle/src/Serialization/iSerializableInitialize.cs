/*
 * Dated serializable objects that add an init step returning a bool.
 */
namespace Castle.Serialization
{
	public interface iSerializableInitialize : iSerializableDated
	{
		bool init();
	} //end iSerializableInitialize
}
