/*
 * Declares a window exposing an untyped camera object and a camera-change event.
 */
namespace Castle
{
	public interface cuiCameraWindowInteface
	{
		object Camera
		{
			get;
		}

		event Defines.BasicWindowDelegate onCameraChange;
	}
}
