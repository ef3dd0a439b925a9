/*
 * Writes the routes computed on a working graph back onto a list of edges, and fits group nodes
 * around the routes inside them. Run first walks the group tree and resizes groups from the points
 * of their sorted edges. It then rebuilds each listed edge's path from the chain of working edges
 * that the edge context maps it to. An edge that was split into two parts gets both parts' points
 * joined into one path. Restore is the one-call entry point.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal class EdgeRouteRestorer
{
	private class GroupBoundsVisitor: IVisitor
	{
		private readonly EdgeRouteRestorer restorer;

		public virtual void Visit(IIterator item)
		{
			// Each visited group node is unhidden and fitted to the points of its sorted edges;
			// with no points, it keeps its size and location.
			if (!item.HasNext() && !item.IsAtEnd())
			{
				Node node = ((GroupTreeNode)item).GetNode();
				restorer.graph.Unhide(node);
				double minX = double.MaxValue;
				double maxX = double.MinValue;
				double minY = double.MaxValue;
				double maxY = double.MinValue;
				IEdgeCursor edgeCursor = restorer.context.GetSortedEdges(node).Edges();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					IPointCursor pointCursor = restorer.graph.GetPoints(edge).Points();
					while (pointCursor.Ok)
					{
						double x = pointCursor.Point.X;
						double y = pointCursor.Point.Y;
						if (x < minX)
						{
							minX = x;
						}
						if (x > maxX)
						{
							maxX = x;
						}
						if (y < minY)
						{
							minY = y;
						}
						if (y > maxY)
						{
							maxY = y;
						}
						pointCursor.Next();
					}
					edgeCursor.Next();
				}
				if (minX <= maxX)
				{
					restorer.graph.SetSize(node, maxX - minX, maxY - minY);
					restorer.graph.SetLocation(node, minX, minY);
				}
			}
		}

		internal GroupBoundsVisitor(EdgeRouteRestorer owner)
		{
			restorer = owner;
		}
	}

	private EdgeContext context;

	private LayoutGraph graph;

	private GroupTree hierarchy;

	private EdgeList edges;

	public EdgeRouteRestorer(EdgeContext edgeContext, EdgeList edgeList)
	{
		context = edgeContext;
		graph = (LayoutGraph)context.GetGraph();
		hierarchy = context.GetNodeGroups();
		edges = edgeList;
	}

	public static void Restore(EdgeContext edgeContext, EdgeList edgeList)
	{
		new EdgeRouteRestorer(edgeContext, edgeList).Run();
	}

	public virtual void Run()
	{
		AdjustGroupBounds();
		RestoreEdgePaths();
	}

	private void RestoreEdgePaths()
	{
		IEdgeCursor edgeCursor = edges.Edges();
		while (edgeCursor.Ok)
		{
			EdgeList edgeList;
			Edge edge = edgeCursor.Edge;
			// An edge missing from the graph is unhidden first so its points can be set on it.
			if (!graph.Contains(edge))
			{
				graph.Unhide(edge);
			}
			YList pointList;
			// For a split edge, the first part's target point and the second part's source point
			// stay in the joined list as inner bends.
			if ((edgeList = context.GetSecondaryEdgeList(edge)) != null)
			{
				YList yList = CollectPathPoints(edgeList.FirstEdge());
				yList.AddAll(CollectPathPoints(edgeList.LastEdge()));
				pointList = yList;
			}
			else
			{
				pointList = CollectPathPoints(edge);
			}
			// The first collected point becomes the source point and the last becomes the target
			// point; both are then dropped so only inner points remain as bends, e.g. [s, a, b, t]
			// gives source s, target t and bends a, b.
			graph.SetSourcePointAbs(edge, (YPoint)pointList.First);
			graph.SetTargetPointAbs(edge, (YPoint)pointList.Last);
			pointList.RemoveCell(pointList.FirstCell);
			pointList.RemoveCell(pointList.LastCell);
			graph.SetPoints(edge, pointList);
			edgeCursor.Next();
		}
	}

	private YList CollectPathPoints(Edge startEdge)
	{
		YList yList = new YList();
		EdgeList relevantPath = null;
		Edge edge = context.GetLinkedEdge(startEdge);
		IEdgeCursor edgeCursor;
		// The linked edge's stored list is pruned of processed edges in place, so the change
		// persists in the context.
		if (edge != null)
		{
			relevantPath = context.GetEdgeList(edge);
			IEdgeCursor edgeCursor2 = relevantPath.Edges();
			while (edgeCursor2.Ok)
			{
				Edge edge2 = edgeCursor2.Edge;
				if (context.IsProcessed(edge2))
				{
					relevantPath.Remove(edge2);
				}
				edgeCursor2.Next();
			}
		}
		else
		{
			relevantPath = context.GetEdgeList(startEdge);
		}
		if (relevantPath == null)
		{
			relevantPath = new EdgeList(startEdge);
		}
		edgeCursor = relevantPath.Edges();
		// The result starts with the first edge's source point, adds every edge's bend points in
		// order and ends with the last edge's target point.
		edgeCursor.ToFirst();
		yList.Add(graph.GetSourcePointAbs(edgeCursor.Edge));
		while (edgeCursor.Ok)
		{
			Edge edge3 = edgeCursor.Edge;
			yList.AddAll(graph.GetPointList(edge3));
			edgeCursor.Next();
		}
		edgeCursor.ToLast();
		yList.AddLast(graph.GetTargetPointAbs(edgeCursor.Edge));
		return yList;
	}

	private void AdjustGroupBounds()
	{
		TreeWalker.VisitDepthFirstOfContainer(new GroupBoundsVisitor(this), hierarchy);
	}
}
