using zaldaNia.Algorithms;
using zaldaNia.Layout;

/// <summary>
/// Lays out a series node of the series-parallel decomposition: its two parts, the one from the
/// first terminal to the middle node above and the one from the middle node to the last terminal
/// below, with the middle node between them. The terminals themselves are placed by the parts'
/// ancestors; only the root also places them, above and below everything.
/// </summary>
internal class ChainLayouter : SeriesParallelRouter
{
	public override EdgeGroupBounds LocateNode(Node node, SeriesParallelContext context)
	{
		LayoutGraph graph = context.Graph();
		IDataProvider relations = node.Graph.GetDataProvider(SeriesParallelDecomposer.DecompositionNodesKey);
		NodeRelation relation = (NodeRelation) relations.Get(node);
		// A series node has exactly two parts, (first, middle) and (middle, last).
		Node upperPart = null;
		Node lowerPart = null;
		for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
		{
			NodeRelation part = (NodeRelation) relations.Get(edge.Target);
			if (part.Source() == relation.Source())
			{
				upperPart = edge.Target;
			}
			else
			{
				lowerPart = edge.Target;
			}
		}
		Node middle = ((NodeRelation) relations.Get(upperPart)).Target();
		bool upperIsEdge = ((NodeRelation) relations.Get(upperPart)).Kind() == 0;
		bool lowerIsEdge = ((NodeRelation) relations.Get(lowerPart)).Kind() == 0;
		EdgeGroupBounds upper = context.GetNodeLayout(upperPart);
		EdgeGroupBounds lower = context.GetNodeLayout(lowerPart);

		EdgeGroupBounds middleBounds = context.CreateNodeLayout(middle);
		middleBounds.AddNode(middle, graph);
		// the in-edges of the middle node follow the order in which the upper part ends, its
		// out-edges the order in which the lower part starts
		AssignPortsAndRestore(middle, upper, lower, context);
		if (context.IsIntegratedEdgeLabeling())
		{
			new SeriesParallelEdgeLabelPlacer(middle, graph, context.NodeInfoMap(), context.EdgeInfos())
				.ArrangeEdgeLabels(middleBounds, context, lower.SourceEndPoints(), upper.TargetEndPoints());
		}

		// A part that is a single edge has no extent of its own; it is routed when the terminal at
		// its other end is placed.
		// Each side is centered first, since the spacing the edges need depends on how far they run
		// sideways; then the distance is taken.
		if (!upperIsEdge)
		{
			middleBounds.Translate(CenterX(upper) - middleBounds.Bounds().CenterX(), 0.0);
			double spacing = ComputeSpacing(upper.TargetEndPoints(), graph, false, context, middleBounds);
			double clearance = GetBottomClearance(upper, spacing, context);
			middleBounds.Translate(0.0, upper.MaxY() + clearance - middleBounds.MinY());
		}
		if (!lowerIsEdge)
		{
			lower.Translate(middleBounds.Bounds().CenterX() - CenterX(lower), 0.0);
			double spacing = ComputeSpacing(lower.SourceEndPoints(), graph, true, context, middleBounds);
			double clearance = GetTopClearance(lower, spacing, context);
			lower.Translate(0.0, middleBounds.MaxY() + clearance - lower.MinY());
		}

		if (upperIsEdge)
		{
			upper = SingleEdgeBounds(graph, upperPart, relations);
		}
		if (lowerIsEdge)
		{
			lower = SingleEdgeBounds(graph, lowerPart, relations);
		}

		// The result owns the middle node; it starts where the upper part starts and ends where the
		// lower part ends.
		EdgeGroupBounds result = new EdgeGroupBounds();
		result.MergeWith(middleBounds, true);
		result.AddNode(middle, graph);
		result.MergeWith(upper, true);
		result.MergeWith(lower, false);

		// Route the edges between the middle node and the parts; the routed edges are kept with the
		// parts, whose offsets they share from here on, and their segments widen the result (not
		// the middle node's bounds, from which the routers measure their rows).
		if (!upperIsEdge)
		{
			RouteTopSegments(middleBounds, upper, result, context);
		}
		if (!lowerIsEdge)
		{
			RouteBottomSegments(middleBounds, lower, result, context);
		}

		if (node.InDegree == 0)
		{
			RouteBetweenNodes(result, relation.Source(), relation.Target(), context);
		}
		return result;
	}

	/// <summary>
	/// The bounds of a part that is a single edge, taken now that the edge's end at the middle
	/// node is known.
	/// </summary>
	internal static EdgeGroupBounds SingleEdgeBounds(LayoutGraph graph, Node part, IDataProvider relations)
	{
		NodeRelation relation = (NodeRelation) relations.Get(part);
		return new EdgeGroupBounds(graph, relation.Source().GetEdgeTo(relation.Target()));
	}

	internal static double CenterX(EdgeGroupBounds bounds)
	{
		return bounds.Bounds() != null ? bounds.Bounds().CenterX() : bounds.CenterX();
	}
}
