using Castle.Units;

namespace Castle
{
	/// <summary>
	/// One finger's touch in a frame: its id, where it is (screen pixels, y down) and its phase.
	/// </summary>
	public class cuiTouchEvent : cuiInputEvent
	{
		public enum TouchState { BEGAN, MOVED, STATIONARY, ENDED, CANCELED, ERROR }

		private int fingerID;
		private Vector2f pos;
		private TouchState state;

		public cuiTouchEvent(int fingerID, Vector2f pos, TouchState state)
		{
			this.fingerID = fingerID;
			this.pos = pos;
			this.state = state;
		}

		public cuiTouchEvent(cuiTouchEvent copy)
		{
			fingerID = copy.fingerID;
			pos = copy.pos;
			state = copy.state;
			TimeStamp = copy.TimeStamp;
		}

		public override InputEventType getInputEventType()
		{
			return InputEventType.Touch;
		}

		public int FingerID
		{
			get { return fingerID; }
		}

		public Vector2f Pos
		{
			get { return pos; }
			set { pos = value; }
		}

		public TouchState State
		{
			get { return state; }
			set { state = value; }
		}

		/// <summary>
		/// True in the frame the finger touches down.
		/// </summary>
		public bool touchDown()
		{
			return state == TouchState.BEGAN;
		}

		public override string ToString()
		{
			return fingerID + ":" + state + "@" + pos;
		}
	}
}
