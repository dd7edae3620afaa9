/*
 * Names four camera clear options; in this order Skybox is 0 and Nothing is 3.
 */
namespace Castle
{
	public enum cuiCameraClearFlags
	{
		Skybox,
		SolidColor,
		Depth,
		Nothing
	}
}
