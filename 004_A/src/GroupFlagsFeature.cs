/*
 * Adds a pre-stage for grouped graphs. The stage marks each group node that has children as fixed,
 * and links each nested node's data to its parent's node view. Handle also turns off the
 * layouter's hide-groups stage before adding that pre-stage.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;

internal class GroupFlagsFeature : LayoutFeature
{
	internal class GroupFlagsUpdater : ILayerAssigner
	{
		public virtual void AssignLayer(OrganicLayoutContext layoutContext, OrganicLayoutState state)
		{
			LayoutGraph layoutGraph = state.GetLayoutGraph();
			// Flat graphs are left with their node data untouched.
			if (GroupingSupport.IsFlat(layoutGraph))
			{
				return;
			}
			GroupingSupport groupingSupport = new GroupingSupport(layoutGraph);
			try
			{
				INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					OrganicLayoutState.NodeData data = state.GetNodeData(node);
					if (groupingSupport.IsGroupNode(node) && groupingSupport.GetChildren(node).Count > 0)
					{
						data.SetFixed(true);
					}
					// Compared by reference; top-level nodes get no next view.
					if ((object)groupingSupport.GetParent(node) != (object)groupingSupport.Root)
					{
						data.SetNextView(state.GetNodeView(groupingSupport.GetParent(node)));
					}
					nodeCursor.Next();
				}
			}
			finally
			{
				// Disposed in finally so the grouping support is released even if the loop throws.
				groupingSupport.Dispose();
			}
		}
	}

	public override void Handle(OrganicLayouter layouter)
	{
		base.Handle(layouter);
		layouter.HideGroupsStageEnabled = false;
		layouter.AddPreStage(new GroupFlagsUpdater());
	}
}
