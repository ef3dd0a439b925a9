///
/// Builds the tree structure that contains the grouping information of a graph.
///
internal class GroupTreeBuilder
{
	///
	/// Builds the group tree of the given graph.
	public static GroupTree Build(zaldaNia.Layout.LayoutGraph graphLayout)
	{
		//create group support
		zaldaNia.Layout.Grouping.GroupingSupport groupSupport = new zaldaNia.Layout.Grouping.GroupingSupport(graphLayout);

		GroupTree tree = new GroupTree(graphLayout);
		zaldaNia.Algorithms.YList queue = new zaldaNia.Algorithms.YList();
		zaldaNia.Algorithms.YList treeStack = new zaldaNia.Algorithms.YList();

		// SetRoot(null) makes an empty root item that wraps no graph node; it is paired with the
		// group support's root pushed just below.
		tree.SetRoot(null);
		treeStack.Push(tree.GetIterator());
		queue.Push(groupSupport.Root);

		// Both lists get the same pushes and pops in the same order, so each popped graph node
		// comes with the tree node built for it.
		while (!queue.IsEmpty())
		{
			zaldaNia.Algorithms.Node parent = (zaldaNia.Algorithms.Node) queue.Pop();
			GroupTreeNode parentNode = (GroupTreeNode) treeStack.Pop();

			for (zaldaNia.Algorithms.INodeCursor nc = groupSupport.GetChildren(parent).Nodes(); nc.Ok; nc.Next())
			{
				zaldaNia.Algorithms.Node currentNode = nc.Node;
				// CreateItem also maps currentNode to its tree node, so GetItem can find it later.
				GroupTreeNode node = tree.CreateItem(parentNode, null, currentNode);

				parentNode.AddChild(node);
				// Only group nodes are queued, because only their children still have to be read;
				// other nodes stay leaves.
				if (groupSupport.IsGroupNode(currentNode))
				{
					treeStack.Push(node);
					queue.Push(currentNode);
				}
			}
		}

		groupSupport.Dispose();
		return tree;
	}
}
