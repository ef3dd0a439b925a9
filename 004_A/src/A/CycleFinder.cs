using System;

namespace A 
{
	/// <summary>
	/// Helper methods that find cycles and edges lying on cycles of a graph.
	/// </summary>
	public class CycleFinder
	{
		/**
		 * Standard constructor.
		 */
		public CycleFinder()
		{
		}

		/**
		 * Marks the edges that have to be reversed to break the cycles of the graph,
		 * using a greedy strategy where every edge has the weight 1.
		 */
    public static void FindCycleEdgesGreedy(zaldaNia.jalsaTro.Algorithms.Graph graph, NXR cycleEdges) 
		{
			// With every weight equal to 1, the greedy choice uses edge counts.
			FindCycleEdgesGreedy(graph, cycleEdges, MDL.S(1.0));
		}

		/**
		 * Marks the edges that have to be reversed to break the cycles of the graph,
		 * using a greedy strategy that considers the given edge weights.
		 */
		public static void FindCycleEdgesGreedy(zaldaNia.jalsaTro.Algorithms.Graph graph, NXR cycleEdges, BXR edgeWeights) 
		{
			// Every edge is reset to false first, so edges that are never marked end up false.
			for (PXR edges = graph.GA(); edges.Q; edges.P())
			{
				cycleEdges.Z(edges.UR, false);
			}
			// Edge and node ids index these arrays, so they must be dense and below the graph's
			// edge and node counts.
			bool[] isEdgeProcessed = new bool[graph.AA];
			double[] outWeight = new double[graph.XA];
			double[] inWeight = new double[graph.XA];
			CFL queue = new CFL(graph);
			for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				double totalIn = 0;
				double totalOut = 0;
				for (Edge edge = node.OR; edge != null; edge = edge.NextOutEdge)
				{
					totalOut += edgeWeights.G(edge);
				}
				for (Edge edge = node.KR; edge != null; edge = edge.NextInEdge)
				{
					totalIn += edgeWeights.G(edge);
				}
				// Nodes are ranked by the smaller of their in-weight and out-weight. A node with
				// out 3 and in 1 gets priority 1, since reversing its single in-edge side costs
				// less.
				queue.M(node, Math.Min(totalOut, totalIn));
				outWeight[node.Z] = totalOut;
				inWeight[node.Z] = totalIn;
			}
			// Every edge is processed exactly once, when the first of its end nodes is taken from
			// the queue.
			while (!queue.U)
			{
				VAR node = queue.I();
				int nodeId = node.Z;
				// On ties the outgoing side is reversed and the incoming side is kept.
				if (inWeight[nodeId] >= outWeight[nodeId])
				{
					// the remaining outgoing edges of the node are reversed
					for (Edge edge = node.OR; edge != null; edge = edge.NextOutEdge)
					{
						int edgeId = edge.Index;
						if (!isEdgeProcessed[edgeId])
						{
							VAR opposite = edge.Target;
							int oppositeId = opposite.Z;
							// The neighbour loses this edge's weight, so its priority is updated
							// to reflect only its remaining edges.
							inWeight[oppositeId] -= edgeWeights.G(edge);
							cycleEdges.Z(edge, true);
							queue.F(opposite, Math.Min(inWeight[oppositeId], outWeight[oppositeId]));
							isEdgeProcessed[edgeId] = true;
						}
					}
					for (Edge edge = node.KR; edge != null; edge = edge.NextInEdge)
					{
						int edgeId = edge.Index;
						if (!isEdgeProcessed[edgeId])
						{
							VAR opposite = edge.Source;
							int oppositeId = opposite.Z;
							outWeight[oppositeId] -= edgeWeights.G(edge);
							queue.F(opposite, Math.Min(inWeight[oppositeId], outWeight[oppositeId]));
							isEdgeProcessed[edgeId] = true;
						}
					}
				}
				else
				{
					// the remaining incoming edges of the node are reversed
					for (Edge edge = node.OR; edge != null; edge = edge.NextOutEdge)
					{
						int edgeId = edge.Index;
						if (!isEdgeProcessed[edgeId])
						{
							VAR opposite = edge.Target;
							int oppositeId = opposite.Z;
							inWeight[oppositeId] -= edgeWeights.G(edge);
							queue.F(opposite, Math.Min(inWeight[oppositeId], outWeight[oppositeId]));
							isEdgeProcessed[edgeId] = true;
						}
					}
					for (Edge edge = node.KR; edge != null; edge = edge.NextInEdge)
					{
						int edgeId = edge.Index;
						if (!isEdgeProcessed[edgeId])
						{
							VAR opposite = edge.Source;
							int oppositeId = opposite.Z;
							outWeight[oppositeId] -= edgeWeights.G(edge);
							cycleEdges.Z(edge, true);
							queue.F(opposite, Math.Min(inWeight[oppositeId], outWeight[oppositeId]));
							isEdgeProcessed[edgeId] = true;
						}
					}
				}
			}
		}

		/**
		 * Marks the edges whose source node has a smaller number than their target node
		 * in a numbering of the nodes of the graph.
		 */
		public static void FindCycleEdgesByNumbering(zaldaNia.jalsaTro.Algorithms.Graph graph, NXR cycleEdges)
		{
			// Edges that point toward a higher number are marked; this yields a correct reversal
			// set only if KAR.L returns a suitable order.
			int[] numbers = new int[graph.XA];
			KAR.L(graph, numbers);
			for (PXR edges = graph.GA(); edges.Q; edges.P())
			{
				Edge edge = edges.UR;
				cycleEdges.Z(edge, false);
				if (numbers[edge.Source.Z] < numbers[edge.Target.Z])
				{
					cycleEdges.Z(edge, true);
				}
			}
		}

		/**
		 * Returns the edges of a cycle of the graph, or an empty list if no cycle was found.
		 */
		public static YXR FindCycle(zaldaNia.jalsaTro.Algorithms.Graph graph, bool directed)
		{
			YXR cycle = new YXR();
			// The search writes into the same list that is returned, so an empty list means no
			// cycle was found.
			YN search = new CycleCollector(cycle);
			search.AR = directed;
			search.SR(graph);
			return cycle;
		}

		/**
		 * Returns all edges of the graph that lie on a cycle.
		 */
		public static YXR FindCycleEdges(zaldaNia.jalsaTro.Algorithms.Graph graph, bool directed) 
		{	
			if (directed) 
			{
				return FindDirectedCycleEdges(graph);
			} 
			else 
			{
				return FindUndirectedCycleEdges(graph);
			}
		}

    // Edges whose end nodes belong to the same component.
    internal static YXR FindDirectedCycleEdges(zaldaNia.jalsaTro.Algorithms.Graph graph) 
		{
			YXR result = new YXR();
			// Node component ids come from URR.F; an edge lies on a directed cycle exactly when
			// both of its ends share an id.
			KRR components = UZL.R(new int[graph.XA]);
			URR.F(graph, components);
			for (PXR edgeCursor = graph.GA(); edgeCursor.Q; edgeCursor.P()) 
			{
				Edge edge = edgeCursor.UR;
				if (components.F(edge.Source) == components.F(edge.Target)) 
				{
					result.K(edge);
				}
			}
			return result;
		}

    // Self-loops and edges of components that hold more than one edge.
    internal static YXR FindUndirectedCycleEdges(zaldaNia.jalsaTro.Algorithms.Graph graph)
    {
      NXR edgeComponents = UZL.L(new int[graph.AA]);
      // The edge component ids must lie below componentCount, because they index the counts array.
      int componentCount = URR.M(graph, edgeComponents);
      int[] counts = new int[componentCount];
      for (PXR edgeCursor = graph.GA(); edgeCursor.Q; edgeCursor.P())
      {
        Edge edge = edgeCursor.UR;
        // Self-loops are left out of the count, since each one is always returned on its own.
        if (!edge.IsSelfLoop)
        {
          counts[edgeComponents.F(edge)]++;
        }
      }
      YXR result = new YXR();
      for (PXR edgeCursor2 = graph.GA(); edgeCursor2.Q; edgeCursor2.P())
      {
        Edge edge = edgeCursor2.UR;
        if (edge.IsSelfLoop)
				{
					result.K(edge);
				}
				else
				{
					// A component with a single non-loop edge is a bridge and lies on no cycle.
					if (counts[edgeComponents.F(edge)] > 1)
					{
						result.K(edge);
					}
				}
			}
			return result;
		}

		// Collects the edges of the current search path and cuts it down to a cycle once one is closed.
		private sealed class CycleCollector : YN
		{
			internal bool found;
			private readonly YXR path;

			public CycleCollector(YXR path)
			{
				this.path = path;
				this.found = false;
			}

			protected override void RR(Edge edge, VAR node, bool treeEdge)
			{
				if (!found)
				{
					// The reached node is still on the search path, so the edge just seen closes a
					// cycle.
					if (I.O(node) == YN.J)
					{
						found = true;
						IR();
						int count = path.Count;
						PXR cursor = path.ZA();
						// The path is walked backward from its end until it reaches an edge that
						// touches the node where the cycle closes.
						cursor.RR();
						while (cursor.Q)
						{
							if (object.ReferenceEquals(cursor.UR.Source, node) || object.ReferenceEquals(cursor.UR.Target, node))
							{
								break;
							}
							cursor.H();
							count--;
						}
						// count still includes the edge touching the node, so the loop keeps
						// count-1 edges and drops the rest. A self-loop is a cycle by itself, so
						// the whole path is cleared instead.
						if (!edge.IsSelfLoop)
						{
							while (--count > 0)
							{
								path.XR();
							}
						}
						else
						{
							path.Clear();
						}
						// The closing edge is added last, so the list describes a complete cycle.
						path.J(edge);
					}
					else if (treeEdge)
					{
						path.J(edge);
					}
				}
			}

			protected override void WR(Edge edge, VAR node)
			{
				if (!found)
				{
					// Backtracking removes the last tree edge, so the path always matches the
					// current search stack.
					path.DR(path.MR);
				}
			}
		}
  }
}
