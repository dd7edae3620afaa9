/*
 * Size stylers output a new window region through an out parameter and return a bool.
 */
using Castle.Units;

namespace Castle
{
	public interface cuiWindowSizeStyler
	{
		bool calculateSize( cuiWindow window, WindowRegion region, out WindowRegion newRegion );
	} //end cuiWindowSizeStyler
}
