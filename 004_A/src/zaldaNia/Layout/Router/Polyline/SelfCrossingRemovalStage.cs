/*
 * Runs an optional core layouter and then straightens each edge's path by cutting out loops where
 * the path crosses itself. For every edge, RemoveSelfCrossing is called repeatedly. Each call
 * numbers the path's segments, lets IntersectionAlgorithm report crossing pairs to a
 * CrossingFinder, and splices the path at the crossing whose segments lie farthest apart. The
 * calls repeat while a pass saw more than one crossing. When enabled, ShortcutSegmentCrossings
 * then makes one more pass that cuts a single loop formed by a vertical and a horizontal segment
 * two positions apart.
 */
namespace zaldaNia.Layout.Router.Polyline
{
	using System;
	
	using zaldaNia.Algorithms;
	using zaldaNia.Algorithms.Geometry;
	using zaldaNia.Layout;
	
	/// <summary>  Layout stage that removes self-crossings from the paths of the edges.
	/// </summary>
	internal class SelfCrossingRemovalStage:AbstractLayoutStage
	{
		/// <summary>
		/// When true, DoLayout follows the loop removal for each edge with one
		/// ShortcutSegmentCrossings pass.
		/// </summary>
		private readonly bool shortcutSegmentCrossings;
		
		internal SelfCrossingRemovalStage(bool shortcutSegmentCrossings)
		{
			this.shortcutSegmentCrossings = shortcutSegmentCrossings;
		}
		
		/// <summary>
		/// Key of an optional data provider giving each edge its EdgeLayoutDescriptor; when it is
		/// registered, the first and last segments are treated specially in the crossing test.
		/// </summary>
		public static readonly System.Object LAYOUT_DESCRIPTOR_DPKEY = "y.layout.router.polyline.SelfCrossingRemovalStage.LAYOUT_DESCRIPTOR_DPKEY";
		
		public override bool CanLayout(LayoutGraph graph)
		{
			// Without a core layouter this stage only edits existing paths, so any graph is
			// accepted.
			if (CoreLayouter == null)
			{
				return true;
			}
			else
			{
				return CoreLayouter.CanLayout(graph);
			}
		}
		
		public override void DoLayout(LayoutGraph graph)
		{
			if (CoreLayouter != null)
			{
				// The core layouter runs first so that the crossing removal works on the paths it
				// produced.
				CoreLayouter.DoLayout(graph);
			}
			
			for (EdgeCursor ec = graph.Edges(); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				// Each call removes at most one loop and returns true only when its pass saw two
				// or more crossings, so this keeps going until a pass finds at most one.
				while (RemoveSelfCrossing(edge, graph))
				{
				}
				if (shortcutSegmentCrossings)
				{
					ShortcutSegmentCrossings(edge, graph);
				}
			}
		}
		
		/// <summary>  Replaces the first pair of segments that lie one segment apart and overlap
		/// by the corner point of the vertical and the horizontal segment.
		/// </summary>
		private void ShortcutSegmentCrossings(Edge edge, LayoutGraph graph)
		{
			YPoint[] points = graph.GetPath(edge).ToArray();
			
			// Segment i spans points i to i+1 and is compared with segment i+2; stopping at
			// Length-4 keeps points[i+3] in range, and paths of fewer than four points are
			// skipped.
			for (int i = 0; i <= points.Length - 4; i++)
			{
				LineSegment first = new LineSegment(points[i], points[i + 1]);
				LineSegment second = new LineSegment(points[i + 2], points[i + 3]);
				// Either segment may be the vertical one; if both are vertical or both horizontal,
				// one of these stays null and the pair is skipped.
				LineSegment vertical = EdgeRouter.IsVertical(first) ? first : (EdgeRouter.IsVertical(second) ? second : null);
				LineSegment horizontal = EdgeRouter.IsHorizontal(first) ? first : (EdgeRouter.IsHorizontal(second) ? second : null);
				if (vertical == null || horizontal == null)
				{
					continue;
				}
				
				double minY = Math.Min(vertical.FirstEndPoint.Y, vertical.SecondEndPoint.Y);
				double maxY = Math.Max(vertical.FirstEndPoint.Y, vertical.SecondEndPoint.Y);
				double x = vertical.FirstEndPoint.X;
				double minX = Math.Min(horizontal.FirstEndPoint.X, horizontal.SecondEndPoint.X);
				double maxX = Math.Max(horizontal.FirstEndPoint.X, horizontal.SecondEndPoint.X);
				double y = horizontal.FirstEndPoint.Y;
				
				// Strict comparisons require each segment to pass through the other's interior;
				// touching at an end point does not count.
				if (minY < y && maxY > y && minX < x && maxX > x)
				{
					// Points i+1 and i+2 are replaced by the crossing point. Example:
					// (0,0),(0,10),(5,5),(-5,5) at i=0 becomes (0,0),(0,5),(-5,5).
					YList path = new YList();
					for (int j = 0; j <= i; j++)
					{
						path.Add(points[j]);
					}
					path.Add(new YPoint(x, y));
					for (int j = i + 3; j < points.Length; j++)
					{
						path.Add(points[j]);
					}
					graph.SetPath(edge, path);
					// Only the first matching pair is replaced per call.
					return;
				}
			}
		}
		
		/// <summary>  Removes the loop between the two crossing segments that lie farthest apart.
		/// Returns whether further crossings were found.
		/// </summary>
		private bool RemoveSelfCrossing(Edge edge, LayoutGraph graph)
		{
			YPointPath path = PathUtil.GetPath(graph, edge);
			int segmentCount = path.Length() - 1;
			// A path with fewer than four segments is returned unchanged with false.
			if (segmentCount < 4)
			{
				return false;
			}
			
			IDataProvider descriptorProvider = graph.GetDataProvider(LAYOUT_DESCRIPTOR_DPKEY);
			EdgeLayoutDescriptor descriptor = descriptorProvider == null ? null : (EdgeLayoutDescriptor) descriptorProvider.Get(edge);
			
			YList segments = new YList();
			// Indices are 1-based: segment k runs from point k-1 to point k, which the splice
			// below relies on.
			int index = 1;
			for (ILineSegmentCursor sc = path.LineSegments(); sc.Ok; sc.Next(), index++)
			{
				LineSegment segment = sc.LineSegment;
				// With a descriptor, the reserve for the first segment is the minimal first
				// segment length plus the source halo on the side it leaves through, chosen by the
				// sign of DeltaY and then DeltaX; deltas within 1e-06 count as zero.
				if (index == 1 && descriptor != null)
				{
					double sourceLength = descriptor.MinimalFirstSegmentLength;
					NodeHalo sourceHalo = NodeHalo.GetHalo(graph, edge.Source);
					if (segment.DeltaY > 1e-06)
					{
						sourceLength += sourceHalo.Bottom;
					}
					else if (segment.DeltaY < -1e-06)
					{
						sourceLength += sourceHalo.Top;
					}
					else if (segment.DeltaX > 1e-06)
					{
						sourceLength += sourceHalo.Right;
					}
					else
					{
						sourceLength += sourceHalo.Left;
					}
					
					// A reserve that is not positive or not shorter than the segment leaves the
					// first segment out of the crossing test entirely. Example: length 10 with
					// reserve 4 tests only the part from 4 to 10.
					if (sourceLength > 0d && sourceLength < segment.Length())
					{
						YVector direction = segment.ToYVector();
						direction.Normalize();
						direction.Scale(sourceLength);
						YPoint start = YVector.Add(segment.FirstEndPoint, direction);
						segments.Add(new IndexedSegment(start, segment.SecondEndPoint, index));
					}
				}
				else if (index == segmentCount && descriptor != null)
				{
					// For the last segment the reserve is the minimal last segment length plus the
					// target halo on the side the segment enters from; a reserve outside (0,
					// length) leaves it out of the test.
					double targetLength = descriptor.MinimalLastSegmentLength;
					NodeHalo targetHalo = NodeHalo.GetHalo(graph, edge.Target);
					if (segment.DeltaY > 1e-06)
					{
						targetLength += targetHalo.Top;
					}
					else if (segment.DeltaY < -1e-06)
					{
						targetLength += targetHalo.Bottom;
					}
					else if (segment.DeltaX > 1e-06)
					{
						targetLength += targetHalo.Left;
					}
					else
					{
						targetLength += targetHalo.Right;
					}
					
					if (targetLength < segment.Length() && targetLength > 0d)
					{
						YVector direction = new YVector(segment.FirstEndPoint, segment.SecondEndPoint);
						direction.Normalize();
						direction.Scale(targetLength);
						YPoint end = YVector.Add(segment.SecondEndPoint, direction);
						segments.Add(new IndexedSegment(segment.FirstEndPoint, end, index));
					}
				}
				else
				{
					// Middle segments, and the end segments when no descriptor is registered, are
					// tested whole.
					segments.Add(new IndexedSegment(segment, index));
				}
			}
			
			CrossingFinder finder = new CrossingFinder();
			IntersectionAlgorithm.Intersect(segments, finder);
			// The finder keeps the crossing pair with the largest index distance, so the widest
			// loop is cut first.
			Crossing crossing = finder.crossing;
			if (crossing != null)
			{
				YPoint[] points = path.ToArray();
				YList newPath = new YList();
				// Keeps the points up to the start of the lower segment, the crossing point, and
				// the points from the end of the higher segment on. Example: segments 2 and 5
				// crossing keep points 0 and 1, the crossing, then point 5 onward.
				for (int i = 0; i < crossing.MinIndex; i++)
				{
					newPath.Add(points[i]);
				}
				newPath.Add(crossing.Intersection);
				for (int i = crossing.MaxIndex; i < points.Length; i++)
				{
					newPath.Add(points[i]);
				}
				graph.SetPath(edge, newPath);
			}
			
			// True only when this pass recorded two or more crossing pairs, which makes DoLayout
			// run another pass on the new path.
			return finder.moreCrossings;
		}
		
		/// <summary>  Remembers the crossing of the segments with the largest index distance.
		/// </summary>
		private class CrossingFinder:IntersectionAlgorithm.IIntersectionHandler
		{
			/// <summary>
			/// Best crossing so far; null until the first intersecting pair is reported.
			/// </summary>
			internal Crossing crossing;
			internal bool moreCrossings;
			
			internal CrossingFinder()
			{
				crossing = null;
				moreCrossings = false;
			}
			
			public virtual void CheckIntersection(object first, object second)
			{
				IndexedSegment a = (IndexedSegment) first;
				IndexedSegment b = (IndexedSegment) second;
				YPoint intersection = LineSegment.GetIntersection(a, b);
				if (intersection != null)
				{
					// GetIntersection reports no point at a segment's ends, so adjacent segments,
					// which meet only at their shared end point, never count here.
					int distance = Math.Abs(b.Index - a.Index);
					if (crossing != null)
					{
						// Set on any intersecting pair after the first, whether or not it replaces
						// the stored crossing.
						moreCrossings = true;
					}
					// A tie in distance keeps the earlier crossing. Example: pairs (1,4), (2,6)
					// and (3,5) keep (2,6), whose distance is 4.
					if (crossing == null || distance > crossing.Distance)
					{
						crossing = new Crossing(a, b, intersection, distance);
					}
				}
			}
		}
		
		/// <summary>
		/// Line segment tagged with its 1-based position in the path, so that a crossing can be
		/// mapped back to point indices.
		/// </summary>
		private class IndexedSegment:LineSegment
		{
			internal readonly int Index;
			
			internal IndexedSegment(LineSegment segment, int index):this(segment.FirstEndPoint, segment.SecondEndPoint, index)
			{
			}
			
			internal IndexedSegment(YPoint first, YPoint second, int index):base(first, second)
			{
				this.Index = index;
			}
		}
		
		/// <summary>
		/// Crossing point of two indexed segments; MinIndex and MaxIndex give the segment range
		/// that the splice removes.
		/// </summary>
		private class Crossing
		{
			internal readonly IndexedSegment first;
			internal readonly IndexedSegment second;
			internal readonly YPoint Intersection;
			internal readonly int Distance;
			
			internal Crossing(IndexedSegment first, IndexedSegment second, YPoint intersection, int distance)
			{
				this.first = first;
				this.second = second;
				this.Intersection = intersection;
				this.Distance = distance;
			}
			
			public virtual int MinIndex
			{
				get
				{
					return Math.Min(first.Index, second.Index);
				}
			}
			
			public virtual int MaxIndex
			{
				get
				{
					return Math.Max(first.Index, second.Index);
				}
			}
		}
	}
}
