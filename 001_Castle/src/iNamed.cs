/*
 * Anything that exposes a readable and writable string Name.
 */
namespace Castle
{
	public interface iNamed 
	{
		string Name { get; set; }
	}
}
