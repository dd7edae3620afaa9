/*
 * A window anchor binds a target window into a tree of anchors, with a parent and a linked list of
 * sub-anchors. It takes a parent Unity transform, can override the render queue, and reacts to
 * resolution, manager and parent changes. It also holds a layer, a depth and a camera.
 */
using System.Collections.Generic;
using Castle.Units;


namespace Castle {
	public interface cuiWindowAnchor
	{
		cuiAnchoredWindow Target { get; set; }
		void setParentTransform(UnityEngine.Transform transform);
		void addSubAnchor(cuiWindowAnchor anchor);
		void removeSubAnchor(cuiWindowAnchor anchor);
		void removeFromParentAnchor();
		LinkedList<cuiWindowAnchor> getSubAnchor();
		void destroyAnchor();
		void setRenderQueueOverride( bool set, int renderQueue );
		void applyRenderQueue();
		void handleResolutionChange( Vector2i resolution );
		void WindowManagerChange( cuiManagedObject sender );
		void ParentChange( cuiWindow sender );
		cuiWindowAnchor Parent { get; set; }
		void updateWindowActiveRec ( bool parentActive );
		void update();
		UnityEngine.Vector3 getCorner(int corner);
		// render properties
		int Layer { get; set; }
		float Depth { get; set; }
		cuiWindowManagerCamera WindowManagerCamera { get; set; }
	} //end cuiWindowAnchor
}
