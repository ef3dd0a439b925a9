/*
 * Turns a target region and a list of exclusion rectangles into grid-cell constraints on where the
 * center of a box of a given size may go. ComputeRegions fills the zoomed rectangles that
 * IsUnresolved, GetRegionRadius and IsPointAllowed read, so it runs first. It insets the region by
 * half the box on each side and snaps it inward to the grid. It also grows each exclusion
 * rectangle by half the box and snaps it outward. IsPointAllowed then tests a grid point against
 * both, in grid units.
 */
using System;

using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms;

internal class RegionFinder
	{
		private bool IsGrabNodes()
		{
			return grabNodes;
		}
		virtual internal void  SetActive(bool active)
		{
			grabNodes = active;
		}
		/// <summary>
		/// w and h are half the box size; the center area is the region inset by them, snapped
		/// inward with zoom as the cell size.
		/// </summary>
		virtual internal void  ComputeRegions(YRectangle boundingBox, double zoom)
		{
			double w = boundingBox.Width / 2.0;
			double h = boundingBox.Height / 2.0;
			// Example: region (0,0,100,60) and a 40 by 20 box give the center area (20,10,60,40).
			// When only one dimension fits, the other collapses to zero size at the region's
			// middle. When neither fits, the result is null and IsUnresolved reports true.
			if (this.convexHull != null)
			{
				// compute the new 'convex hull' as a rectangle
				if (boundingBox.Width <= this.convexHull.Width &&
					boundingBox.Height <= this.convexHull.Height)
				{
					// it fits into the convex hull
					YRectangle hole = new YRectangle(this.convexHull.X + w, this.convexHull.Y + h, this.convexHull.Width - boundingBox.Width, this.convexHull.Height - boundingBox.Height);
					zoomedConvexHull = SnapToGrid(hole, zoom, false);
				}
				else if (boundingBox.Width <= this.convexHull.Width)
				{
					// it fits into the convex hull if moved closer vertically
					YRectangle hole = new YRectangle(this.convexHull.X + w, this.convexHull.Y + this.convexHull.Height / 2.0, this.convexHull.Width - boundingBox.Width, 0.0);
					// SnapToGrid turns this zero height into one cell, since its Max keeps sizes
					// at least 1.
					zoomedConvexHull = SnapToGrid(hole, zoom, false);
				}
				else if (boundingBox.Height <= this.convexHull.Height)
				{
					// it fits into the convex hull if moved closer horizontally
					YRectangle hole = new YRectangle(this.convexHull.X + this.convexHull.Width / 2.0, this.convexHull.Y + h, 0.0, this.convexHull.Height - boundingBox.Height);
					zoomedConvexHull = SnapToGrid(hole, zoom, false);
				}
				else
				{
					zoomedConvexHull = null;
				}
			}
			
			// Each exclusion rectangle grows by half the box on every side, so a center outside it
			// keeps the whole box off the rectangle. Results are appended to zoomedConvexHulls,
			// which is never cleared, so zones from earlier calls remain.
			if (convexHulls != null)
			{
				// compute the zoomed exclusion zones (holes)
				ICursor cursor = convexHulls.Cursor();
				while (cursor.Ok)
				{
					YRectangle rect = (YRectangle) cursor.Current;
					YRectangle hole = new YRectangle(rect.X - w, rect.Y - h, rect.Width + boundingBox.Width, rect.Height + boundingBox.Height);
					zoomedConvexHulls.Add(SnapToGrid(hole, zoom, true));
					cursor.Next();
				}
			}
		}
		
		/// <summary>
		/// Converts r to grid cells of size zoom. With round set it grows outward: floor the
		/// origin, ceil the size and add one. Otherwise it shrinks inward: ceil the origin, floor
		/// the size, subtract one, at least 1. Example: r (15,15,50,50), zoom 10 gives (1,1,6,6)
		/// covering 10–70 outward, or (2,2,4,4) covering 20–60 inward.
		/// </summary>
		static internal YRectangle SnapToGrid(YRectangle r, double zoom, bool round)
		{
			if (r == null)
				return null;
			
			if (round)
			{
				return new YRectangle((double) LangSupport.TruncateToInt(System.Math.Floor(r.OriginX / zoom)), (double) LangSupport.TruncateToInt(System.Math.Floor(r.OriginY / zoom)), (double) (LangSupport.TruncateToInt(System.Math.Ceiling(r.WidthValue / zoom)) + 1), (double) (LangSupport.TruncateToInt(System.Math.Ceiling(r.HeightValue / zoom)) + 1));
			}
			
			return new YRectangle((double) LangSupport.TruncateToInt(System.Math.Ceiling(r.OriginX / zoom)), (double) LangSupport.TruncateToInt(System.Math.Ceiling(r.OriginY / zoom)), System.Math.Max(1, LangSupport.TruncateToInt(System.Math.Floor(r.WidthValue / zoom)) - 1), System.Math.Max(1, LangSupport.TruncateToInt(System.Math.Floor(r.HeightValue / zoom)) - 1));
		}
		virtual internal bool IsUnresolved()
		{
			// True when a region is set but the box fits it in neither dimension.
			return convexHull != null && zoomedConvexHull == null;
		}
		virtual internal int GetRegionRadius()
		{
			// The zoomed region's diagonal in grid units, rounded up; for example 3 by 4 gives 5.
			// With no zoomed region the result is Int32.MaxValue.
			if (zoomedConvexHull != null)
			{
				return LangSupport.TruncateToInt(System.Math.Ceiling(System.Math.Sqrt(zoomedConvexHull.Width * zoomedConvexHull.Width + zoomedConvexHull.Height * zoomedConvexHull.Height)));
			}
			return Int32.MaxValue;
		}
		virtual internal bool IsPointAllowed(YPoint point)
		{
			// A point inside any grown exclusion zone, edges included, is rejected first.
			// Otherwise, with GrabNodes true and a zoomed region present, the point must lie in
			// that region; with GrabNodes false, any point outside the zones passes.
			if (zoomedConvexHulls != null)
			{
				ICursor cursor = zoomedConvexHulls.Cursor();
				while (cursor.Ok)
				{
					if (Contains((YRectangle) cursor.Current, point))
						return false;
					cursor.Next();
				}
			}
			return !IsGrabNodes() || zoomedConvexHull == null || Contains(zoomedConvexHull, point);
		}
		
		private static bool Contains(YRectangle rect, YPoint p)
		{
			// Bounds are inclusive on all four sides.
			return p.X >= rect.OriginX && p.X - rect.OriginX <= rect.WidthValue && p.Y >= rect.OriginY && p.Y - rect.OriginY <= rect.HeightValue;
		}
		/// <summary>
		/// Target region in layout coordinates; null makes ComputeRegions skip the region step.
		/// </summary>
		internal YRectangle convexHull;
		/// <summary>
		/// Exclusion rectangles in layout coordinates; null makes ComputeRegions skip them.
		/// </summary>
		internal YList convexHulls;
		internal bool restricted;
		private YList zoomedConvexHulls;
		/// <summary>
		/// Inset, grid-snapped region set by ComputeRegions; null when the box fits in neither
		/// dimension or nothing has been computed.
		/// </summary>
		internal YRectangle zoomedConvexHull;
		internal bool newGraph;
		private bool grabNodes = true;	// means : node might not be in the convexHull
		
		// The names the node placer and the partial layout use for the fields above.
		internal YRectangle Region { get { return convexHull; } set { convexHull = value; } }
		/// <summary>
		/// These properties alias the fields; IsStrict and AllowsFallback both come from restricted
		/// and are always opposite.
		/// </summary>
		internal YList OuterRegion { get { return convexHulls; } set { convexHulls = value; } }
		internal bool IsStrict { get { return restricted; } }
		internal bool AllowsFallback { get { return !restricted; } }
		internal bool Restricted { get { return restricted; } set { restricted = value; } }
		internal bool GrabNodes { get { return grabNodes; } set { grabNodes = value; } }

		/// <summary>
		/// Both lists start empty and non-null.
		/// </summary>
		public RegionFinder()
		{
			convexHulls = new YList();
			zoomedConvexHulls = new YList();
		}
	}
