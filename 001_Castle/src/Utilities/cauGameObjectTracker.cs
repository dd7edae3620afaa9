using Castle.Units;
using Castle.Generics;
using UnityEngine;

namespace Castle.Utilities {
/**
 * makes a cuiWindow track a position of a game object.
 *
 *	0. when OnPositionEvent is generated, fires an onScreenPosEvent.
 *	1. when onPositionEvent is called, set the specified window's screen position to a world-to-screen position.
 *
 ***/
	public interface cauGameObjectTracker {
		/// <summary>
		/// Tracks a game object and reports its screen position; TargetWindow is the window that is
		/// moved to follow it.
		/// </summary>
		GameObject SourceGameObject { get; }
		Vector2i ScreenPos { get; }
		event Defines.OnPositionDelegate onScreenPosEvent;
		cuiWindow TargetWindow { get; set; }
		/// <summary>
		/// Offset is in whole pixels and RelativeOffset in floats; both shift the tracked position.
		/// </summary>
		Vector2i Offset { get; set; }
		Vector2f RelativeOffset { get; set; }
	}

}
