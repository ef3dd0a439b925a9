/*
 * Runs the core AV on the graph. When OIC.EE holds, RF and PF first pair each node with the node
 * whose GIC.S id equals its GIC.P parent id, keep the graph.ZE result for each pair in addedEdges,
 * run the core, then pass each kept result to graph.ME. Otherwise the core runs on the graph as it
 * is, and with no core nothing is done.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public class CZC : JG
	{
		public CZC()
		{
		}
		public override bool RF(FZE graph)
		{
			// flag starts true, so RF returns true when no core is set.
			bool flag = true;
			if (OIC.EE(graph))
			{
				YCE core = AV;
				if (core != null)
				{
					OBE idProvider = graph.RE(GIC.S);
					OBE parentIdProvider = graph.RE(GIC.P);
					IVC nodesById = new VAC();
					REE nodeCursor = graph.IS();
					while (nodeCursor.O)
					{
						// All nodes are indexed before any parent lookup, so a child can find a
						// parent that comes later in cursor order.
						nodesById.D(idProvider.Q(nodeCursor.RE), nodeCursor.RE);
						nodeCursor.G();
					}
					IES addedEdges = new IES(graph.XE);
					REE childCursor = graph.IS();
					while (childCursor.O)
					{
						KSE child = childCursor.RE;
						object parentId = parentIdProvider.Q(child);
						// A child without a parent id, or whose parent id matches no node, gets no
						// pair.
						if (parentId != null)
						{
							KSE parent = (KSE)nodesById.M(parentId);
							if (parent != null)
							{
								addedEdges.M(graph.ZE(child, parent));
							}
						}
						childCursor.G();
					}
					flag &= core.RF(graph);
					// graph.ME runs only after the core call, so the core works with the added
					// pairs present.
					for (int i = 0; i < addedEdges.Count; i++)
					{
						graph.ME((ABE)addedEdges.NS(i));
					}
				}
			}
			else
			{
				YCE core = AV;
				if (core != null)
				{
					flag = core.RF(graph);
				}
			}
			return flag;
		}
		public override void PF(FZE graph)
		{
			if (OIC.EE(graph))
			{
				YCE core = AV;
				if (core != null)
				{
					OBE idProvider = graph.RE(GIC.S);
					OBE parentIdProvider = graph.RE(GIC.P);
					IVC nodesById = new VAC();
					REE nodeCursor = graph.IS();
					while (nodeCursor.O)
					{
						nodesById.D(idProvider.Q(nodeCursor.RE), nodeCursor.RE);
						nodeCursor.G();
					}
					IES addedEdges = new IES(graph.XE);
					REE childCursor = graph.IS();
					while (childCursor.O)
					{
						KSE child = childCursor.RE;
						object parentId = parentIdProvider.Q(child);
						if (parentId != null)
						{
							KSE parent = (KSE)nodesById.M(parentId);
							if (parent != null)
							{
								addedEdges.M(graph.ZE(child, parent));
							}
						}
						childCursor.G();
					}
					core.PF(graph);
					for (int i = 0; i < addedEdges.Count; i++)
					{
						graph.ME((ABE)addedEdges.NS(i));
					}
				}
			}
			else
			{
				YCE core = AV;
				if (core != null)
				{
					core.PF(graph);
				}
			}
		}
	}
}
