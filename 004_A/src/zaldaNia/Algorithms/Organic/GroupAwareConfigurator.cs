/*
 * Turns off the core's default group handling and installs a handler for graphs that have groups.
 * The handler flags each group node that has children and links every node whose parent is not the
 * root to that parent's group info.
 */
namespace zaldaNia.Algorithms.Organic
{
	/// <summary>
	/// Configurator that replaces the default group handling by a handler
	/// that marks group nodes and assigns each node its parent group.
	/// </summary>
	internal class GroupAwareConfigurator : LayoutConfigurator
	{
		public GroupAwareConfigurator()
		{
		}

		public override void Configure(ForceLayoutCore core)
		{
			base.Configure(core);
			core.DefaultGroupHandling = false;
			core.AddHandler(new GroupHandler());
		}

		internal class GroupHandler : ILayoutDataHandler
		{
			public GroupHandler()
			{
			}

			public virtual void Apply(LayoutContext context, LayoutData data)
			{
				LayoutGraph graph = data.GetGraph();
				// Flat graphs return before any GroupingInfo is built.
				if (GroupingInfo.IsFlat(graph))
				{
					return;
				}
				GroupingInfo grouping = new GroupingInfo(graph);
				try
				{
					INodeCursor cursor = graph.GetNodeCursor();
					while (cursor.Ok)
					{
						Node node = cursor.Node;
						LayoutData.NodeInfo info = data.GetNodeInfo(node);
						// Group nodes without children are not flagged.
						if (grouping.IsGroupNode(node) && grouping.GetChildren(node).Count > 0)
						{
							info.SetGroupNode(true);
						}
						if (grouping.GetParent(node) != grouping.Root)
						{
							info.SetParentGroup(data.GetGroupInfo(grouping.GetParent(node)));
						}
						cursor.Next();
					}
				}
				finally
				{
					// Disposed in finally, so it is released even when a lookup throws.
					grouping.Dispose();
				}
			}
		}
	}
}
