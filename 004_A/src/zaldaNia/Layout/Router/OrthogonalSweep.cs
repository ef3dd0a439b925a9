using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router
{
	/// <summary>
	/// Turns a set of horizontal and vertical segments into a graph: <see cref="Run"/> puts a node
	/// at every segment end, every fixed point on a segment and every place where two segments meet
	/// or cross, and an edge between each two neighbouring nodes along a segment. The bus
	/// representations use it to rebuild a bus from the routed paths of its edges.
	/// </summary>
	/// <remarks>
	/// Points are compared by value, so the paths should be rounded first
	/// (<c>OrthogonalRouting.RoundPoints</c>). The edges are directed away from one inner node of
	/// each connected part, so every other node has an incoming edge; a node at a segment end is
	/// reached through the edge of its segment.
	/// </remarks>
	internal class OrthogonalSweep
	{
		private sealed class Segment
		{
			internal readonly YPoint start;
			internal readonly YPoint end;
			internal readonly bool vertical;
			internal readonly bool isFixed;

			internal Segment(YPoint p1, YPoint p2, bool isFixed)
			{
				vertical = p1.X == p2.X;
				// Each segment runs from its smaller to its larger coordinate.
				bool ordered = vertical ? p1.Y <= p2.Y : p1.X <= p2.X;
				start = ordered ? p1 : p2;
				end = ordered ? p2 : p1;
				this.isFixed = isFixed;
			}

			internal double Low => vertical ? start.Y : start.X;

			internal double High => vertical ? end.Y : end.X;

			internal double Position => vertical ? start.X : start.Y;

			internal bool Contains(YPoint p)
			{
				double along = vertical ? p.Y : p.X;
				double across = vertical ? p.X : p.Y;
				return across == Position && along >= Low && along <= High;
			}
		}

		/// <summary>The graph <see cref="Run"/> builds.</summary>
		internal LayoutGraph layoutGraph;

		/// <summary>The nodes of <see cref="layoutGraph"/> by their location (<see cref="YPoint"/>).</summary>
		internal HashMap nodesByPoint;

		private readonly List<Segment> segments = new List<Segment>();
		private readonly List<YPoint> fixedPoints = new List<YPoint>();

		internal OrthogonalSweep()
		{
			layoutGraph = new DefaultLayoutGraph();
			nodesByPoint = new HashMap();
		}

		/// <summary>
		/// Adds the segments between each two consecutive points of a path; zero-length segments
		/// are left out and a slanted segment is replaced by its horizontal and vertical part.
		/// </summary>
		internal virtual void AddSegmentPoints(YPoint[] points)
		{
			for (int i = 1; i < points.Length; i++)
			{
				AddOrthogonalSegment(points[i - 1], points[i], false);
			}
		}

		/// <summary>
		/// Adds a segment between two points. A fixed segment keeps nodes at both of its ends even
		/// when another segment continues it.
		/// </summary>
		internal virtual void AddOrthogonalSegment(YPoint p1, YPoint p2, bool isFixed)
		{
			if (p1.Equals(p2))
			{
				return;
			}
			if (p1.X != p2.X && p1.Y != p2.Y)
			{
				YPoint corner = new YPoint(p2.X, p1.Y);
				segments.Add(new Segment(p1, corner, isFixed));
				segments.Add(new Segment(corner, p2, isFixed));
				return;
			}
			segments.Add(new Segment(p1, p2, isFixed));
		}

		/// <summary>Adds a point that gets a node of its own when it lies on a segment.</summary>
		internal virtual void AddFixedPoint(YPoint point)
		{
			fixedPoints.Add(point);
		}

		/// <summary>Builds <see cref="layoutGraph"/> and <see cref="nodesByPoint"/> from the segments added.</summary>
		internal virtual void Run()
		{
			// The break points of each segment: its ends, the fixed points on it and its meeting
			// points with the segments of the other orientation.
			List<SortedSet<double>> breaks = new List<SortedSet<double>>(segments.Count);
			foreach (Segment s in segments)
			{
				SortedSet<double> set = new SortedSet<double>();
				set.Add(s.Low);
				set.Add(s.High);
				foreach (YPoint p in fixedPoints)
				{
					if (s.Contains(p))
					{
						set.Add(s.vertical ? p.Y : p.X);
					}
				}
				breaks.Add(set);
			}
			for (int i = 0; i < segments.Count; i++)
			{
				Segment a = segments[i];
				for (int j = i + 1; j < segments.Count; j++)
				{
					Segment b = segments[j];
					if (a.vertical == b.vertical)
					{
						// Collinear overlapping segments break at each other's ends.
						if (a.Position == b.Position && a.Low <= b.High && b.Low <= a.High)
						{
							AddIfInside(breaks[i], a, b.Low);
							AddIfInside(breaks[i], a, b.High);
							AddIfInside(breaks[j], b, a.Low);
							AddIfInside(breaks[j], b, a.High);
						}
						continue;
					}
					Segment v = a.vertical ? a : b;
					Segment h = a.vertical ? b : a;
					if (v.Position >= h.Low && v.Position <= h.High && h.Position >= v.Low && h.Position <= v.High)
					{
						breaks[a.vertical ? i : j].Add(h.Position);
						breaks[a.vertical ? j : i].Add(v.Position);
					}
				}
			}

			// One edge per pair of neighbouring break points; overlapping segments share them.
			HashSet<long> linked = new HashSet<long>();
			for (int i = 0; i < segments.Count; i++)
			{
				Segment s = segments[i];
				Node previous = null;
				foreach (double along in breaks[i])
				{
					YPoint p = s.vertical ? new YPoint(s.Position, along) : new YPoint(along, s.Position);
					Node node = GetNode(p);
					if (previous != null && previous != node)
					{
						long key = Math.Min(previous.Index, node.Index) * 0x100000000L + Math.Max(previous.Index, node.Index);
						if (linked.Add(key))
						{
							layoutGraph.CreateEdge(previous, node);
						}
					}
					previous = node;
				}
			}
			OrientFromInnerNodes();
		}

		private static void AddIfInside(SortedSet<double> set, Segment s, double along)
		{
			if (along > s.Low && along < s.High)
			{
				set.Add(along);
			}
		}

		private Node GetNode(YPoint p)
		{
			Node node = (Node)nodesByPoint[p];
			if (node == null)
			{
				node = layoutGraph.CreateNode();
				layoutGraph.SetSize(node, 1.0, 1.0);
				layoutGraph.SetCenter(node, p);
				nodesByPoint[p] = node;
			}
			return node;
		}

		/// <summary>
		/// Directs the edges of each connected part away from a node of highest degree, breadth
		/// first, so every other node of the part has an incoming edge.
		/// </summary>
		private void OrientFromInnerNodes()
		{
			INodeMap reached = layoutGraph.CreateNodeMap();
			try
			{
				Node[] nodes = layoutGraph.GetNodeArray();
				Array.Sort(nodes, (n1, n2) => n2.Degree.CompareTo(n1.Degree));
				foreach (Node root in nodes)
				{
					if (reached.GetBool(root))
					{
						continue;
					}
					reached.SetBool(root, true);
					Queue<Node> queue = new Queue<Node>();
					queue.Enqueue(root);
					while (queue.Count > 0)
					{
						Node node = queue.Dequeue();
						EdgeList incident = new EdgeList(node.GetEdgeCursor());
						for (IEdgeCursor ec = incident.Edges(); ec.Ok; ec.Next())
						{
							Edge edge = ec.Edge;
							Node other = edge.Opposite(node);
							if (reached.GetBool(other))
							{
								continue;
							}
							if (edge.Source != node)
							{
								layoutGraph.ReverseEdge(edge);
							}
							reached.SetBool(other, true);
							queue.Enqueue(other);
						}
					}
				}
			}
			finally
			{
				layoutGraph.DisposeNodeMap(reached);
			}
		}
	}
}
