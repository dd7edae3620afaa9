/*
 * Declares a control reporting its native size, an untyped resource and input obstruction.
 */
using Castle.Units;
namespace Castle
{
	public interface cuiGraphicControlInterface
	{
		Vector2i getNativeSize();

		bool ObstructInputEvents
		{
			get;
			set;
		}

		object Resource
		{
			get;
		}

	}

}
