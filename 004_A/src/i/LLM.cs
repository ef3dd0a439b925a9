/*
 * Classifies points against a polygon held as a vertex array and an edge array built through a
 * geometry kernel. The constructor measures the polygon's turn at its lowest vertex. It either
 * records that turn in c, or reverses the vertex order so the stored ring has one fixed
 * orientation. It also keeps the extreme vertices on each axis. nu(point) rejects a point by those
 * extremes, then tests the edges, then counts crossings, and w turns that region code into a
 * signed answer that c can flip.
 */
namespace i 
{ 
	internal sealed class LLM 
	{ 
		private LLL geometry;
		
		private LLN[] points;
		
		private LLB[] edges;
		
		private LLN minX;
		
		private LLN maxX;
		
		private LLN minY;
		
		private LLN maxY;
		
		internal int c;
		
		public LLM(LLN[] polygon, bool keepOrientation, LLL kernel)
		{
			System.Collections.IComparer xOrder;
			System.Collections.IComparer yOrder;
			int count;
			int i;
			
			geometry = kernel;
			c = 0;
			bool reversed = false;
			int orientation = OrientationOf(polygon);
			// With keepOrientation the measured orientation is kept in c and then zeroed, so the
			// vertices are stored as given; otherwise an orientation of 1 reverses them.
			if (keepOrientation)
			{
				c = orientation;
				orientation = 0;
			}
			
			if (orientation == 1)
				reversed = true;
			
			count = polygon.Length;
			points = new LLN[count];
			edges = new LLB[count];
			
			xOrder = geometry.au();
			yOrder = geometry.av();
			minX = polygon[0];
			maxX = polygon[0];
			minY = polygon[0];
			maxY = polygon[0];
			for (i = 0; (i < count); i++)
			{
				LLN point = polygon[i];
				if (xOrder.Compare(point, minX) < 0)
					minX = point;
				
				if (xOrder.Compare(point, maxX) > 0)
					maxX = point;
				
				if (yOrder.Compare(point, minY) < 0)
					minY = point;
				
				if (yOrder.Compare(point, maxY) > 0)
					maxY = point;
				
				// Reversed storage puts vertex i at slot count-i-1 and joins it to its
				// predecessor, so each stored edge still runs from a slot to the next slot; for
				// count 4 and i 0, vertex 0 lands in slot 3 with an edge to vertex 3, which sits
				// in slot 0.
				if (reversed)
				{
					points[count - i - 1] = point;
					edges[count - i - 1] = geometry.MO(point, polygon[((i - 1 + count) % count)]);
				}
				else
				{
					points[i] = point;
					edges[i] = geometry.MO(point, polygon[((i + 1) % count)]);
				}
			}
		}
		
		/// <summary>
		/// Returns 2 for a point outside the polygon, 0 for a point on an edge and 1 for a point
		/// inside.
		/// </summary>
		public int nu(LLN point)
		{
			System.Collections.IComparer order = geometry.au();
			System.Collections.IComparer yOrder = geometry.av();
			int toMinX = order.Compare(point, minX);
			int toMaxX = order.Compare(point, maxX);
			int toMinY = yOrder.Compare(point, minY);
			int toMaxY = yOrder.Compare(point, maxY);
			// A point beyond the extreme vertices on either axis cannot be inside, so 2 is
			// returned before any edge work.
			if (toMinX < 0 || toMaxX > 0 || toMinY < 0 || toMaxY > 0)
				return 2;
			
			int i;
			// The boundary test runs first, so a point on an edge gets 0 rather than a
			// crossing-count result.
			for (i = 0; (i < edges.Length); i++)
			{
				if (edges[i].nY(point))
					return 0;
			}
			
			System.Collections.IComparer xOrder = geometry.au();
			int crossings = 0;
			for (i = 0; (i < edges.Length); i++)
			{
				LLB edge = edges[i];
				LLN start = edge.d();
				LLN end = edge.b();
				// Edges whose ends have equal x are skipped, and the rest are ordered left to
				// right, so the half-open range start <= x < end counts a vertex between a left
				// edge and a right edge only once.
				int direction = xOrder.Compare(start, end);
				if (direction == 0)
					continue;
				if (direction > 0)
				{
					LLN swap = start;
					start = end;
					end = swap;
				}
				
				if (xOrder.Compare(start, point) > 0 || xOrder.Compare(point, end) >= 0)
					continue;
				// Only edges with kY(start, end, point) negative are counted, which is one side of
				// each left-to-right edge; an odd total means inside.
				if (geometry.kY(start, end, point) >= 0)
					continue;
				crossings++;
			}
			
			if ((crossings % 2) == 0)
				return 2;
			return 1;
		}
		
		/// <summary>
		/// With c equal to 0 this gives 1 inside, -1 outside and 0 on the boundary; a nonzero c
		/// swaps the first two.
		/// </summary>
		public int w(LLN point)
		{
			int region = nu(point);
			switch (region)
			{
				
				case 2:  { if (c == 0)
						return  - 1; else return 1; }
				
				case 1:  { if (c == 0)
						return 1; else return  - 1; }
				
				case 0:  { return 0; }
				
				default: 
				{
					throw new System.Exception(Leh.Q<object, object>("Illegal return value of regionOf: ", (object)region, 853, '\u0313'));
				}
				
			}
		}
		
		/// <summary>
		/// Collects, in edge order, every point that segment.X reports for an edge; a null from X
		/// means that edge is not met.
		/// </summary>
		public LLN[] nu(LLB segment)
		{
			BM result = new BM();
			int i;
			for (i = 0; i < edges.Length; i++)
			{
				LLN intersection;
				if ((intersection = segment.X(edges[i])) != null)
					result.Add(intersection);
			}
			return (LLN[])result.u(new LLN[result.get_Count()]);
		}
		
		public int r()
		{
			return c;
		}
		
		/// <summary>
		/// Finds the first vertex that at() orders lowest, with ties keeping the earlier one. It
		/// then walks the vertices from that one onward until kY(previous, lowest, next) is nonzero
		/// or the walk reaches previous. A negative turn gives 1 and anything else gives 0.
		/// </summary>
		private int OrientationOf(LLN[] polygon)
		{
			int count = polygon.Length;
			LLN lowest = polygon[0];
			int lowestIndex = 0;
			int i;
			System.Collections.IComparer order = geometry.at();
			for (i = 1; (i < count); i++)
			{
				LLN point = polygon[i];
				if (order.Compare(point, lowest) >= 0)
					continue;
				lowest = point;
				lowestIndex = i;
			}
			
			LLN previous = polygon[(lowestIndex > 0 ? lowestIndex - 1 : polygon.Length - 1)];
			LLN next;
			int orientation;
			do
			{
				next = polygon[(lowestIndex++ % count)];
				orientation = geometry.kY(previous, lowest, next);
			}
			while (orientation == 0 && (object) next != (object) previous);
			
			if (orientation < 0)
				return 1;
			return 0;
		}
	} 
}
