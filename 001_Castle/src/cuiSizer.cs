///<summary>
///The purpose of a sizer is to update its ownder state based on its size and
///the parents size. The more specific the sizer, the more specialized this can become.
///</summary>


using UnityEngine;

using Castle;
using Castle.Units;

namespace Castle
{
	public class cuiSizer : cuiObject
	{
		public cuiSizer()
		{
		}

		/// <summary>
		/// Sizer helpers work in the parent's local coordinates; with no parent the result is
		/// (0,0).
		/// </summary>
		public static void centerOnParent(cuiWindow window)
		{
			window.Pos = cuiSizer.getCenterOnParent(window);
		}

		public static Vector2i getCenterOnParent(cuiWindow window)
		{
			cuiWindow parent = window.Parent;
			if(parent != null)
			{
				return cuiSizer.getCenterOnParent(parent.Size, window.Size);
			}
			return new Vector2i(0, 0);
		}

		/// <summary>
		/// Offset = parent/2 - child/2, with each half truncated separately, e.g. parent 101 and
		/// child 50 give 50 - 25 = 25.
		/// </summary>
		public static Vector2i getCenterOnParent(Vector2i parent, Vector2i child)
		{
			Vector2i pos = new Vector2i(0,0);
			//Lets do a simple construction to justify this decision:
			// If we want our island object to relative to our image, like:
			//  ____
			// ! +  !   +
			//  ____    !
			//  ^ ^     !
			//  | Offset|
			//  |_______|
			// To construct that:
			//  Offset = ImgSz/2 - IslandSz/2
			//
			//Math.Floor so it doesn't look off when drawing, probably wont do anything..
			//, but just in case Sze%2==1
			pos.x += (int)(parent.x * 0.5f) - (int)(child.x * 0.5f);
			pos.y += (int)(parent.y * 0.5f) - (int)(child.y * 0.5f);
			return pos;
		}

		/// <summary>
		/// Centres on x and places y at a fixed pixel value; without a parent the window goes to
		/// (0,0).
		/// </summary>
		public static void centerHorizontalOnParent(cuiWindow window, int vertical)
		{
			Vector2i pos = new Vector2i(0,0);
			cuiWindow parent = window.Parent;
			if(parent != null)
			{
				Vector2i sz = parent.Size;
				//Lets do a simple construction to justify this decision:
				// If we want our island object to relative to our image, like:
				//  ____
				// ! +  !   +
				//  ____    !
				//  ^ ^     !
				//  | Offset|
				//  |_______|
				// To construct that:
				//  Offset = ImgSz/2 - IslandSz/2
				//
				//Math.Floor so it doesn't look off when drawing, probably wont do anything..
				//, but just in case Sze%2==1
				pos.x += (int)(sz.x * 0.5f) - (int)(window.Size.x * 0.5f);
				pos.y = vertical;
			}
			window.Pos = pos;
		}
		
		/// <summary>
		/// Here vertical is a fraction of parent height, e.g. 0.25 of 400 gives y 100.
		/// </summary>
		public static void centerHorizontalOnParent(cuiWindow window, float vertical)
		{
			Vector2i pos = new Vector2i(0,0);
			cuiWindow parent = window.Parent;
			if(parent != null)
			{
				Vector2i sz = parent.Size;
				//Lets do a simple construction to justify this decision:
				// If we want our island object to relative to our image, like:
				//  ____
				// ! +  !   +
				//  ____    !
				//  ^ ^     !
				//  | Offset|
				//  |_______|
				// To construct that:
				//  Offset = ImgSz/2 - IslandSz/2
				//
				//Math.Floor so it doesn't look off when drawing, probably wont do anything..
				//, but just in case Sze%2==1
				pos.x += (int)(sz.x * 0.5f) - (int)(window.Size.x * 0.5f);
				pos.y = (int)(parent.Size.y * vertical);
			}
			window.Pos = pos;
		}
	}
}
