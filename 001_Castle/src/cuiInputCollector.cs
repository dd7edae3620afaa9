/*
 * Declares an input source that returns key, mouse and touch events and raw typed text.
 */
using Castle.Units;
using System.Collections.Generic;
namespace Castle
{
	public interface cuiInputCollector
	{
		void collect();

		List<cuiKeyEvent.KeyState> getKeyEvents();

		List<cuiMouseEvent.MouseState> getMouseEvents();

		cuiTouchGroupEvent getTouchEvents();

		string getRawKeyStroke();

		/// <summary>
		/// The mouse position depends on the viewport passed in.
		/// </summary>
		Vector2i getMousePos(cuiViewport viewport);
	}
}
