/*
 * Exposes a window layer number and its camera culling mask.
 */
namespace Castle
{
	public interface cuiWindowLayer
	{
		int             Layer { get; }
		int             LayerCullingMask { get; }
	} //end cuiWindowLayer
}
