/*
 * Hides every node whose location has a NaN coordinate and every edge whose path contains a NaN
 * point, then runs the core layout on the remaining graph. Afterwards it unhides everything that
 * was hidden.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout
{
	public class HandleNaNCoordinatesStage : LayoutStageBase
	{
		public HandleNaNCoordinatesStage() : base(null)
		{
		}

		public override void ApplyLayout(LayoutGraph graph)
		{
			LayoutGraphHider lgh = new LayoutGraphHider(graph);

			// Hide all nodes with NaN-coordinates
			INodeCursor nc = graph.GetNodeCursor();

			while (nc.Ok)
			{
				Node node = nc.Node;
				YPoint pos = graph.GetLocation(node);
				if (Double.IsNaN(pos.X) || Double.IsNaN(pos.Y))
				{
					lgh.Hide(node);
				}
				nc.Next();
			}

			// Hide all edge with a NaN-point
			IEdgeCursor ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				Edge edge = ec.Edge;
				IPointCursor ic = graph.GetPath(edge).Points();
				while (ic.Ok)
				{
					YPoint pos = ic.Point;
					if (Double.IsNaN(pos.X) || Double.IsNaN(pos.Y))
					{
                        lgh.Hide(edge);
                        // Stops scanning this path after the first NaN point, so each edge is
                        // passed to Hide at most once.
                        break;
					}
					ic.Next();
				}
				ec.Next();
			}

			// The core layout runs only while the NaN elements are hidden, so it never reads their
			// coordinates.
			ApplyLayoutCore(graph);

			// Re-insert all hidden edges and nodes again
			lgh.UnhideAll();
		}
	}
}
