/*
 * Builds a Delaunay triangulation over node box centres and stores its edges as links in the
 * OverlapRemovalContext. Triangulate sorts the boxes by x and then y, and nudges duplicate centres
 * apart. It then sweeps the points, joining each new point to hull edges it lies left of, and
 * flips edges that fail the circle test. Each triangulation edge is a pair of opposite directed
 * edges in the layout graph, paired through an edge map. The order of out-edges around each node
 * is the embedding that NextEdge and PreviousEdge walk. All edges are removed from the graph at
 * the end.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal class DelaunayTriangulator : object
{
	/// <summary>
	/// Orders boxes by centre x, breaking ties by centre y; equal centres compare as 0.
	/// </summary>
	private sealed class PointComparer : IComparer<object>
	{
		public int Compare(object edge1, object edge2)
		{
			NodeBox first = (NodeBox)edge1;
			NodeBox second = (NodeBox)edge2;
			if (first.GetCenterX() < second.GetCenterX())
			{
				return -1;
			}
			if (first.GetCenterX() > second.GetCenterX())
			{
				return 1;
			}
			if (first.GetCenterY() < second.GetCenterY())
			{
				return -1;
			}
			if (first.GetCenterY() > second.GetCenterY())
			{
				return 1;
			}
			return 0;
		}
	}

	private DelaunayTriangulator() : base()
	{
	}

	public static void Triangulate(OverlapRemovalContext context)
	{
		NodeBox[] boxes = context.GetNodeBoxes();
		ArrayUtilities.SortArrayWithComparer(boxes, new DelaunayTriangulator.PointComparer());
		// A box with the same x as the one before it and a y not above it is moved to lastY + 0.1.
		// For example, three centres at (5,2) end with y values of 2, 2.1 and 2.2.
		double lastX = double.MinValue;
		double lastY = double.MinValue;
		int i = 0;
		while (i < boxes.Length)
		{
			NodeBox box = boxes[i];
			double x = box.GetCenterX();
			double y = box.GetCenterY();
			if (lastX == x && y <= lastY)
			{
				y = lastY + 0.1;
				box.SetCenterY(y);
			}
			lastX = x;
			lastY = y;
			i++;
		}
		LayoutGraph layoutGraph = context.GetLayoutGraph();
		IEdgeMap edgeMap = layoutGraph.CreateEdgeMap();
		// Null comes back when there are fewer than two boxes, and then no flipping is done.
		Edge lastEdge = BuildTriangulation(context, boxes, edgeMap);
		if (lastEdge != null)
		{
			MakeDelaunay(context, edgeMap, lastEdge);
		}
		layoutGraph.DisposeEdgeMap(edgeMap);
		// Only the direction whose source index is lower adds a link, so each edge pair gives one
		// link. Every edge the graph holds at this point is then removed.
		context.ResetLinks();
		Edge[] edgeArray = layoutGraph.GetEdgeArray();
		int j = 0;
		while (true)
		{
			if (j < edgeArray.Length)
			{
				Edge edge = edgeArray[j];
				if (edge.Source.Index < edge.Target.Index)
				{
					NodeBox source = context.GetNodeBox(edge.Source);
					NodeBox target = context.GetNodeBox(edge.Target);
					context.AddLink(source, target);
				}
				layoutGraph.RemoveEdge(edge);
				j++;
				continue;
			}
			break;
		}
	}

	/// <summary>
	/// With three or fewer nodes nothing is flipped. Edges found by walking PreviousEdge from
	/// startEdge back to itself are marked as hull, and an edge is never flipped if it or its
	/// reverse is on the hull. The stack starts with every edge, and each flip pushes the four
	/// surrounding edges to be checked again.
	/// </summary>
	private static void MakeDelaunay(OverlapRemovalContext context, IEdgeMap reverseEdges, Edge startEdge)
	{
		if (context.GetNodeCount() <= 3)
		{
			return;
		}
		LayoutGraph layoutGraph = context.GetLayoutGraph();
		bool[] onHull = new bool[layoutGraph.EdgeCount];
		Edge edge = startEdge;
		do
		{
			onHull[edge.Index] = true;
			edge = PreviousEdge(edge, reverseEdges);
		}
		while (edge != startEdge);
		ObjectArrayList stack = new ObjectArrayList(layoutGraph.N * 6);
		IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			stack.Add(edgeCursor.Edge);
			edgeCursor.Next();
		}
		while (!stack.IsEmpty())
		{
			Edge current = (Edge)stack.RemoveAt(stack.Count - 1);
			Edge reverse = (Edge)reverseEdges.Get(current);
			if (!onHull[current.Index] && !onHull[reverse.Index])
			{
				Edge firstSide = PreviousEdge(reverse, reverseEdges);
				Edge secondSide = PreviousEdge(current, reverseEdges);
				NodeBox a = context.GetNodeBox(firstSide.Source);
				NodeBox b = context.GetNodeBox(firstSide.Target);
				NodeBox c = context.GetNodeBox(secondSide.Source);
				NodeBox d = context.GetNodeBox(secondSide.Target);
				// An edge is flipped only when the quadrilateral a, b, c, d is convex, with two
				// strict left turns, and InCircle returns +1.
				if (IsLeftTurn(d, a, b) && IsLeftTurn(b, c, d) && InCircle(a, b, c, d) > 0)
				{
					Edge firstNext = PreviousEdge(firstSide, reverseEdges);
					Edge secondNext = PreviousEdge(secondSide, reverseEdges);
					stack.Add(firstSide);
					stack.Add(firstNext);
					stack.Add(secondSide);
					stack.Add(secondNext);
					// Both halves are reattached to the opposite diagonal. Inserting them after
					// the given neighbours keeps the cyclic out-edge order consistent.
					layoutGraph.ChangeEdge(current, firstNext, secondSide, GraphElementInsertion.After, GraphElementInsertion.After);
					layoutGraph.ChangeEdge(reverse, secondNext, firstSide, GraphElementInsertion.After, GraphElementInsertion.After);
				}
			}
		}
	}

	/// <summary>
	/// Returns the exact sign of a determinant taken relative to a. For example, a (0,0), b (1,0),
	/// c (0,1) and d (1,1) lie on one circle: detX 1 and detY 1 give 1 + 1, and detSquared -1 times
	/// dSquared 2 gives -2, so the total is 0.
	/// </summary>
	private static int InCircle(NodeBox a, NodeBox b, NodeBox c, NodeBox d)
	{
		double ax = a.GetCenterX();
		double ay = a.GetCenterY();
		double bx = b.GetCenterX() - ax;
		double by = b.GetCenterY() - ay;
		double bSquared = bx * bx + by * by;
		double cx = c.GetCenterX() - ax;
		double cy = c.GetCenterY() - ay;
		double cSquared = cx * cx + cy * cy;
		double detX = cy * bSquared - by * cSquared;
		double detY = bx * cSquared - cx * bSquared;
		double detSquared = by * cx - bx * cy;
		double dx = d.GetCenterX() - ax;
		double dy = d.GetCenterY() - ay;
		double dSquared = dx * dx + dy * dy;
		double determinant = detX * dx + detY * dy + detSquared * dSquared;
		if (determinant != 0.0)
		{
			if (!(determinant > 0.0))
			{
				return -1;
			}
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Expects boxes sorted by PointComparer. It starts with the edge pair between the first two
	/// boxes. For each later box it walks forward along the hull while the new point lies left of
	/// the edge, then adds edge pairs to earlier hull nodes, walking backward while the point stays
	/// left. The graph's last edge is returned as a hull start.
	/// </summary>
	private static Edge BuildTriangulation(OverlapRemovalContext context, NodeBox[] boxes, IEdgeMap reverseEdges)
	{
		if (boxes.Length < 2)
		{
			return null;
		}
		LayoutGraph layoutGraph = context.GetLayoutGraph();
		NodeBox first = boxes[0];
		NodeBox last = boxes[1];
		Edge forward = layoutGraph.CreateEdge(first.GetNode(), last.GetNode());
		Edge backward = layoutGraph.CreateEdge(last.GetNode(), first.GetNode());
		reverseEdges.Set(forward, backward);
		reverseEdges.Set(backward, forward);
		for (int i = 2; i < boxes.Length; i++)
		{
			Edge hullEdge = last.GetNode().LastOutEdge;
			last = boxes[i];
			do
			{
				hullEdge = NextEdge(hullEdge, reverseEdges);
			}
			while (IsLeftOf(last, hullEdge, context));
			do
			{
				Edge previous = PreviousEdge(hullEdge, reverseEdges);
				Edge toNew = layoutGraph.CreateEdge(previous.Source, previous, last.GetNode(), null, GraphElementInsertion.After, GraphElementInsertion.After);
				Edge fromNew = layoutGraph.CreateEdge(last.GetNode(), previous.Source);
				reverseEdges.Set(toNew, fromNew);
				reverseEdges.Set(fromNew, toNew);
				hullEdge = previous;
			}
			while (IsLeftOf(last, hullEdge, context));
		}
		return layoutGraph.LastEdge;
	}

	/// <summary>
	/// Takes the next out-edge of the edge's source, wrapping to the first one, and returns that
	/// edge's reverse.
	/// </summary>
	private static Edge NextEdge(Edge edge, IDataProvider reverseEdges)
	{
		Edge next = edge.NextOutEdge;
		if (next == null)
		{
			next = edge.Source.FirstOutEdge;
		}
		return (Edge)reverseEdges.Get(next);
	}

	/// <summary>
	/// Steps back one out-edge from the reverse edge around its source (this edge's target),
	/// wrapping to the last out-edge.
	/// </summary>
	private static Edge PreviousEdge(Edge edge, IDataProvider reverseEdges)
	{
		Edge reverse = (Edge)reverseEdges.Get(edge);
		Edge prevOutEdge = reverse.PrevOutEdge;
		if (prevOutEdge != null)
		{
			return prevOutEdge;
		}
		return reverse.Source.LastOutEdge;
	}

	/// <summary>
	/// Only a strictly positive orientation counts, so collinear points are not a left turn.
	/// </summary>
	private static bool IsLeftTurn(NodeBox first, NodeBox second, NodeBox third)
	{
		return Geom.Orientation(first.GetCenterX(), first.GetCenterY(), second.GetCenterX(), second.GetCenterY(), third.GetCenterX(), third.GetCenterY()) > 0;
	}

	private static bool IsLeftOf(NodeBox box, Edge edge, OverlapRemovalContext context)
	{
		NodeBox source = context.GetNodeBox(edge.Source);
		NodeBox target = context.GetNodeBox(edge.Target);
		return Geom.Orientation(box.GetCenterX(), box.GetCenterY(), source.GetCenterX(), source.GetCenterY(), target.GetCenterX(), target.GetCenterY()) > 0;
	}
}
