/*
 * Builds a DuD tree that mirrors a walk of the graph made by jH. Two queues move in step, one
 * holding graph nodes and one holding the matching tree nodes. Every child the walk reports gets a
 * tree node under its parent, but only children for which traversal.P is true are queued to be
 * expanded further.
 */
namespace S
{
	internal sealed class DuX
	{
		public static DuD Q(KX graph)
		{
			jH traversal = new jH(graph);
			DuD tree = new DuD(graph);
			DX nodeQueue = new DX();
			DX treeNodeQueue = new DX();
			tree.yA(null);
			treeNodeQueue.n(tree.gy());
			nodeQueue.n(traversal.o);
			while (!nodeQueue.E)
			{
				eP node = (eP) nodeQueue.J();
				DRz treeNode = (DRz) treeNodeQueue.J();
				eR cursor = traversal.n(node).H();
				while (cursor.L)
				{
					eP child = cursor.A;
					DRz childTreeNode = tree.Q(treeNode, (DX) null, child);
					treeNode.a((Duu) childTreeNode);
					if (traversal.P(child))
					{
						treeNodeQueue.n(childTreeNode);
						nodeQueue.n(child);
					}
					cursor.h();
				}
			}
			traversal.X();
			return tree;
		}
	}
}
