/*
 * Uses SpanningEdgeSelector to split the graph's edges: those left out are hidden and kept in
 * edgeList, and each tree edge gets a reverse mirror through CreateMirror.
 */
using zaldaNia.Algorithms;

internal class EdgeRestoreStage : IEdgeGroup
{
	private EdgeList edgeList;

	private Graph graph;

	public EdgeRestoreStage()
	{
		edgeList = new EdgeList();
	}

	public virtual EdgeList GetEdgeList()
	{
		return edgeList;
	}

	public virtual void AddEdge(EdgeContext context)
	{
		graph = context.GetGraph();
		// Cleared first, so the list holds only the edges hidden by the latest call.
		edgeList.Clear();
		SpanningEdgeSelector selector = new SpanningEdgeSelector(context.GetGraph(), context.GetNodeGroups());
		selector.Compute();
		edgeList.AddAll(selector.RemainingEdges());
		IEdgeCursor edgeCursor = edgeList.Edges();
		while (edgeCursor.Ok)
		{
			graph.Hide(edgeCursor.Edge);
			edgeCursor.Next();
		}
		IEdgeCursor treeEdgeCursor = selector.TreeEdges().Edges();
		while (treeEdgeCursor.Ok)
		{
			context.CreateMirror(treeEdgeCursor.Edge);
			treeEdgeCursor.Next();
		}
		selector.Release();
	}
}
