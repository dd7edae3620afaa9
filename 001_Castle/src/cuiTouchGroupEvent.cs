/*
 * Holds one frame's touches as a single input event, keyed by finger id so that each finger has at
 * most one touch. A null dictionary becomes an empty one.
 */
using System.Collections.Generic;

namespace Castle
{
	/// <summary>
	/// The touches of one frame, by finger id.
	/// </summary>
	public class cuiTouchGroupEvent : cuiInputEvent
	{
		private Dictionary<int, cuiTouchEvent> touches;

		public cuiTouchGroupEvent(Dictionary<int, cuiTouchEvent> touches)
		{
			this.touches = touches != null ? touches : new Dictionary<int, cuiTouchEvent>();
		}

		public override InputEventType getInputEventType()
		{
			return InputEventType.TouchGroup;
		}

		public IEnumerable<cuiTouchEvent> Touches
		{
			get { return touches.Values; }
		}

		public int Count
		{
			get { return touches.Count; }
		}

		public cuiTouchEvent getTouch(int fingerID)
		{
			cuiTouchEvent touch;
			// Null when the finger has no touch in this frame.
			return touches.TryGetValue(fingerID, out touch) ? touch : null;
		}
	}
}
