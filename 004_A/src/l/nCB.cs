namespace l
{
	/// <summary>
	/// Describes the area an item may be placed in and the obstacles it has to avoid, both snapped to a grid.
	/// </summary>
	internal sealed partial class nCB
	{
		public ny Area;
		public bool Marked;
		private ny innerGridArea;
		private bool restrictToArea;

		/// <summary>
		/// Whether grid points outside the area are rejected.
		/// </summary>
		public bool RestrictToArea
		{
			get { return restrictToArea; }
			set { restrictToArea = value; }
		}

		public nCB()
		{
			restrictToArea = true;
			Area = null;
			y = new nH();
			g = new nH();
			innerGridArea = null;
		}

		/// <summary>
		/// Calculates the grid cells that are valid for the center of an item of the given size.
		/// </summary>
		internal void CalculateGrid(ny size, double gridSpacing)
		{
			// Half the item size is used twice: to shrink the area to the range of valid centers
			// and to enlarge each obstacle by the same amount.
			double halfWidth = ((nK)size).d / 2d;
			double halfHeight = ((nK)size).A / 2d;
			if (Area != null)
			{
				if (((nK)size).d <= ((nK)Area).d && ((nK)size).A <= ((nK)Area).A)
				{
					// Centers may lie from left + halfWidth to right - halfWidth, so the width
					// shrinks by the item width; e.g. area 100 wide, item 40 wide gives centers
					// from x+20 over a width of 60.
					ny centers = new ny(Area.c_ + halfWidth, Area.w + halfHeight, ((nK)Area).d - ((nK)size).d, ((nK)Area).A - ((nK)size).A);
					innerGridArea = SnapToGrid(centers, gridSpacing, false);
				}
				else if (((nK)size).d <= ((nK)Area).d)
				{
					// The item is taller than the area, so centers are pinned to the area's
					// vertical middle with zero height.
					ny centers = new ny(Area.c_ + halfWidth, Area.w + ((nK)Area).A / 2d, ((nK)Area).d - ((nK)size).d, 0d);
					innerGridArea = SnapToGrid(centers, gridSpacing, false);
				}
				else if (((nK)size).A <= ((nK)Area).A)
				{
					// The item is wider than the area, so centers are pinned to the area's
					// horizontal middle with zero width.
					ny centers = new ny(Area.c_ + ((nK)Area).d / 2d, Area.w + halfHeight, 0d, ((nK)Area).A - ((nK)size).A);
					innerGridArea = SnapToGrid(centers, gridSpacing, false);
				}
				else
				{
					// A null inner area while Area is set is what IsAreaTooSmall reports.
					innerGridArea = null;
				}
			}
			if (y != null)
			{
				for (ng cursor = y.K(); cursor.r; cursor.e())
				{
					ny obstacle = (ny)cursor.t;
					// Growing the obstacle by the item size on each axis turns "item overlaps
					// obstacle" into "center lies inside the enlarged obstacle".
					ny enlarged = new ny(obstacle.c_ - halfWidth, obstacle.w - halfHeight, ((nK)obstacle).d + ((nK)size).d, ((nK)obstacle).A + ((nK)size).A);
					// Snapped obstacles are appended to g on every call and never cleared here, so
					// repeated calls accumulate them.
					g.Add(SnapToGrid(enlarged, gridSpacing, true));
				}
			}
		}

		/// <summary>
		/// Converts a rectangle to grid coordinates, either enclosing it or lying within it.
		/// </summary>
		internal static ny SnapToGrid(ny rect, double gridSpacing, bool enlarge)
		{
			if (rect == null)
			{
				return null;
			}
			// Obstacles are snapped outward and one cell is added to each extent so no blocked
			// point is lost to rounding.
			if (enlarge)
			{
				return new ny(DT.aY(nUn.G(rect.Q / gridSpacing, 198, 142)), DT.aY(nUn.G(rect.R / gridSpacing, 148, 220)),
					DT.aY(@new.q(((nK)rect).m / gridSpacing, 818, 812)) + 1, DT.aY(@new.q(((nK)rect).q / gridSpacing, 63, 33)) + 1);
			}
			// The area is snapped inward so every accepted grid point lies inside it; the extent
			// drops by one cell but never below one.
			return new ny(DT.aY(@new.q(rect.Q / gridSpacing, 260, 282)), DT.aY(@new.q(rect.R / gridSpacing, 593, 591)),
				System.Math.Max(1, DT.aY(nUn.G(((nK)rect).m / gridSpacing, 741, 685)) - 1),
				System.Math.Max(1, DT.aY(System.Math.Floor(((nK)rect).q / gridSpacing)) - 1));
		}

		/// <summary>
		/// Whether an area is set but is too small for the item.
		/// </summary>
		internal bool IsAreaTooSmall()
		{
			return Area != null && innerGridArea == null;
		}

		/// <summary>
		/// Returns the length of the diagonal of the inner grid area, rounded up.
		/// </summary>
		internal int GetAreaDiagonal()
		{
			if (innerGridArea != null)
			{
				return DT.aY(@new.q(DH.NT.I(((nK)innerGridArea).d * ((nK)innerGridArea).d + ((nK)innerGridArea).A * ((nK)innerGridArea).A, 721, '˵'), 283, 261));
			}
			// Without an inner area there is no bound, so the largest int stands in for an
			// unlimited diagonal.
			return int.MaxValue;
		}

		/// <summary>
		/// Whether the given grid point is neither covered by an obstacle nor outside of the area.
		/// </summary>
		internal bool IsAllowed(ni gridPoint)
		{
			if (g != null)
			{
				for (ng cursor = g.K(); cursor.r; cursor.e())
				{
					ny obstacle = (ny)cursor.t;
					if (Contains(obstacle, gridPoint))
					{
						return false;
					}
				}
			}
			// Obstacles are checked first, so a blocked point is rejected even when the area check
			// is switched off.
			if (RestrictToArea && innerGridArea != null)
			{
				return Contains(innerGridArea, gridPoint);
			}
			return true;
		}

		private static bool Contains(ny rect, ni point)
		{
			// Bounds are inclusive on both ends, so a point on the far edge still counts as
			// inside.
			return point.bc >= rect.Q && point.bc - rect.Q <= ((nK)rect).m
				&& point.bd >= rect.R && point.bd - rect.R <= ((nK)rect).q;
		}
	}
}
