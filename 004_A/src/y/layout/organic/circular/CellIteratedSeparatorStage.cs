/*
 * Runs an optional wrapped layout stage, then rearranges the content of each marked group node to
 * fit inside that group's bounds minus its insets. Nothing after the wrapped stage happens if the
 * graph has no grouping or no marked-groups data. Every node that is not a marked group is mapped
 * to its nearest marked ancestor or the grouping root. A view built from that map is activated
 * once per marked group before arranging.
 */
namespace y.layout.organic.circular
{
	/// <summary>
	/// Layout stage that arranges the content of marked group nodes inside
	/// the bounds of these group nodes.
	/// </summary>
	internal class CellIteratedSeparatorStage : IteratedSeparatorStage
	{
		public CellIteratedSeparatorStage()
			: base()
		{
		}
		public CellIteratedSeparatorStage(LayoutStage stage)
			: base(stage)
		{
		}
		//---------------------------------------------------------------------------
		public override bool canLayout(LayoutGraph graph)
		{
			return true;
		}
		//---------------------------------------------------------------------------
		public override void doLayout(LayoutGraph graph)
		{
			// The wrapped stage runs before the early returns, so its result stands even when this
			// stage does nothing more.
			if (sublayouter != null)
				sublayouter.doLayout(graph);

			DataProvider insetsProvider = graph.getDataProvider(GroupingKeys.NodeInsets);
			DataProvider markedProvider = graph.getDataProvider(SeparatorKeys.MarkedGroups);
			bool grouped = !Grouping.isFlat(graph);
			if (!grouped)
				return;
			if (markedProvider == null)
				return;

			Insets defaultInsets = new Insets(5.0, 5.0, 5.0, 5.0);
			Grouping grouping = new Grouping(graph);
			NodeMap parentMap = graph.createNodeMap();
			ObjectSet seen = new ObjectSet();
			NodeList groups = new NodeList();
			// collect marked groups and map every other node to its nearest marked ancestor
			INodeCursor nc = graph.getNodeCursor();
			while (nc.Ok)
			{
				Node node = nc.Node;
				if (grouping.isGroupNode(node) && markedProvider.getBool(node))
				{
					// The seen set keeps a marked group from entering the list twice.
					if (seen.add(node))
						groups.add(node);
				}
				else
				{
					Node parent = grouping.getParent(node);
					// Unmarked ancestors are skipped; a node with no marked ancestor maps to the
					// grouping root.
					while (parent != grouping.Root && !markedProvider.getBool(parent))
						parent = grouping.getParent(parent);
					parentMap.set(node, parent);
				}
				nc.Next();
			}

			SubgraphView view = new SubgraphView(graph, parentMap);
			INodeCursor gc = groups.nodes();
			while (gc.Ok)
			{
				Node group = gc.Node;
				view.activate(group);
				Insets insets = defaultInsets;
				if (insetsProvider != null)
				{
					Insets groupInsets = Conversions.toInsets(insetsProvider.get(group));
					if (groupInsets != null)
						insets = groupInsets;
				}
				// With default insets of 5 and a group at (100, 50) sized 200 by 120, content goes
				// into (105, 55) sized 190 by 110.
				double x = graph.getX(group) + insets.Left;
				double y = graph.getY(group) + insets.Top;
				double width = graph.getWidth(group) - insets.Left - insets.Right;
				double height = graph.getHeight(group) - insets.Top - insets.Bottom;
				GraphHider hider = new GraphHider(graph);
				DataProvider affectedProvider = graph.getDataProvider(LayoutKeys.AffectedNodes);
				if (affectedProvider != null)
				{
					// hide all nodes that shall not be arranged
					INodeCursor ac = graph.getNodeCursor();
					while (ac.Ok)
					{
						Node node = ac.Node;
						if (!affectedProvider.getBool(node))
							hider.hide(node);
						ac.Next();
					}
				}
				LayoutTool.arrangeWithin(graph, x, y, width, height);
				// Unhiding after each group leaves every node visible for the next group's
				// filtering.
				if (affectedProvider != null)
					hider.unhideAll();
				gc.Next();
			}
			view.restore();
			graph.disposeNodeMap(parentMap);
			grouping.dispose();
		}
	}
}
