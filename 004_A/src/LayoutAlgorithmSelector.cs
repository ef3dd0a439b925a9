/*
 * Chooses and configures an edge-routing stage for a partial layout from the shape of the edges
 * that stay fixed, meaning edges that are neither marked affected nor attached to an affected
 * node. Configure must run before ConfigureWithData, because it stores the runner that
 * ConfigureWithData delegates to. NodeGroupInfo only holds a node list together with sub-nodes,
 * in-, out- and cross-edge lists and a boundary set, which are filled in later through internal
 * setters. EmptyListProvider is a filter that drops every item.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Partial;

class EmptyListProvider: IItemFilter
{
	public virtual System.Collections.Generic.IList<object> FilterItems(System.Collections.Generic.IList<object> items, LayerSlot[] slots)
	{
		return ListUtilities.EmptyList;
	}
}

class LayoutAlgorithmSelector: ILayoutRunner
{
	private const double Tolerance = 0.001;
	private ILayoutRunner selectedRunner;

	public virtual void Configure(PartialRoutingContext context)
	{
		// The runner gets a new context built from the given one, and SelectRunner sets the mode
		// on that new context.
		var runnerContext = new PartialRoutingContext(context);
		selectedRunner = SelectRunner(context.Graph(), runnerContext);
		selectedRunner.Configure(runnerContext);
	}

	public virtual void ConfigureWithData(PartialRoutingContext context, IDataProvider dataProvider)
	{
		selectedRunner.ConfigureWithData(context, dataProvider);
	}

	private static ILayoutRunner SelectRunner(LayoutGraph graph, PartialRoutingContext context)
	{
		var affectedNodes = graph.GetDataProvider(PartialLayout.AffectedNodesDpKey);
		var affectedEdges = graph.GetDataProvider(PartialLayout.AffectedEdgesDpKey);
		IDataProvider fixedEdges = new AffectedEdgeFilter(affectedNodes, affectedEdges);
		bool orthogonal = LayoutGraphUtilities.IsUsingOrthogonalEdgeRoutes(graph, fixedEdges);
		// Orthogonal fixed edges select the polyline router with mode 0, mostly octilinear ones
		// the polyline router with mode 4, and anything else the straight-line router with mode 1.
		if (!orthogonal && !IsMostlyOctilinear(graph, fixedEdges)) {
			context.SetMode(1);
			return new StraightLineRouterStage();
		}
		context.SetMode(orthogonal ? (sbyte)0 : (sbyte)4);
		return new PolylineRouterStage();
	}

	/// <summary>
	/// Counts the filtered edges, the edges with exactly two path points, and the edges whose every
	/// segment is horizontal, vertical or diagonal at 45 degrees within Tolerance.
	/// </summary>
	private static bool IsMostlyOctilinear(LayoutGraph graph, IDataProvider edgeFilter)
	{
		int edgeCount = 0;
		int octilinearCount = 0;
		int straightCount = 0;
		IEdgeCursor edges = graph.GetEdgeCursor();
		while (edges.Ok) {
			Edge edge = edges.Edge;
			if (edgeFilter == null || edgeFilter.GetBool(edge)) {
				edgeCount++;
				YPointPath path = graph.GetPath(edge);
				if (path.Length() == 2) {
					straightCount++;
				}
				bool octilinear = true;
				ILineSegmentCursor segments = path.LineSegments();
				while (segments.Ok) {
					LineSegment segment = segments.LineSegment;
					double dx = Math.Abs(segment.DeltaX);
					double dy = Math.Abs(segment.DeltaY);
					if (dx > Tolerance && dy > Tolerance && !(Math.Abs(dx - dy) <= Tolerance)) {
						octilinear = false;
						break;
					}
					segments.Next();
				}
				if (octilinear) {
					octilinearCount++;
				}
			}
			edges.Next();
		}
		// Returns true when every counted edge is octilinear, including when no edge is counted.
		// Otherwise octilinear edges must outnumber both the two-point edges and half of all
		// edges: 7 of 10 with 4 two-point edges passes, but 7 of 10 with 7 fails.
		if (octilinearCount != edgeCount) {
			if (octilinearCount <= straightCount || octilinearCount <= 0.5 * edgeCount) {
				return false;
			}
		}
		return true;
	}

	public virtual ILayoutAlgorithm CreateAlgorithm()
	{
		return null;
	}

	private sealed class AffectedEdgeFilter: DataProviderAdapter
	{
		private readonly IDataProvider affectedNodes;
		private readonly IDataProvider affectedEdges;

		public AffectedEdgeFilter(IDataProvider affectedNodes, IDataProvider affectedEdges)
		{
			this.affectedNodes = affectedNodes;
			this.affectedEdges = affectedEdges;
		}

		/// <summary>
		/// True marks a fixed edge; a missing node or edge provider counts as marking nothing
		/// affected.
		/// </summary>
		public override bool GetBool(object dataHolder)
		{
			Edge edge = (Edge)dataHolder;
			if (affectedNodes != null && (affectedNodes.GetBool(edge.Source) || affectedNodes.GetBool(edge.Target))
				|| affectedEdges != null && affectedEdges.GetBool(edge)) {
				return false;
			}
			return true;
		}
	}
}

class NodeGroupInfo
{
	private NodeList nodes;
	private EdgeList inEdges;
	private NodeList subNodes;
	private EdgeList outEdges;
	private EdgeList crossEdges;
	private IOrderedObjectSet boundary;

	public NodeGroupInfo(Node node)
	{
		nodes = new NodeList(node);
	}

	internal NodeGroupInfo(NodeList nodes)
	{
		this.nodes = nodes;
	}

	public virtual NodeList GetNodes()
	{
		return nodes;
	}

	public virtual NodeList GetSubNodes()
	{
		return subNodes;
	}

	internal virtual void SetSubNodes(NodeList value)
	{
		subNodes = value;
	}

	public virtual EdgeList GetInEdges()
	{
		return inEdges;
	}

	internal virtual void SetInEdges(EdgeList value)
	{
		inEdges = value;
	}

	public virtual EdgeList GetOutEdges()
	{
		return outEdges;
	}

	internal virtual void SetOutEdges(EdgeList value)
	{
		outEdges = value;
	}

	public virtual EdgeList GetCrossEdges()
	{
		return crossEdges;
	}

	internal virtual void SetCrossEdges(EdgeList value)
	{
		crossEdges = value;
	}

	public virtual int GetNodeCount()
	{
		return nodes.Count;
	}

	public virtual IOrderedObjectSet GetBoundary()
	{
		return boundary;
	}

	internal virtual void SetBoundary(IOrderedObjectSet value)
	{
		boundary = value;
	}
}
