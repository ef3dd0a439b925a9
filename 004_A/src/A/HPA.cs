/*
 * Builds an EPA breadth-first from the EKL of a JCR. nodeQueue and treeNodeQueue are filled and
 * drained in step, so each VAR taken out is paired with its own XBA. Every child from hierarchy.O
 * gets an XBA under its parent, but only children where hierarchy.G holds are queued for further
 * expansion.
 */
using zaldaNia.jalsaTro.Algorithms;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace A
{
	internal class HPA
	{
		public HPA()
		{
		}
		public static EPA R(JCR graph)
		{
			EKL hierarchy = new EKL(graph);
			EPA tree = new EPA((zaldaNia.jalsaTro.Algorithms.Graph) graph);
			FXR nodeQueue = new FXR();
			FXR treeNodeQueue = new FXR();
			tree.L((XBA) null);
			treeNodeQueue.RR(tree.I());
			nodeQueue.RR(hierarchy.T);
			while (!nodeQueue.P)
			{
				VAR node = (VAR) nodeQueue.XR();
				XBA treeNode = (XBA) treeNodeQueue.XR();
				IRR children = hierarchy.O(node).EA();
				while (children.Q)
				{
					VAR child = children.IR;
					XBA childTreeNode = tree.R(treeNode, (FXR) null, child);
					treeNode.R((NPA) childTreeNode);
					if (hierarchy.G(child))
					{
						treeNodeQueue.RR(childTreeNode);
						nodeQueue.RR(child);
					}
					children.P();
				}
			}
			hierarchy.H();
			return tree;
		}
	}
}
