/*
 * Weights the shape graph's edges for a port-aware routing pass and pins the edges of node groups.
 * Each edge's weight is its target cost in the planarized embedding. The duals of all edges
 * gathered from the group tree are then raised above every such weight. Those group edges are
 * published as fixed paths only for the duration of the base class's ApplyEdgePriorities call.
 * LayoutContext and Hierarchy must be set before that call, because collecting group edges reads
 * both.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal class EdgePriorityStage: PortAwareEdgeDirector
{
	private EdgeContext layoutContext;

	private GroupTree hierarchy;

	public virtual EdgeContext LayoutContext
	{
		set
		{
			layoutContext = value;
		}
	}

	public virtual GroupTree Hierarchy
	{
		set
		{
			hierarchy = value;
		}
	}

	public override void ApplyEdgePriorities()
	{
		IEdgeMap edgeMap = ShapeGraph.GetGraph().CreateEdgeMap();
		PlanarizedEmbedding embedding = (PlanarizedEmbedding)ShapeGraph.GetBaseGraph();
		int maxPriority = 0;
		IEdgeCursor edgeCursor = ShapeGraph.GetGraph().GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			int priority = embedding.TargetCost(edge);
			maxPriority = System.Math.Max(maxPriority, priority);
			edgeMap.SetInt(edge, priority);
			edgeCursor.Next();
		}
		IEdgeMap edgeMap2 = Maps.CreateHashedEdgeMap();
		IEdgeCursor edgeCursor2 = CollectGroupEdges().Edges();
		while (edgeCursor2.Ok)
		{
			Edge edge2 = edgeCursor2.Edge;
			// Adding 50000 to the largest computed cost keeps these weights above all others: with
			// a largest cost of 7, every dual of a group edge gets 50007.
			edgeMap.SetInt(ShapeGraph.GetDualEdge(edge2), 50000 + maxPriority);
			edgeMap2.SetBool(edge2, true);
			edgeCursor2.Next();
		}
		SetWeightMap(edgeMap);
		LayoutGraph.AddDataProvider(PathCompactor.FixedPathsDpKey, edgeMap2);
		base.ApplyEdgePriorities();
		LayoutGraph.RemoveDataProvider(PathCompactor.FixedPathsDpKey);
		ShapeGraph.GetGraph().DisposeEdgeMap(edgeMap);
	}

	private EdgeList CollectGroupEdges()
	{
		EdgeCollector collector = new EdgeCollector(this);
		TreeWalker.VisitDepthFirstOfContainer(collector, hierarchy);
		return collector.edges;
	}

	private class EdgeCollector: IVisitor
	{
		internal EdgeList edges;

		private readonly EdgePriorityStage stage;

		public virtual void Visit(IIterator item)
		{
			// Only tree items for which neither HasNext nor IsAtEnd holds contribute their sorted
			// edges.
			if (!item.HasNext() && !item.IsAtEnd())
			{
				Node node = ((GroupTreeNode)item).GetNode();
				IEdgeCursor edgeCursor = stage.layoutContext.GetSortedEdges(node).Edges();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					edges.Add(edge);
					edgeCursor.Next();
				}
			}
		}

		public EdgeCollector(EdgePriorityStage owner)
		{
			stage = owner;
			edges = new EdgeList();
		}
	}
}
