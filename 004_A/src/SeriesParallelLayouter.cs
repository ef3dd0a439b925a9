using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.SeriesParallel;

/// <summary>
/// Lays out a parallel node of the series-parallel decomposition: its parts, which all run between
/// the same two terminals, side by side from left to right in the order of the first terminal's
/// out-edges. A part that is a single edge gets a small marker node that stands for the edge
/// (<see cref="SeriesParallelLayout.EdgeMarker"/>), so that the edge takes a column of its own; the
/// edge is split into an edge to the marker and one from it, which it stands for
/// (<see cref="SeriesParallelLayout.EdgePair"/>), and gets its path from the two when the marker is
/// removed. The terminals are placed by an ancestor; only the root also places them.
/// </summary>
internal class SeriesParallelLayouter : SeriesParallelRouter
{
	private const double MarkerSize = 1.0;

	public override EdgeGroupBounds LocateNode(Node node, SeriesParallelContext context)
	{
		LayoutGraph graph = context.Graph();
		IDataProvider relations = node.Graph.GetDataProvider(SeriesParallelDecomposer.DecompositionNodesKey);
		NodeRelation relation = (NodeRelation) relations.Get(node);
		Node source = relation.Source();

		// the parts and the bounds they are placed with
		List<EdgeGroupBounds> parts = new List<EdgeGroupBounds>();
		List<Node> markers = new List<Node>();
		for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
		{
			NodeRelation part = (NodeRelation) relations.Get(edge.Target);
			if (part.Kind() == 0)
			{
				Node marker = CreateMarker(graph, part.Source().GetEdgeTo(part.Target()), context);
				markers.Add(marker);
				EdgeGroupBounds markerBounds = context.CreateNodeLayout(marker);
				markerBounds.AddNode(marker, graph);
				markerBounds.SourceEndPoints().Add(new EdgeGroupBounds.EdgeEndPoint(marker.FirstInEdge, graph.GetTargetPointAbs(marker.FirstInEdge)));
				markerBounds.TargetEndPoints().Add(new EdgeGroupBounds.EdgeEndPoint(marker.FirstOutEdge, graph.GetSourcePointAbs(marker.FirstOutEdge)));
				if (context.IsIntegratedEdgeLabeling())
				{
					new SeriesParallelEdgeLabelPlacer(marker, graph, context.NodeInfoMap(), context.EdgeInfos()).ArrangeEdgeLabels(markerBounds, context, null, null);
				}
				parts.Add(markerBounds);
			}
			else
			{
				parts.Add(context.GetNodeLayout(edge.Target));
			}
		}
		parts.Sort(new BranchOrderComparer(source, context));

		// side by side, aligned vertically by the vertical alignment of the context
		double maxHeight = 0.0;
		foreach (EdgeGroupBounds part in parts)
		{
			maxHeight = Math.Max(maxHeight, part.Height());
		}
		EdgeGroupBounds result = new EdgeGroupBounds();
		double x = 0.0;
		EdgeGroupBounds previous = null;
		foreach (EdgeGroupBounds part in parts)
		{
			if (previous != null)
			{
				x += Gap(previous, part, context);
			}
			double y = (maxHeight - part.Height()) * context.VerticalAlignment;
			part.Translate(x - part.MinX(), y - part.MinY());
			x = part.MaxX();
			result.MergeWith(part, true);
			previous = part;
		}
		foreach (Node marker in markers)
		{
			// the markers belong to this node's layout and move with it
			result.AddNode(marker, graph);
		}

		if (node.InDegree == 0)
		{
			RouteBetweenNodes(result, relation.Source(), relation.Target(), context);
		}
		return result;
	}

	/// <summary>
	/// Splits the edge by a small marker node that stands for it.
	/// </summary>
	private static Node CreateMarker(LayoutGraph graph, Edge edge, SeriesParallelContext context)
	{
		Node marker = graph.CreateNode();
		graph.SetSize(marker, MarkerSize, MarkerSize);
		Edge toMarker = graph.CreateEdge(edge.Source, marker);
		Edge fromMarker = graph.CreateEdge(marker, edge.Target);
		context.NodeInfoMap().Set(marker, new SeriesParallelLayout.EdgeMarker(edge));
		context.EdgeInfos().Set(edge, new SeriesParallelLayout.EdgePair(true, toMarker, fromMarker));
		context.RoutingContext().RegisterNewNode(marker, edge);
		// the two halves keep the edge's minimum lengths at the ends they share with it
		EdgeList halves = new EdgeList();
		halves.Add(toMarker);
		halves.Add(fromMarker);
		context.ApplyDescriptorToEdges(edge, halves);
		return marker;
	}

	private static bool IsMarker(EdgeGroupBounds part, SeriesParallelContext context)
	{
		INodeCursor nodes = part.GetNodes();
		return nodes.Ok && context.NodeInfoMap().Get(nodes.Node) is SeriesParallelLayout.EdgeMarker;
	}

	/// <summary>
	/// Nodes keep the node distance apart, an edge column the node-to-edge distance from a part and
	/// the edge distance from another edge column.
	/// </summary>
	private static double Gap(EdgeGroupBounds left, EdgeGroupBounds right, SeriesParallelContext context)
	{
		bool leftMarker = IsMarker(left, context);
		bool rightMarker = IsMarker(right, context);
		if (leftMarker && rightMarker)
		{
			return context.MinimumEdgeToEdgeDistance();
		}
		if (leftMarker || rightMarker)
		{
			return context.MinimumNodeToEdgeDistance();
		}
		return context.MinimumNodeToNodeDistance();
	}

	/// <summary>
	/// Orders the parts like the out-edges of the first terminal by which they are entered; an edge
	/// to a marker counts for the edge the marker stands for.
	/// </summary>
	private sealed class BranchOrderComparer : IComparer<EdgeGroupBounds>
	{
		private readonly Dictionary<Edge, int> order = new Dictionary<Edge, int>();
		private readonly SeriesParallelContext context;

		internal BranchOrderComparer(Node source, SeriesParallelContext context)
		{
			this.context = context;
			int index = 0;
			for (Edge edge = source.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
			{
				order[edge] = index++;
			}
		}

		private int IndexOf(EdgeGroupBounds part)
		{
			int min = int.MaxValue;
			foreach (object o in part.SourceEndPoints())
			{
				Edge edge = ((EdgeGroupBounds.EdgeEndPoint) o).Edge();
				SeriesParallelLayout.EdgeMarker marker = context.NodeInfoMap().Get(edge.Target) as SeriesParallelLayout.EdgeMarker;
				if (marker != null)
				{
					edge = marker.GetEdge();
				}
				int index;
				if (order.TryGetValue(edge, out index))
				{
					min = Math.Min(min, index);
				}
			}
			return min;
		}

		public int Compare(EdgeGroupBounds first, EdgeGroupBounds second)
		{
			return IndexOf(first).CompareTo(IndexOf(second));
		}
	}
}
