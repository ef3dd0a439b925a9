using System;
using System.Collections;

namespace p
{
	/// 
	/// This class represents a polygon and answers point location
	/// queries on it.<br>
	/// Note that this implementation relies on simple O(n) queries,
	/// this is in order to have simple code which does not contain
	/// any special cases.
	/// 
	sealed class LTE
	{
		private LTF geometry;

		// helper structure
		private LTO[] points;
		private LTW[] segments;
		private LTO minX, maxX, minY, maxY;

		// orientation of the polygon
		internal int bvh;

		public LTE(LTO[] polygon, bool keepOrientation, LTF control)
		{
			geometry = control;
			bool reversed = false;

			// precompute helpers
			int orientation = ComputeOrientation(polygon);

			// When not keeping orientation, a clockwise polygon is reversed so the stored polygon
			// is always in counter-clockwise order with bvh 0.
			if (keepOrientation)
			{
				bvh = orientation;
			} else  
			{
				bvh = 0;				
				if (orientation == 1) 
				{
					reversed = true;
				}
			}

			int n = polygon.Length;
			this.points = new LTO[n];
			segments = new LTW[n];

			System.Collections.IComparer xOrder = geometry.au();
			System.Collections.IComparer yOrder = geometry.av();

			// double bounds
			minX = polygon[0];
			maxX = polygon[0];
			minY = polygon[0];
			maxY = polygon[0];
			for (int k = 0; k < n; k++) 
			{
				LTO point = polygon[k];

				// store the points in reverse order if required
				if (reversed) 
				{
					this.points[n-k-1] = point;
					// Reversing also flips each edge to run toward the former previous point,
					// keeping segments consecutive in the new order.
					segments[n-k-1] = geometry.ct(point, polygon[(k - 1 + n) % n]);
				}
				else
				{
					this.points[k] = point;
					segments[k] = geometry.ct(point, polygon[(k+1) % n]);
				}

				if (xOrder.Compare(point, minX) < 0) 
				{
					minX = point;
				}
				if (xOrder.Compare(point, maxX) > 0)
				{
					maxX = point;
				}
				if (yOrder.Compare(point, minY) < 0)
				{
					minY = point;
				}
				if (yOrder.Compare(point, maxY) > 0)
				{
					maxY = point;
				}
			}
		}

		/// 
		/// Returns 0 if the point lies on the boundary, 1 if it lies inside
		/// and 2 if it lies outside of the polygon.
		/// 
		public int fL(LTO point)
		{
			// first exclude the trivial cases
			System.Collections.IComparer order = geometry.au();
			System.Collections.IComparer yOrder = geometry.av();
			// Uses the x and y orders against the extreme points by x and y as a cheap rejection.
			int cx = order.Compare(point, minX); // outside region evidence if < 0
			int cy = order.Compare(point, maxX); // outside region evidence if > 0
			int cw = yOrder.Compare(point, minY); // outside region evidence if < 0
			int ch = yOrder.Compare(point, maxY); // outside region evidence if > 0

			if (cx < 0 || cy > 0 || cw < 0 || ch > 0)
			{
				return 2;
			}

			// the point lies on the boundary
			for (int g = 0; g < this.segments.Length; g++)
			{
				if (this.segments[g].fD(point)) 
				{
					return 0;
				}
			}

			// count the segments crossed by a ray starting at the point
			order = geometry.au();
			int crossings = 0;
			for (int s = 0; s < this.segments.Length; s++)
			{
				LTW segment = this.segments[s];
				LTO start = segment.d();
				LTO end = segment.b();
				// Vertical edges are skipped; the half-open x range below counts a shared vertex
				// once between adjacent edges.
				int direction = order.Compare(start, end);
				if (direction == 0)
				{
					continue;
				}
				if (direction > 0)
				{
					LTO swap = start;
					start = end;
					end = swap;
				}
				if (order.Compare(start, point) > 0 || order.Compare(point, end) >= 0)
				{
					continue;
				}
				// Counts edges passing below the point, an upward ray test in effect.
				if (geometry.rj(start, end, point) < 0)
				{
					crossings++;
				}
			}

			if (crossings % 2 == 0)
			{
				return 2;
			}
			return 1;
		}

		public int i(LTO point)
		{
			int cat = fL(point);	
			switch(cat) {
			case 2:
				// Outside of a counter-clockwise polygon is negative; with reversed orientation
				// inside and outside swap signs.
				if (bvh == 0) {
					return -1;
				}
				else {
					return 1;
				}
	
			case 1:
				if (bvh == 0) {
					return 1;
				}
				else {
					return -1;
				}
	
			case 0:
				return 0;
		
			default:
				throw new System.Exception("Illegal return value of regionOf: " + cat);				
			}
		}

		public LTO[] fL(LTW segment)
		{
			nx intersections = new nx();
			int index = 0;
			while (index < this.segments.Length) 
			{
				LTO intersection = segment.p(segments[index]);
				if (intersection != null) 
				{
					intersections.Add(intersection);
				}

				index ++;
			}

			return (LTO[])intersections.m(new LTO[intersections.get_Count()]);
		}

		public int X()
		{
			return bvh;
		}

		protected int ComputeOrientation(LTO[] polygon)
		{
			// use the smallest point as reference
			int n = polygon.Length;
			// The lexicographically smallest vertex is a convex corner, so its turn gives the
			// polygon orientation.
			LTO reference = polygon[0];
			int referenceIndex = 0;
			
			System.Collections.IComparer order = geometry.at();
			for (int index = 1; index < n ; index ++)
			{
				LTO candidate = polygon[index];
				if (order.Compare(candidate, reference) < 0) 
				{
					reference = candidate;
					referenceIndex = index;
				}
			}
			
			LTO previous = polygon[referenceIndex > 0 ? referenceIndex - 1 : polygon.Length - 1];
			LTO next;
			int orientation;
			
			// search the next point that is not collinear
			do
			{
				// Starts at the reference itself and advances past collinear neighbors; stops if
				// it wraps back to previous, leaving 0.
				next = polygon[referenceIndex++ % n];
				orientation = geometry.rj(previous, reference, next);
			}
			while (orientation == 0 && next != previous);

			if (orientation < 0) 
			{				
				return 1;
			}
			return 0;
		}
	}
}
