using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public class ISE
	{
		public ISE()
		{
		}
		
		/// <summary> Checks whether the given graph is acyclic and writes a topological
		/// numbering to index.
		/// </summary>
		/// <param name="graph">the graph to check.
		/// </param>
		/// <param name="index">Storage for the topological index. This array must be large
		/// enough to be indexed with the IDs of the nodes of this graph.
		/// Nodes that are not reached because of a cycle keep the value -1.
		/// </param>
		/// <returns> true if the given graph is acyclic, false otherwise.
		/// </returns>
		public static bool S(Graph graph, int[] index)
		{
			// Returns false as soon as some node can never lose all its parents, which only
			// happens when it lies on or behind a cycle.
			return checkAcyclic(graph, index);
		}
		
		/// <summary> Returns the nodes of the given graph in topological order.
		/// </summary>
		/// <param name="graph">the graph whose nodes are to be ordered.
		/// </param>
		/// <exception cref="ArgumentException"> if the graph contains cycles.
		/// </exception>
		public static VSE S(Graph graph)
		{
			// The numbering is indexed by node ID, so it is sized by XE rather than by the node
			// count.
			int[] numbering = new int[graph.XE];
			if (!ISE.S(graph, numbering))
			{
				throw new System.ArgumentException("Graph is not acyclic");
			}
			
			// Valid only because an acyclic result numbers every node 0..n-1 exactly once, so each
			// node lands in its own slot.
			return T(graph, numbering);
		}
		
		/// <summary> Computes a reverse topological numbering of the nodes of the given graph
		/// by depth first search. A node is numbered after all nodes it reaches.
		/// </summary>
		/// <param name="graph">the graph that will be assigned an order
		/// </param>
		/// <param name="order">storage for the numbering, indexed with the node IDs
		/// </param>
		public static void  P(Graph graph, int[] order)
		{
			// Nodes are numbered in finishing order, so for an edge u->v the number of v is always
			// lower than the number of u.
			new DFS_ReverseTopologicalIndexing().dfsAssign(graph, order);
		}
		
		/// <summary> Returns the nodes of the given graph in reverse topological order,
		/// computed by depth first search.
		/// </summary>
		public static VSE P(Graph pGraph)
		{
			return new DFS_ReverseTopologicalIndexing().dfsOrder(pGraph);
		}
		
		/// <summary> Writes the position of each node in the order computed by ACS.
		/// </summary>
		public static void  L(Graph graph, int[] order)
		{
			reorderList(new ACS(graph).S(), order);
		}
		
		/// <summary> Writes the position of each node in the order computed by ACS
		/// for the given edge.
		/// </summary>
		public static void  L(Graph graph, int[] order, ABE marker)
		{
			reorderList(new ACS(graph).S(marker), order);
		}
		
		public static VSE L(Graph graph)
		{
			return new ACS(graph).S();
		}
		
		/// <summary> Returns the nodes of the graph sorted by the given numbering.
		/// </summary>
		public static VSE T(Graph graph, int[] numbering)
		{
			// Sized by node count; numbering values must lie in 0..BS-1, and node IDs are used as
			// indices into numbering.
			KSE[] stack = new KSE[graph.BS];
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				int index = node.U;
				// A duplicate number would overwrite a node and leave a null slot in the list.
				stack[numbering[index]] = node;
				nodes.G();
			}
			return new VSE(stack);
		}
		
		public static void  R(Graph graph, int[] numbering, IEE acceptor)
		{
			int counter = 0;
			REE nodes2 = graph.IS();
			while (nodes2.O)
			{
				// Pairs the k-th node of the graph iteration with numbering[k], so numbering is
				// read by position, not by node ID.
				acceptor.G(nodes2.RE, numbering[counter]);
				nodes2.G();
				counter++;
			}
		}
		
		public static void  R(VSE list, IEE acceptor)
		{
			int counter = 0;
			REE nodes2 = list.OS();
			while (nodes2.O)
			{
				// The value handed to the acceptor is the node's position in the list, starting at
				// 0.
				acceptor.G(nodes2.RE, counter);
				nodes2.G();
				counter++;
			}
		}
		
		private static void  reorderList(VSE list, int[] numbering)
		{
			int counter = 0;
			REE nodes2 = list.OS();
			while (nodes2.O)
			{
				// Inverse of the list: for the list [c, a, b], numbering[c.U]=0, numbering[a.U]=1,
				// numbering[b.U]=2.
				numbering[nodes2.RE.U] = counter;
				nodes2.G();
				counter++;
			}
		}
		
		private static bool checkAcyclic(Graph graph, int[] topo_index)
		{
			// specifies the number of parents of each node
			int[] counts = new int[graph.BS];
			// Nodes are enqueued only when their parent count reaches zero, so each node enters at
			// most once.
			JCS queue = new JCS(graph.BS);
			
			// Initialize all nodes with the number of their parents and compute
			// initial "no parent" set.
			int freeNodes = 0;
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				int index = node.U;
				counts[index] = node.FE;
				if (counts[index] == 0)
				{
					queue.P(node);
				}
				// Nodes left on or behind a cycle are never dequeued and keep -1 for the caller.
				topo_index[index] = -1;
				nodes.G();
			}
			
			// while some node has no parents ...
			while (!queue.P())
			{
				//... remove the node and give it the next number
				KSE n = (KSE) queue.R();
				int i = n.U;
				topo_index[i] = freeNodes++;
				ABE edges = n.AE;
				while (edges != null)
				{
					KSE end = edges.G;
					int index = end.U;
					// The count is decremented once per edge, so multi-edges are counted as often
					// as they occur.
					int s = -- (counts[index]);
					// if end has no parent left, enqueue it for further processing
					if (s == 0)
					{
						queue.P(end);
					}
					edges = edges.SE;
				}
			}
			
			// Every node was numbered only if no cycle blocked any node; for example 3 nodes with
			// 2 numbered means a cycle.
			return (freeNodes == graph.BS);
		}
		private class DFS_ReverseTopologicalIndexing
		{
			private const sbyte WHITE = (sbyte) 0;
			private const sbyte GREY = (sbyte) - 1;
			private const sbyte BLACK = (sbyte) - 2;
			private const int TOUCHED = - 1;
			private const int CHECK = - 2;
			private const int FINISHED = - 3;
			private int counter;
			
			public DFS_ReverseTopologicalIndexing()
			{
			}
			
			internal void  dfsAssign(Graph graph, int[] order)
			{
				// Every ID slot starts at -1 (unreached); CHECK marks a node on the current stack.
				int max_index = graph.XE - 1;
				for (int i = max_index; i >= 0; i--)
				{
					order[i] = - 1;
				}
				// One stack slot per node is enough because a node is pushed only while it is
				// still -1, which happens once.
				ABE[] out_stack = new ABE[graph.XE];
				counter = 0;
				REE nodes = graph.IS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					// start at the first node without incoming edges
					if (node.FE == 0)
					{
						traverse(node, out_stack, order);
						// Only the first source seeds the order; all remaining unnumbered nodes
						// are started by the loop below.
						break;
					}
					nodes.G();
				}
				
				nodes = graph.IS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					// if the node has already been reached by traverse, do not assign it
					// numbers again
					if (order[node.U] == - 1)
					{
						traverse(node, out_stack, order);
					}
					nodes.G();
				}
			}
			
			private void  traverse(KSE v, ABE[] out_stack, int[] order)
			{
				if (v.VE == 0)
				{
					// it has no outgoing edges
					order[v.U] = counter++;
					return;
				}
				int stack_top = 0;
				// A node on the stack is no longer -1, so an edge back to it counts as already
				// visited and is skipped instead of recursing.
				order[v.U] = CHECK;
				out_stack[stack_top] = v.AE;
				// non-recursive depth first search traversal
				while (stack_top >= 0)
				{
					ABE current = out_stack[stack_top];
					KSE end = current.G;
					int index = end.U;
					// Only unvisited targets are entered; a visited target falls through to
					// advancing to the next edge.
					if (order[index] == - 1)
					{
						if (end.VE == 0)
						{
							// A node with no outgoing edges is finished at once without being
							// pushed.
							order[index] = counter++;
						}
						else
						{
							order[index] = CHECK;
							out_stack[++stack_top] = end.AE;
						}
					}
					else
					{
						ABE next = current.SE;
						if (next != null)
						{
							out_stack[stack_top] = next;
						}
						else
						{
							// all outgoing edges are processed, the node is finished
							order[current.O.U] = counter++;
							stack_top--;
						}
					}
				}
			}
			
			internal VSE dfsOrder(Graph graph)
			{
				VSE firstTraversalList = new VSE();
				// Indexed by node ID; sbyte defaults to WHITE (0), so no explicit initialisation
				// is needed.
				sbyte[] colors = new sbyte[graph.XE];
				ABE[] out_stack = new ABE[graph.XE];
				REE nodes = graph.IS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					// start at the first node without incoming edges
					if (node.FE == 0)
					{
						traverse(node, out_stack, colors, firstTraversalList);
						break;
					}
					nodes.G();
				}
				
				nodes = graph.IS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					if (colors[node.U] == WHITE)
					{
						traverse(node, out_stack, colors, firstTraversalList);
					}
					nodes.G();
				}
				return firstTraversalList;
			}
			
			private void  traverse(KSE v, ABE[] out_stack, sbyte[] colors, VSE firstTraversalList)
			{
				if (v.VE == 0)
				{
					// it has no outgoing edges
					colors[v.U] = BLACK;
					firstTraversalList.M(v);
					return;
				}
				int stack_top = 0;
				colors[v.U] = GREY; // mark node v as visited
				out_stack[stack_top] = v.AE;
				// non-recursive depth first search traversal
				while (stack_top >= 0)
				{
					ABE current = out_stack[stack_top];
					KSE end = current.G;
					int index = end.U;
					if (colors[index] == WHITE)
					{
						if (end.VE == 0)
						{
							colors[index] = BLACK;
							firstTraversalList.M(end);
						}
						else
						{
							colors[index] = GREY;
							out_stack[++stack_top] = end.AE;
						}
					}
					else
					{
						ABE next = current.SE;
						if (next != null)
						{
							out_stack[stack_top] = next;
						}
						else
						{
							colors[current.O.U] = BLACK;
							// Appending on finish gives reverse topological order, as in the
							// numbering variant.
							firstTraversalList.M(current.O); // finished!
							stack_top--;
						}
					}
				}
			}
		}
	}
}
