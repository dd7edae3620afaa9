using UnityEngine;

namespace Castle.Units
{
    /// <summary>
    /// An axis-aligned integer rectangle. Both constructors that take corners keep UpperLeft
    /// no greater than BottomRight on each axis. The intersection methods do the same unless the
    /// regions do not overlap, in which case the result contains no point.
    /// </summary>
    public class BoundingRegioni
    {
		public Vector2i UpperLeft = new Vector2i(0, 0);
		public Vector2i BottomRight = new Vector2i(0, 0);

		#region constructors

		public BoundingRegioni (Vector2i _UpperLeft, Vector2i _BottomRight)
		{
			update(_UpperLeft, _BottomRight);
		}
				
		public BoundingRegioni (BoundingRegioni copy)
		{
			UpperLeft = new Vector2i(copy.UpperLeft);
			BottomRight = new Vector2i(copy.BottomRight);
		}
		
		public BoundingRegioni(Regioni region)
		{
            UpperLeft = new Vector2i(region.Position);
            // The region's far corner is its position plus its size.
            BottomRight = new Vector2i(region.Size + region.Position);
		}
		#endregion

		/* void update(Vector2i _UpperLeft, Vector2i _BottomRight) */
		#region
		public void update(Vector2i _UpperLeft, Vector2i _BottomRight)
		{
			// The given vectors are stored without copying, so the swaps below also change the
			// caller's vectors.
			UpperLeft = _UpperLeft;
			BottomRight = _BottomRight;
			
			if (BottomRight.x < UpperLeft.x)
			{
				int x = BottomRight.x;
				BottomRight.x = UpperLeft.x;
				UpperLeft.x = x;
			}
			
			if (BottomRight.y < UpperLeft.y)
			{
				int y = BottomRight.y;
				BottomRight.y = UpperLeft.y;
				UpperLeft.y = y;
			}
		}
		#endregion

		/* public bool contains(Vector2i pos) */
		#region
		public bool contains(Vector2i pos)
		{
			// Both edges are inclusive, so a point on the border counts as inside.
			return (UpperLeft.x <= pos.x && pos.x <= BottomRight.x) &&
				   (UpperLeft.y <= pos.y && pos.y <= BottomRight.y);
		}
		#endregion
		
		/* public void applyIntersect(BoundingRegioni region) */
		#region
		public void applyIntersect(BoundingRegioni region)
		{
			UpperLeft.x = UpperLeft.x <= region.UpperLeft.x ? region.UpperLeft.x : UpperLeft.x;
			UpperLeft.y = UpperLeft.y <= region.UpperLeft.y ? region.UpperLeft.y : UpperLeft.y;
			BottomRight.x = BottomRight.x >= region.BottomRight.x ? region.BottomRight.x : BottomRight.x;
			BottomRight.y = BottomRight.y >= region.BottomRight.y ? region.BottomRight.y : BottomRight.y;
			
			// When the two regions do not overlap on an axis, BottomRight is left one less than
			// UpperLeft on that axis, so the region contains no point.
			if (BottomRight.x < UpperLeft.x)
			{
				BottomRight.x = UpperLeft.x - 1;
			}
			
			if (BottomRight.y < UpperLeft.y)
			{
				BottomRight.y = UpperLeft.y - 1;
			}
		}
		#endregion
		
		/* public BoundingRegioni intersect(BoundingRegioni region) */
		#region
		public BoundingRegioni intersect(BoundingRegioni region)
		{
			Vector2i upperLeft = new Vector2i();;
			upperLeft.x = UpperLeft.x <= region.UpperLeft.x ? region.UpperLeft.x : UpperLeft.x;
			upperLeft.y = UpperLeft.y <= region.UpperLeft.y ? region.UpperLeft.y : UpperLeft.y;

			Vector2i bottomRight = new Vector2i();
			bottomRight.x = BottomRight.x >= region.BottomRight.x ? region.BottomRight.x : BottomRight.x;
			bottomRight.y = BottomRight.y >= region.BottomRight.y ? region.BottomRight.y : BottomRight.y;
			
			if (bottomRight.x < upperLeft.x)
			{
				bottomRight.x = upperLeft.x - 1;
			}
			
			if (bottomRight.y < upperLeft.y)
			{
				bottomRight.y = upperLeft.y - 1;
			}

			BoundingRegioni result = new BoundingRegioni(this);
			result.UpperLeft = upperLeft;
			result.BottomRight = bottomRight;
			return result;
		}
		#endregion

        /* public string ToString() */
        #region
        public string ToString()
        {
            return string.Format("{0},{1}   {2},{3}", UpperLeft.x, UpperLeft.y, BottomRight.x, BottomRight.y);
        }
        #endregion
    }
}
