/*
 * Position stylers output a new region through an out parameter and return a bool.
 */
using Castle.Units;

using Region   = Castle.Units.WindowRegion;

namespace Castle
{
	public interface cuiWindowPositionStyler
	{
		bool calculatePosition( cuiWindow window, Region region, out Region newRegion );
	} //end cuiWindowPositionStyler
}
