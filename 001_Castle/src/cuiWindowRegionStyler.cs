/*
 * Combines the position and size stylers and adds a calculation for the whole region.
 */
using Castle.Generics;
using Castle.Units;

namespace Castle
{
	public interface cuiWindowRegionStyler : cuiWindowPositionStyler, cuiWindowSizeStyler
	{
		bool calculateRegion( cuiWindow window, WindowRegion region, out WindowRegion newRegion );
	} //end cuiWindowRegionStyler
}
