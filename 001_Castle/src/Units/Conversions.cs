namespace Castle.Units
{
	
	public class Conversions
	{

	/// <summary> Translates a <c>variable(2d)</c> value from screen coordinates to
	///           coordinates relative to the window's parent.
	/// </summary>
	/// <param name="window">The window to use as a reference for the conversion.
	///                      If the window is <c>null</c>, or a toplevel window, then
	///                      the position is treated as a screen space position.</param>
	/// <param name="screenPos">The position to adjust.</param>
	/// <returns>The reference-space transformed point.</returns>
		public static Vector2i convertToLocalPosition(cuiWindow window, Vector2i screenPos)
		{
			// Only the parent's screen position is removed. The window's own position is not. With
			// the parent at (100,50), screen point (130,70) gives (30,20).
			if (window == null || window.Parent == null)
				return screenPos;
			else
				return screenPos - window.Parent.ScreenPos;
		}
		
	/// <summary> Translates a <c>variable(2d)</c> value from coordinates relative
	///           to the window's parent to screen coordinates.
	/// </summary>
	/// <param name="window">The window to use as a reference for the conversion.
	///                      If the window is <c>null</c> or a toplevel window, then the
	///                      point is represented in screen space.</param>
	/// <param name="localPos">The position to adjust.</param>
	/// <returns>The screen-space transformed point.</returns>
		public static Vector2i convertToScreenPosition(cuiWindow window, Vector2i localPos)
		{
			// Inverse of convertToLocalPosition for the same window: (30,20) under a parent at
			// (100,50) gives (130,70).
			if (window == null || window.Parent == null)
				return localPos;
			else
				return window.Parent.ScreenPos + localPos;
		}
	
	}
}
