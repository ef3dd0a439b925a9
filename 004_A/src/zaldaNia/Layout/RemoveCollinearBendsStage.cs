namespace zaldaNia.Layout
{
	using System;
	using Algorithms;
	using Algorithms.Geometry;

	/// <summary>
	/// This stage removes the unnecessary bend points of the edges.
	/// Normally, straightening splines fails and unnecessary bends
	/// are added.
	/// </summary>
	public class RemoveCollinearBendsStage : LayoutStageBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RemoveCollinearBendsStage"/> class.
		/// </summary>
		public RemoveCollinearBendsStage() : base(null)
		{
		}

		private bool removeStraightOnly;
		private double scale = 2;
		private const double Epsilon = 0.000001;

		/// <summary>
		/// The number of decimal places to which the coordinates are rounded
		/// when testing bends for collinearity a second time.
		/// </summary>
		/// <remarks>
		/// <c>2</c> by default.
		/// </remarks>
		public virtual double Scale
		{
			get
			{
				return scale;
			}
			set
			{
				scale = value;
			}
		}

		/// <summary>
		/// If this value is set to <see langword="true"/>, points that lie very close to each other are not merged
		/// and only bends where the edge keeps its direction are removed.
		/// </summary>
		/// <remarks>
		/// <see langword="false"/> by default.
		/// </remarks>
		public virtual bool RemoveStraightOnly
		{
			get
			{
				return removeStraightOnly;
			}
			set
			{
				removeStraightOnly = value;
			}
		}

		/// <summary>
		/// ApplyLayout for the given graph.
		/// </summary>
		/// <param name="graph">The graph.</param>
		public override void ApplyLayout(LayoutGraph graph)
		{
			// The core layout runs first. Bends are cleaned afterwards on the final paths.
			ApplyLayoutCore(graph);

			IEdgeCursor ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				Edge edge = ec.Edge;
				IEdgeLayout layout = graph.GetLayout(edge);
				// The list includes both end points, so a middle point always has neighbors on
				// both sides.
				if (layout.PointCount() >= 1)
				{
					YList points = new YList();
					points.Add(graph.GetSourcePointAbs(edge));
					for (int bendIndex = 0; bendIndex < layout.PointCount(); bendIndex++)
					{
						points.Add(layout.GetPoint(bendIndex));
					}
					points.Add(graph.GetTargetPointAbs(edge));

					// This is a point count including both ends. It is compared only to detect
					// whether anything was removed.
					int originalBends = points.Count;

					if (!removeStraightOnly)
					{
						StraightenPoly(points);
					}

					ListCell cell = points.FirstCell;
					YPoint p1 = (YPoint)cell.Info;

					ListCell cell1 = cell.Succ();
					YPoint p2 = (YPoint)cell1.Info;
					cell = cell1.Succ();
					// p1 advances only when p2 is kept. After a removal, the next triple is tested
					// against the last surviving point.
					while (cell != null)
					{
						YPoint p3 = (YPoint)cell.Info;
						ListCell cell2 = cell.Succ();
						if (IsCollinear(p1, p2, p3))
						{
							points.RemoveCell(cell1);
						}
						else if (IsCollinear(NormalizeAccuracy(p1), NormalizeAccuracy(p2), NormalizeAccuracy(p3)))
						{
							points.RemoveCell(cell1);
						}
						else
						{
							p1 = p2;
						}
						cell1 = cell;
						p2 = p3;
						cell = cell2;
					}

					// Paths are written back only when something changed. The end points are
					// popped because SetPoints takes bends only.
					if (originalBends != points.Count)
					{
						//remove the source and target points
						points.Pop();
						points.PopLast();
						graph.SetPoints(edge, points);
					}
				}
				ec.Next();
			}
		}

		private static void StraightenPoly(YList points)
		{
			if (points.Count <= 2)
			{
				return;
			}

			ListCell last = points.LastCell;
			ListCell f1 = points.FirstCell;
			YPoint p1 = (YPoint)f1.Info;
			for (ListCell f2 = f1.Succ(); f2 != null; f2 = f2.Succ())
			{
				YPoint p2 = (YPoint)f2.Info;
				// The last point is never removed, so the target end point survives. Points closer
				// than Epsilon to the previous kept point are dropped.
				if (f2 != last && YPoint.Distance(p1, p2) < Epsilon)
				{
					points.RemoveCell(f2);
				}
				else
				{
					p1 = p2;
				}
			}
		}

		private bool IsCollinear(YPoint p1, YPoint p2, YPoint p3)
		{
			return Geom.Collinear(p1, p2, p3) && (!removeStraightOnly || IsStraight(p1, p2, p3));
		}

		private bool IsStraight(YPoint p1, YPoint p2, YPoint p3)
		{
			// This rejects a point where the edge turns back on itself. Such a point is collinear
			// but reverses direction, like (0,0),(2,0),(1,0).
			return (((p1.X > p2.X) == (p2.X > p3.X))
				&& ((p1.Y > p2.Y) == (p2.Y > p3.Y)));
		}

		private YPoint NormalizeAccuracy(YPoint p)
		{
			// With scale 2, f is 100, so 1.23456 becomes 1.23.
			double f = Math.Pow(10, scale);
			double x = LangSupport.RoundToEven(p.X * f) / f;
			double y = LangSupport.RoundToEven(p.Y * f) / f;
			return new YPoint(x, y);
		}
	}
}
