/*
 * Hides and records self-loops and all but one edge between each pair of nodes, runs the inherited
 * Attach on a fresh embedding that reuses the context's cost model, and copies each edge the
 * embedding flags into the context as mirrored, with its linked edge as counterpart.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal class SelfLoopStage : UpwardPlanarizer, IEdgeGroup
{
	private EdgeList removedEdges;

	private Graph workingGraph;

	public SelfLoopStage()
	{
		removedEdges = new EdgeList();
	}

	public virtual EdgeList GetEdgeList()
	{
		return removedEdges;
	}

	public virtual void AddEdge(EdgeContext context)
	{
		workingGraph = context.GetGraph();
		PlanarizedEmbedding embedding = new PlanarizedEmbedding(workingGraph);
		embedding.SetCostModel(context.GetFlags().CostModel());
		removedEdges.Clear();
		HideSelfLoops();
		HideMultiEdges();
		this.nodeOrderer = new HiddenEdgeArranger(context.GetGraph(), context.GetNodeGroups());
		Attach(embedding);
		IEdgeCursor edgeCursor = workingGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			// The flag moves from the local embedding into the context, together with the linked
			// edge as counterpart.
			if (embedding.IsEdgeFlagged(edge))
			{
				context.SetMirrored(edge, true);
				embedding.SetEdgeFlag(edge, false);
				Edge linkedEdge = embedding.GetLinkedEdge(edge);
				context.SetCounterpart(edge, linkedEdge);
			}
			edgeCursor.Next();
		}
		removedEdges.AddAll(GetEdges());
		embedding.RemoveFlaggedEdges();
	}

	private void HideSelfLoops()
	{
		IEdgeCursor edgeCursor = workingGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			if (edgeCursor.Edge.SelfLoop)
			{
				removedEdges.Push(edgeCursor.Edge);
				workingGraph.Hide(edgeCursor.Edge);
			}
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// For each node, the first edge seen towards each neighbour is stored in the node map and any
	/// later edge to that neighbour is hidden, whatever its direction. Example: if u's cursor
	/// yields u→v then v→u, u→v is kept and v→u is hidden.
	/// </summary>
	private void HideMultiEdges()
	{
		INodeMap nodeMap = workingGraph.CreateNodeMap();
		INodeCursor nodeCursor = workingGraph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				Node opposite = edge.Opposite(node);
				Edge knownEdge = (Edge)nodeMap.Get(opposite);
				if (knownEdge != edge)
				{
					if (knownEdge == null)
					{
						nodeMap.Set(opposite, edge);
					}
					else
					{
						removedEdges.Push(edge);
						workingGraph.Hide(edge);
					}
				}
				edgeCursor.Next();
			}
			// Clears the keys set for this node so the next node starts with an empty map.
			IEdgeCursor resetCursor = node.GetEdgeCursor();
			while (resetCursor.Ok)
			{
				Node key = resetCursor.Edge.Opposite(node);
				nodeMap.Set(key, null);
				resetCursor.Next();
			}
			nodeCursor.Next();
		}
		workingGraph.DisposeNodeMap(nodeMap);
	}
}
