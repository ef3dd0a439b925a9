/*
 * Lets an inner layout stage treat nodes that share a custom group id as linked. Before the inner
 * stage runs, each later group member gets a temporary edge to the group's first-seen member, and
 * those edges are deleted afterwards. For the run, the inner stage's core layout is wrapped in
 * EdgeHidingStage, which can hide the added edges from the core layout alone while the inner stage
 * still sees them. The previous core layout is restored at the end.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Circular;

internal class CustomGroupLayoutStage : LayoutStageBase
{
	internal ILayoutStage InnerStage;

	/// <summary>
	/// Read by EdgeHidingStage at run time, so a change takes effect on the next ApplyLayout.
	/// </summary>
	private bool hideGroupEdges;

	internal virtual bool GetHideGroupEdges()
	{
		return hideGroupEdges;
	}

	internal virtual void SetHideGroupEdges(bool hide)
	{
		hideGroupEdges = hide;
	}

	public CustomGroupLayoutStage(ILayoutStage innerStage)
		: base(null)
	{
		InnerStage = innerStage;
	}

	public override void ApplyLayout(LayoutGraph layoutGraph)
	{
		IEdgeMap edgeMap = layoutGraph.CreateEdgeMap();
		EdgeList edgeList = new EdgeList();
		IDataProvider dataProvider = layoutGraph.GetDataProvider(CircularLayout.CustomGroupsDpKey);
		// Without the group provider no edges are added, and the inner stage runs with only the
		// wrapper in place.
		if (dataProvider != null)
		{
			HashMap groupRepresentatives = new HashMap();
			INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				object groupId = dataProvider.Get(node);
				if (groupId != null)
				{
					if (groupRepresentatives.ContainsKey(groupId))
					{
						Node representative = (Node)groupRepresentatives[groupId];
						// No edge is added when the member is already joined to the
						// representative, so existing edges are neither duplicated nor marked.
						if (node.GetEdge(representative) == null)
						{
							Edge edge = layoutGraph.CreateEdge(node, representative);
							edgeMap.SetBool(edge, true);
							edgeList.Add(edge);
						}
					}
					else
					{
						groupRepresentatives[groupId] = node;
					}
				}
				nodeCursor.Next();
			}
		}
		// The current core layout is saved before it is replaced, so it can be put back once the
		// inner stage finishes.
		ILayoutAlgorithm coreLayout = CoreLayout;
		EdgeHidingStage hidingStage = new EdgeHidingStage(this, edgeMap, coreLayout);
		InnerStage.CoreLayout = hidingStage;
		InnerStage.ApplyLayout(layoutGraph);
		IEdgeCursor edgeCursor = edgeList.Edges();
		while (edgeCursor.Ok)
		{
			Edge addedEdge = edgeCursor.Edge;
			layoutGraph.RemoveEdge(addedEdge);
			edgeCursor.Next();
		}
		layoutGraph.DisposeEdgeMap(edgeMap);
		InnerStage.CoreLayout = coreLayout;
	}

	private sealed class EdgeHidingStage : LayoutStageBase
	{
		private readonly IEdgeMap groupEdges;

		private readonly ILayoutAlgorithm coreLayout;

		private readonly CustomGroupLayoutStage owner;

		public EdgeHidingStage(CustomGroupLayoutStage owner, IEdgeMap groupEdges, ILayoutAlgorithm coreLayout)
			: base(null)
		{
			this.owner = owner;
			this.groupEdges = groupEdges;
			this.coreLayout = coreLayout;
		}

		public override void ApplyLayout(LayoutGraph graph)
		{
			EdgeList edgeList = new EdgeList();
			// Marked edges are hidden only around the core layout call and are unhidden right
			// after, so the surrounding stage sees them again when it continues.
			if (owner.hideGroupEdges)
			{
				IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					if (groupEdges.GetBool(edge))
					{
						edgeList.Add(edge);
						graph.Hide(edge);
					}
					edgeCursor.Next();
				}
			}
			coreLayout.ApplyLayout(graph);
			if (owner.hideGroupEdges)
			{
				IEdgeCursor hiddenCursor = edgeList.Edges();
				while (hiddenCursor.Ok)
				{
					Edge hiddenEdge = hiddenCursor.Edge;
					graph.Unhide(hiddenEdge);
					hiddenCursor.Next();
				}
			}
		}
	}
}
