/*
 * Produces a depth-first finishing order of the graph. It starts only from nodes with no incoming
 * edges, and when a filter is given it counts and follows only the edges the filter accepts. An
 * explicit stack replaces recursion: a node is pushed back on its first visit and added to the
 * order when popped again, after its successors. Nodes reachable from no such root never enter the
 * order.
 */
using zaldaNia.jalsaTro.Algorithms;
using System;
namespace A
{
	internal class VXL
	{
		/// <summary>
		/// Unvisited is null, so any node whose mark reads null counts as unvisited.
		/// </summary>
		private static readonly System.Object Unvisited = null;
		private static readonly System.Object Active = new System.Object();
		private static readonly System.Object Finished = new System.Object();

		public static TAR R(zaldaNia.jalsaTro.Algorithms.Graph graph, NXR filter)
		{
			TAR stack = new TAR();
			TAR order = new TAR();
			KRR marks = graph.XL();
			IRR nodes = graph.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				int inDegree = 0;
				if (filter == null)
				{
					inDegree = node.JR;
				}
				else
				{
					PXR inEdges = node.ZR();
					for (; inEdges.Q; inEdges.P())
					{
						if (filter.K(inEdges.UR))
						{
							inDegree++;
						}
					}
				}
				
				if (inDegree == 0)
				{
					stack.RR(node);
					while (!stack.P)
					{
						VAR current = (VAR) stack.XR();
						// A node pushed twice before its visit is popped again after it is
						// Finished and matches neither branch, so it is ignored.
						if (marks.O(current) == Active)
						{
							marks.D(current, Finished);
							order.V(current);
						}
						else if (marks.O(current) == Unvisited)
						{
							marks.D(current, Active);
							stack.RR(current);
							PXR outEdges = current.QR();
							for (; outEdges.Q; outEdges.P())
							{
								OXR edge = outEdges.UR;
								if (filter == null || filter.K(edge))
								{
									VAR target = edge.P;
									if (marks.O(target) == Unvisited)
									{
										stack.RR(target);
									}
								}
							}
						}
					}
				}
				nodes.P();
			}
			graph.AL(marks);
			return order;
		}
	}
}
