using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Organic;
using zaldaNia.Layout.Transformer;

/// <summary>
/// Layout stage that moves the contents of fixed group nodes back into the
/// bounds of their groups after the core layout has run.
/// </summary>
internal class GroupNodeBoundsStage : LayoutStageBase
{
	public GroupNodeBoundsStage(ILayoutAlgorithm coreLayout) : base(coreLayout)
	{
	}

	public GroupNodeBoundsStage() : base(null)
	{
	}

	public override void ApplyLayout(LayoutGraph graph)
	{
		// The core layout runs first; this stage only corrects its result afterwards.
		if (CoreLayout != null)
		{
			CoreLayout.ApplyLayout(graph);
		}
		IDataProvider insetsProvider = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
		IDataProvider fixedGroups = graph.GetDataProvider(FixedGroupLayout.FixedGroupNodeDpKey);
		// Nothing happens for flat graphs or when no fixed-group data is registered.
		if (!GroupingSupport.IsFlat(graph) && fixedGroups != null)
		{
			// Five units on each side apply whenever a group gives no insets of its own.
			Insets defaultInsets = new Insets(5d, 5d, 5d, 5d);
			GroupingSupport grouping = new GroupingSupport(graph);
			INodeMap partitionIds = graph.CreateNodeMap();
			HashSet seenGroups = new HashSet();
			NodeList fixedGroupNodes = new NodeList();
			GraphPartitionManager partitionManager;
			INodeCursor nc = graph.GetNodeCursor();
			Node node, parent;
			while (nc.Ok)
			{
				node = nc.Node;
				if (grouping.IsGroupNode(node) && fixedGroups.GetBool(node))
				{
					// Each fixed group is listed only once even if the cursor yields it again.
					if (seenGroups.TryAdd(node))
					{
						fixedGroupNodes.Add(node);
					}
				}
				else
				{
					parent = grouping.GetParent(node);
					// Every node but a fixed group is assigned to its nearest fixed ancestor group,
					// or to the root when none exists. Fixed groups get no entry, so no partition
					// shows them and they keep their bounds.
					while (parent != grouping.Root && !fixedGroups.GetBool(parent))
					{
						parent = grouping.GetParent(parent);
					}
					partitionIds.Set(node, parent);
				}
				nc.Next();
			}
			partitionManager = new GraphPartitionManager(graph, partitionIds);
			INodeCursor gc = fixedGroupNodes.Nodes();
			while (gc.Ok)
			{
				Node group = gc.Node;
				// Only the partition belonging to this group is shown, so the bounds below apply
				// to its content alone.
				partitionManager.DisplayPartition(group);
				Insets insets = defaultInsets;
				double x, y, width, height;
				LayoutGraphHider hider;
				IDataProvider affectedNodes;
				if (insetsProvider != null)
				{
					Insets groupInsets = LangSupport.ToInsets(insetsProvider.Get(group));
					if (groupInsets != null)
					{
						insets = groupInsets;
					}
				}
				// The target area is the group box shrunk by its insets.
				x = graph.GetX(group) + insets.left;
				y = graph.GetY(group) + insets.Top;
				width = graph.GetWidth(group) - insets.left - insets.right;
				height = graph.GetHeight(group) - insets.Top - insets.bottom;
				hider = new LayoutGraphHider(graph);
				affectedNodes = graph.GetDataProvider(ClassicOrganicLayout.AffectedNodesDpKey);
				// When affected nodes are marked, all others are hidden so only the marked ones
				// are moved into the bounds.
				if (affectedNodes != null)
				{
					INodeCursor ac = graph.GetNodeCursor();
					while (ac.Ok)
					{
						Node candidate = ac.Node;
						if (!affectedNodes.GetBool(candidate))
						{
							hider.Hide(candidate);
						}
						ac.Next();
					}
				}
				GraphTransformer.SetMaximalBounds(graph, x, y, width, height);
				if (affectedNodes != null)
				{
					hider.UnhideAll();
				}
				gc.Next();
			}
			// Everything hidden for the partitions is restored before the temporary map and
			// grouping data are released.
			partitionManager.UnhideAll();
			graph.DisposeNodeMap(partitionIds);
			grouping.Dispose();
		}
	}
}
