/*
 * Numbers the nodes of a graph and converts between number arrays and node sequences.
 * SortByInDegree hands out numbers as node counters reach zero and reports whether every node got
 * one; R(Graph) turns a false result into an ArgumentException. DepthFirstSorter numbers a node
 * once its edge list from OR is exhausted, either into an int array or by appending to a TAR. U
 * and StoreOrder are inverses: U places each node at the slot given by its number, and StoreOrder
 * writes each node's position back into an array indexed by Z.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public class KAR
	{
		/* Topological Sort *********************************/
		public static bool R(Graph graph, int[] order)
		{
			return SortByInDegree(graph, order);
		}

		public static TAR R(Graph graph)
		{
			int[] order = new int[graph.XA];
			if ( !KAR.R(graph, order) )
			{
				throw new System.ArgumentException("Graph is not acyclic");
			}
			return U(graph, order);
		}

		public static void L(Graph graph, int[] order)
		{
			new DepthFirstSorter().Order(graph, order);
		}

		public static TAR L(Graph graph)
		{
			return new DepthFirstSorter().Order(graph);
		}

		public static void S(Graph graph, int[] order)
		{
			StoreOrder(new OLA(graph).R(), order);
		}

		public static void S(Graph graph, int[] order, OXR edge)
		{
			StoreOrder(new OLA(graph).R(edge), order);
		}

		public static TAR S(Graph graph)
		{
			return new OLA(graph).R();
		}

		/// <summary>
		/// order must hold a distinct value in 0..RA-1 for every node, or an index goes out of
		/// range or a slot stays null; for example, order {2,0,1} over nodes with Z 0,1,2 yields
		/// n1, n2, n0.
		/// </summary>
		public static TAR U(Graph graph, int[] order)
		{
			VAR[] nodes = new VAR[graph.RA];
			IRR cursor = graph.CA();
			while (true)
			{
				if ( !cursor.Q )
				{
					break;
				}
				VAR node = cursor.IR;
				int index = node.Z;
				nodes[order[index]] = node;
				cursor.P();
			}
			return new TAR(nodes);
		}

		/// <summary>
		/// values is read by visiting position, not by Z, so values[i] goes to the i-th node the
		/// cursor yields.
		/// </summary>
		public static void W(Graph graph, int[] values, KRR map)
		{
			int index = 0;
			IRR cursor = graph.CA();
			while (true)
			{
				if ( !cursor.Q )
				{
					break;
				}
				map.P(cursor.IR, values[index]);
				cursor.P();
				index++;
			}
		}

		public static void W(TAR nodes, KRR map)
		{
			int index = 0;
			IRR cursor = nodes.EA();
			while (true)
			{
				if ( !cursor.Q )
				{
					break;
				}
				map.P(cursor.IR, index);
				cursor.P();
				index++;
			}
		}

		private static void StoreOrder(TAR nodes, int[] order)
		{
			int index = 0;
			IRR cursor = nodes.EA();
			while (true)
			{
				if ( !cursor.Q )
				{
					break;
				}
				order[cursor.IR.Z] = index;
				cursor.P();
				index++;
			}
		}

		/// <summary>
		/// Each counter starts at the node's JR and zero-counter nodes are queued. Each node taken
		/// out gets the next number and lowers the counter of every P along its OR/AR chain,
		/// queueing those that reach zero. A node that is never queued stays at -1, so count falls
		/// short of RA and the result is false.
		/// </summary>
		private static bool SortByInDegree(Graph graph, int[] order)
		{
			int[] inDegree = new int[graph.RA];
			ZLA queue = new ZLA(graph.RA);
			int count = 0;
			IRR cursor = graph.CA();
			while (cursor.Q)
			{
				VAR node = cursor.IR;
				int index = node.Z;
				if ((inDegree[index] = node.JR) == 0)
				{
					queue.L(node);
				}
				order[index] = -1;
				cursor.P();
			}
			while (true)
			{
				VAR current;
				if ( !queue.L() )
				{
					current = (VAR)queue.W();
				}
				else
				{
					break;
				}
				int currentIndex = current.Z;
				order[currentIndex] = count++;
				OXR edge = current.OR;
				while (true)
				{
					if (edge == null)
					{
						break;
					}
					VAR target;
					int targetIndex = (target = edge.P).Z;
					if (((inDegree[targetIndex] = inDegree[targetIndex] - 1) == 0))
					{
						queue.L(target);
					}
					edge = edge.AR;
				}
			}
			return (count == graph.RA);
		}

		/// <summary>
		/// Iterative depth-first walk in which stack[top] holds the edge being examined at each
		/// depth, so depth is bounded by the XA-length stack array.
		/// </summary>
		private class DepthFirstSorter
		{
			private int counter;

			public DepthFirstSorter()
			{
			}

			internal void Order(Graph graph, int[] order)
			{
				int index = graph.XA - 1;
				while (index >= 0)
				{
					order[index] = -1;
					index--;
				}
				OXR[] stack = new OXR[graph.XA];
				counter = 0;
				IRR sources = graph.CA();
				// Only the first node whose JR is zero is visited here; the loop breaks after that
				// one Visit or when the cursor runs out, and the next pass picks up every node
				// still at -1.
				while (true)
				{
					if (sources.Q)
					{
						VAR source = sources.IR;
						if (source.JR != 0)
						{
							sources.P();
							continue;
						}
						this.Visit(source, stack, order);
					}
					break;
				}
				IRR nodes = graph.CA();
				while (nodes.Q)
				{
					VAR node = nodes.IR;
					if (order[node.Z] == -1)
					{
						this.Visit(node, stack, order);
					}
					nodes.P();
				}
			}

			internal TAR Order(Graph graph)
			{
				TAR result = new TAR();
				sbyte[] state = new sbyte[graph.XA];
				OXR[] stack = new OXR[graph.XA];
				IRR sources = graph.CA();
				while (sources.Q)
				{
					VAR source = sources.IR;
					if (source.JR != 0)
					{
						sources.P();
						continue;
					}
					this.Visit(source, stack, state, result);
					break;
				}
				IRR nodes = graph.CA();
				while (nodes.Q)
				{
					VAR node = nodes.IR;
					if (state[node.Z] == 0)
					{
						this.Visit(node, stack, state, result);
					}
					nodes.P();
				}
				return result;
			}

			/// <summary>
			/// order values are -1 for unseen, -2 for on the current path, and otherwise the final
			/// number. A target that is not -1 is skipped by moving to edge.AR; when the chain
			/// ends, edge.Q takes the next number and the level is popped. A node whose TR is zero
			/// is numbered at once and never pushed.
			/// </summary>
			private void Visit(VAR start, OXR[] stack, int[] order)
			{
				if (start.TR == 0)
				{
					order[start.Z] = counter++;
					return;
				}
				int top = 0;
				order[start.Z] = -2;
				stack[top] = start.OR;
				while (true)
				{
					if (top >= 0)
					{
						OXR edge = stack[top];
						VAR target = edge.P;
						int targetIndex = target.Z;
						if (order[targetIndex] != -1)
						{
							OXR next = edge.AR;
							if (next != null)
							{
								stack[top] = next;
							}
							else
							{
								order[edge.Q.Z] = counter++;
								top--;
							}
						}
						else
						{
							if (target.TR != 0)
							{
								order[targetIndex] = -2;
								stack[top = top + 1] = target.OR;
							}
							else
							{
								order[targetIndex] = counter++;
							}
						}
					}
					else
					{
						break;
					}
				}
			}

			/// <summary>
			/// Same walk as the int version, with state 0 unseen, -1 on the path and -2 finished; a
			/// finished node is appended to result instead of being numbered.
			/// </summary>
			private void Visit(VAR start, OXR[] stack, sbyte[] state, TAR result)
			{
				if (start.TR == 0)
				{
					state[start.Z] = -2;
					result.K(start);
					return;
				}
				int top = 0;
				state[start.Z] = -1;
				stack[top] = start.OR;
				while (true)
				{
					if (top >= 0)
					{
						OXR edge = stack[top];
						VAR target = edge.P;
						int targetIndex = target.Z;
						if (state[targetIndex] != 0)
						{
							OXR next = edge.AR;
							if (next != null)
							{
								stack[top] = next;
							}
							else
							{
								state[edge.Q.Z] = -2;
								result.K(edge.Q);
								top--;
							}
						}
						else
						{
							if (target.TR != 0)
							{
								state[targetIndex] = -1;
								stack[top = top + 1] = target.OR;
							}
							else
							{
								state[targetIndex] = -2;
								result.K(target);
							}
						}
					}
					else
					{
						break;
					}
				}
			}
		}
	}
}
