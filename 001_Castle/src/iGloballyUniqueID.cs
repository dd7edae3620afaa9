/*
 * Objects with a settable string UID and a call to generate one.
 */
namespace Castle
{
	public interface iGloballyUniqueID
	{
		string UID { get; set; }
		void generateGUID();
	}
}
