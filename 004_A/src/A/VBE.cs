using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace A
{
	/// <summary>
	/// Provides elementary graph algorithms.
	/// </summary>
	public class VBE
	{
		/// <summary>
		/// Assumes every edge to have cost 1
		/// </summary>
		public static void S(Graph graph, XBE marks)
		{
			VBE.S(graph, marks, TDC.L(Convert.ToDouble(1)));
		}
		
		/// <summary>
		/// Marks edges with a greedy heuristic that repeatedly handles the node with the smallest
		/// remaining incoming or outgoing cost.
		/// </summary>
		/// <param name="graph">the graph to handle</param>
		/// <param name="marks">an edge map that receives the marks</param>
		/// <param name="cost">an edge mapping to the cost of each edge</param>
		public static void S(Graph graph, XBE marks, OBE cost)
		{
			YBE edges = graph.ZS();
			while (edges.O)
			{
				marks.U(edges.PE, false);
				edges.G();
			}

			// The handled flags are indexed by edge index and the cost arrays by node index, so
			// indices must run from zero up to the counts.
			bool[] handled = new bool[graph.ES];
			double[] outCost = new double[graph.XE];
			double[] inCost = new double[graph.XE];
			IMC queue = new IMC(graph);

			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				double inSum = 0, outSum = 0;
				for (ABE edge = node.AE; edge != null; edge = edge.SE)
				{
					outSum += cost.D(edge);
				}
				for (ABE edge = node.IE; edge != null; edge = edge.CE)
				{
					inSum += cost.D(edge);
				}
				// The priority is the smaller of the node's two cost totals. A node with outgoing
				// cost 3 and incoming cost 1 enters with priority 1.
				queue.K(node, Math.Min(outSum, inSum));
				outCost[node.U] = outSum;
				inCost[node.U] = inSum;
				nodes.G();
			}

			while (!queue.T)
			{
				KSE node = queue.F();
				int nodeIndex = node.U;
				// When incoming cost outweighs outgoing cost, the outgoing edges are the ones
				// marked; otherwise the incoming edges are marked. The unhandled edges on the
				// other side are only removed from the neighbours' totals.
				if (inCost[nodeIndex] >= outCost[nodeIndex])
				{
					for (ABE edge = node.AE; edge != null; edge = edge.SE)
					{
						int edgeIndex = edge.U;
						if (!handled[edgeIndex])
						{
							KSE target = edge.G;
							int targetIndex = target.U;
							inCost[targetIndex] -= cost.D(edge);
							marks.U(edge, true);
							// Each neighbour's priority is lowered by the cost of the edge just
							// removed, so later picks see only the edges still unhandled.
							queue.J(target, Math.Min(inCost[targetIndex], outCost[targetIndex]));
							// An edge is handled once, at whichever end node is dequeued first.
							handled[edgeIndex] = true;
						}
					}
					for (ABE edge = node.IE; edge != null; edge = edge.CE)
					{
						int edgeIndex = edge.U;
						if (!handled[edgeIndex])
						{
							KSE source = edge.O;
							int sourceIndex = source.U;
							outCost[sourceIndex] -= cost.D(edge);
							queue.J(source, Math.Min(inCost[sourceIndex], outCost[sourceIndex]));
							handled[edgeIndex] = true;
						}
					}
				}
				else
				{
					for (ABE edge = node.AE; edge != null; edge = edge.SE)
					{
						int edgeIndex = edge.U;
						if (!handled[edgeIndex])
						{
							KSE target = edge.G;
							int targetIndex = target.U;
							inCost[targetIndex] -= cost.D(edge);
							queue.J(target, Math.Min(inCost[targetIndex], outCost[targetIndex]));
							handled[edgeIndex] = true;
						}
					}
					for (ABE edge = node.IE; edge != null; edge = edge.CE)
					{
						int edgeIndex = edge.U;
						if (!handled[edgeIndex])
						{
							KSE source = edge.O;
							int sourceIndex = source.U;
							outCost[sourceIndex] -= cost.D(edge);
							marks.U(edge, true);
							queue.J(source, Math.Min(inCost[sourceIndex], outCost[sourceIndex]));
							handled[edgeIndex] = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Marks each edge whose source precedes its target in the node order computed for the graph.
		/// </summary>
		/// <param name="graph">the graph to handle.</param>
		/// <param name="marks">an edge map that receives the marks.</param>
		public static void P(Graph graph, XBE marks)
		{
			int[] order = new int[graph.XE];
			ISE.P(graph, order);
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				marks.U(edge, false);
				// Equal order values leave the edge unmarked, so self-loops are never marked.
				if (order[edge.O.U] < order[edge.G.U])
				{
					marks.U(edge, true);
				}
				edges.G();
			}
		}

		/// <summary>
		/// Collects the edges of a cycle detected during a depth-first search.
		/// </summary>
		/// <param name="graph">the graph to search</param>
		/// <param name="directed">whether the search treats the edges as directed</param>
		/// <returns>the edges of the found cycle, or an empty list</returns>
		public static UBE L(Graph graph, bool directed)
		{
			UBE cycle = new UBE();
			UX visitor = new VBE.CycleVisitor(cycle);
			visitor.SE = directed;
			visitor.NE(graph);
			return cycle;
		}

		public static UBE T(Graph graph, bool components)
		{
			if (components)
			{
				return R(graph);
			}
			else
			{
				return K(graph);
			}
		}

		/// <summary>
		/// Collects the edges whose end points got the same component number.
		/// </summary>
		/// <param name="graph">the graph to handle</param>
		internal static UBE R(Graph graph)
		{
			UBE result = new UBE();
			IEE components = TJC.S(new int[graph.XE]);
			PEE.J(graph, components);
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				// Both end points carry a number from the same computation. An edge qualifies when
				// its source and target share a component.
				if (components.J(edge.O) == components.J(edge.G))
				{
					result.M(edge);
				}
				edges.G();
			}
			return result;
		}

		/// <summary>
		/// Collects the self-loops and the edges of components that hold more than one other edge.
		/// </summary>
		/// <param name="graph">the graph to handle.</param>
		internal static UBE K(Graph graph)
		{
			XBE components = TJC.P(new int[graph.ES]);
			int componentCount = PEE.K(graph, components);
			int[] sizes = new int[componentCount];
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				// Self-loops are left out of the sizes and added to the result without condition.
				if (!edge.BE)
				{
					sizes[components.J(edge)]++;
				}
				edges.G();
			}
			UBE result = new UBE();
			edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				// A non-loop edge is kept only if its component counts at least two non-loop
				// edges.
				if (edge.BE || sizes[components.J(edge)] > 1)
				{
					result.M(edge);
				}
				edges.G();
			}
			return result;
		}

		/// <summary>
		/// Collects the edges of the current search path and stops at the first edge
		/// that closes a cycle, keeping only the edges of that cycle.
		/// </summary>
		private sealed class CycleVisitor : UX
		{
			internal bool done;
			private readonly UBE edges;

			public CycleVisitor(UBE edges)
			{
				this.edges = edges;
				this.done = false;
			}

			protected override void EE(ABE edge, KSE node, bool treeEdge)
			{
				if (!this.done)
				{
					// Reaching a node still in the state UX.I closes a cycle, and only the first
					// such edge is used.
					if (F.Q(node) == UX.I)
					{
						this.done = true;
						RE();
						int count = this.edges.Count;
						// The path is walked backward from its end to the first edge touching the
						// closing node. Count ends as the number of edges that belong to the
						// cycle.
						YBE cursor = this.edges.DS();
						cursor.EE();
						while (cursor.O)
						{
							if (cursor.PE.O == node || cursor.PE.G == node)
							{
								break;
							}
							cursor.W();
							count--;
						}
						// A self-loop alone forms the cycle, so the path gathered so far is
						// discarded.
						if (edge.BE)
						{
							this.edges.Clear();
						}
						else
						{
							// Count is decremented before the test, so count minus one edges are
							// removed from the front. This drops the leading path edges that lie
							// before the cycle.
							while ((count = count - 1) > 0)
							{
								this.edges.BE();
							}
						}
						this.edges.I(edge);
					}
					else if (treeEdge)
					{
						this.edges.I(edge);
					}
				}
			}

			/// <summary>
			/// Leaving an edge removes the path's last edge, which keeps the list equal to the
			/// current search path until a cycle is found.
			/// </summary>
			protected override void LE(ABE edge, KSE node)
			{
				if (!this.done)
				{
					this.edges.ME(this.edges.TE);
				}
			}
		}
	}
}
