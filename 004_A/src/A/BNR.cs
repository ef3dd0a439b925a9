/*
 * Adds shortest-path edge scores into the centrality map, one source node at a time. A forward
 * search from the source records each node's distance, its number of shortest paths and the edges
 * that reach it on such paths. A backward pass then takes nodes in reverse order of discovery and
 * spreads each node's dependency over those edges. The first R overload gathers the out-chain
 * edges of the given nodes and calls the unweighted R with directed false; the last R runs the
 * same scheme with weighted relaxation and a priority queue. Scores are added to what centrality
 * already holds, never assigned.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal class BNR
	{
		private BNR()
		{
		}
		/// <summary>
		/// Walks the OR/AR chain of every node in nodes and appends each edge to one new list,
		/// keeping chain order within a node and list order across nodes.
		/// </summary>
		private static KRA CollectOutEdges(DXR nodes)
		{
			KRA edges = new KRA();
			QE cursor = nodes.YR();
			while (cursor.J)
			{
				VAR node = (VAR)cursor.T();
				for (OXR edge = node.OR; edge != null; edge = edge.AR)
				{
					edges.K(edge);
				}
			}
			return edges;
		}
		public static void R(Graph graph, DXR nodes, NXR centrality)
		{
			BNR.R(graph, nodes, BNR.CollectOutEdges(nodes), centrality, false);
		}
		/// <summary>
		/// Unweighted pass: every edge counts as one step, so the forward search is breadth-first,
		/// and distance -1 marks a node not yet reached. Only the nodes in nodes are reset for each
		/// source, and edgeDependency is zeroed only for the edges in edges.
		/// </summary>
		public static void R(Graph graph, DXR nodes, DXR edges, NXR centrality, bool directed)
		{
			if (graph.LA == 0)
			{
				return;
			}
			int nodeCount = graph.XA;
			// These per-node maps are created once and reused for every source; the loop below
			// re-initialises them for the nodes in nodes at the start of each source.
			KRR pathCount = UZL.R(new double[nodeCount]);
			KRR distance = UZL.R(new int[nodeCount]);
			KRR predecessors = UZL.R(new KRA[nodeCount]);
			NXR edgeDependency = UZL.L(new double[graph.LA]);
			KRR dependency = UZL.R(new double[nodeCount]);
			GN monitor = GN.RR(graph);
			QE sources = nodes.YR();
			while (sources.J)
			{
				monitor.Q();
				VAR source = (VAR)sources.T();
				KRA stack = new KRA();
				QE edgeCursor = edges.YR();
				while (edgeCursor.J)
				{
					edgeDependency.Q(edgeCursor.T(), 0.0);
				}
				QE nodeCursor = nodes.YR();
				while (nodeCursor.J)
				{
					VAR node = (VAR)nodeCursor.T();
					predecessors.D(node, new KRA());
					dependency.Q(node, 0.0);
					// Only the source starts with one path and distance 0, so every path count
					// below is built up from that single 1.0.
					if (node == source)
					{
						pathCount.Q(node, 1.0);
						distance.P(node, 0);
					}
					else
					{
						pathCount.Q(node, 0.0);
						distance.P(node, -1);
					}
				}
				ZLA queue = new ZLA(nodeCount);
				queue.R(source);
				while (!queue.L())
				{
					VAR current = (VAR)queue.W();
					// Nodes go on the stack in the order they leave the queue, so their distances
					// never decrease; the backward pass depends on this order.
					stack.K(current);
					for (OXR edge = current.OR; edge != null; edge = edge.AR)
					{
						VAR target = edge.P;
						// The first time target is seen, it is queued one level below current. Any
						// edge that lands exactly one level deeper is a shortest-path edge,
						// whether or not it was the one that found target. Example: current at
						// distance 2 with 3 paths and target already at 3 with 2 paths gives
						// target 5 paths, and the edge joins its predecessor list.
						if (distance.F(target) < 0)
						{
							queue.R(target);
							distance.P(target, distance.F(current) + 1);
						}
						if (distance.F(target) == distance.F(current) + 1)
						{
							// An overflowing sum becomes positive infinity, which compares greater
							// than double.MaxValue, so the overflow is caught before it is stored.
							if (pathCount.G(target) + pathCount.G(current) > double.MaxValue)
							{
								throw new ArithmeticException("Number of Paths between " + source + " and " + target + " overflows double");
							}
							pathCount.Q(target, pathCount.G(target) + pathCount.G(current));
							KRA targetPredecessors = (KRA)predecessors.O(target);
							targetPredecessors.K(edge);
							predecessors.D(target, targetPredecessors);
						}
					}
					// When not directed, the KR/LR chain is walked as well, with the Q end as the
					// neighbour, so each edge can be crossed both ways.
					if (!directed)
					{
						for (OXR edge = current.KR; edge != null; edge = edge.LR)
						{
							VAR neighbor = edge.Q;
							if (distance.F(neighbor) < 0)
							{
								queue.R(neighbor);
								distance.P(neighbor, distance.F(current) + 1);
							}
							if (distance.F(neighbor) == distance.F(current) + 1)
							{
								if (pathCount.G(neighbor) + pathCount.G(current) > double.MaxValue)
								{
									throw new ArithmeticException("Number of Paths between " + source + " and " + neighbor + " overflows double");
								}
								pathCount.Q(neighbor, pathCount.G(neighbor) + pathCount.G(current));
								KRA neighborPredecessors = (KRA)predecessors.O(neighbor);
								neighborPredecessors.K(edge);
								predecessors.D(neighbor, neighborPredecessors);
							}
						}
					}
				}
				// The farthest node is taken first, so a node's dependency is complete before any
				// of it is passed back along its predecessor edges.
				while (!stack.P)
				{
					VAR node = (VAR)stack.SA(stack.Count - 1);
					KRA nodePredecessors = (KRA)predecessors.O(node);
					for (int i = nodePredecessors.Count - 1; i >= 0; i--)
					{
						OXR edge = (OXR)nodePredecessors.UA(i);
						VAR predecessor = edge.H(node);
						// Example: node w has 2 paths through predecessors u and v, each with 1
						// path, and w's dependency is 0. Each of u and v gains 1 × (0 + 1) / 2 =
						// 0.5.
						dependency.Q(predecessor, dependency.G(predecessor) + pathCount.G(predecessor) * (dependency.G(node) + 1.0) / pathCount.G(node));
						// edgeDependency holds only the current source's share; that share is then
						// added to the running total in centrality.
						edgeDependency.Q(edge, pathCount.G(predecessor) * (dependency.G(node) + 1.0) / pathCount.G(node));
						centrality.Q(edge, centrality.G(edge) + edgeDependency.G(edge));
					}
				}
			}
			graph.AL(pathCount);
			graph.AL(predecessors);
			graph.AL(distance);
			graph.LL(edgeDependency);
			graph.AL(dependency);
		}
		/// <summary>
		/// Weighted pass: nodes leave the queue in order of tentative distance. Distances closer
		/// than epsilon count as equal, so a tie adds another predecessor edge instead of replacing
		/// the list.
		/// </summary>
		protected internal static void R(Graph graph, DXR nodes, DXR edges, NXR centrality, bool directed, BXR weights)
		{
			if (graph.LA == 0)
			{
				return;
			}
			int nodeCount = graph.RA;
			// Example: a node held at 3.0 and reached again at 3.004 gains a second predecessor;
			// reached at 2.9, its list is replaced.
			double epsilon = 0.01;
			KRR pathCount = UZL.R(new double[nodeCount]);
			KRR distance = UZL.R(new double[nodeCount]);
			KRR predecessors = UZL.R(new KRA[nodeCount]);
			KRR tentativeDistance = UZL.R(new double[nodeCount]);
			KRR settled = UZL.R(new bool[nodeCount]);
			KRR dependency = UZL.R(new double[nodeCount]);
			NXR edgeDependency = UZL.L(new double[graph.LA]);
			CFL queue = new CFL(graph);
			GN monitor = GN.RR(graph);
			QE sources = nodes.YR();
			while (sources.J)
			{
				monitor.Q();
				VAR source = (VAR)sources.T();
				KRA stack = new KRA();
				QE edgeCursor = edges.YR();
				while (edgeCursor.J)
				{
					edgeDependency.Q(edgeCursor.T(), 0.0);
				}
				QE nodeCursor = nodes.YR();
				while (nodeCursor.J)
				{
					VAR node = (VAR)nodeCursor.T();
					predecessors.D(node, new KRA());
					dependency.Q(node, 0.0);
					// The source is settled from the start and is never queued, so its own edges
					// are relaxed by hand before the main loop.
					if (node == source)
					{
						pathCount.Q(node, 1.0);
						distance.Q(node, 0.0);
						settled.Z(node, true);
					}
					else
					{
						pathCount.Q(node, 0.0);
						settled.Z(node, false);
						// Other nodes start at double.MaxValue, so any finite weight is smaller.
						distance.Q(node, double.MaxValue);
						tentativeDistance.Q(node, double.MaxValue);
					}
				}
				queue.T();
				for (OXR edge = source.OR; edge != null; edge = edge.AR)
				{
					VAR target = edge.P;
					// An infinite weight would make every later distance sum infinite, so it is
					// rejected here.
					if (weights.G(edge) == double.PositiveInfinity)
					{
						throw new ArithmeticException("Edge weight between " + source + " and " + target + " overflows double");
					}
					double oldDistance = tentativeDistance.G(target);
					// A first hop whose weight ties the current tentative distance only adds a
					// predecessor; the queue entry stays as it is.
					if (Math.Abs(weights.G(edge) - oldDistance) < epsilon)
					{
						KRA equalPredecessors = (KRA)predecessors.O(target);
						equalPredecessors.K(edge);
						predecessors.D(target, equalPredecessors);
						continue;
					}
					if (weights.G(edge) > oldDistance)
					{
						continue;
					}
					tentativeDistance.Q(target, weights.G(edge));
					if (queue.W(target))
					{
						queue.F(target, tentativeDistance.G(target));
					}
					else
					{
						queue.M(target, tentativeDistance.G(target));
					}
					KRA targetPredecessors = (KRA)predecessors.O(target);
					// A strictly shorter distance makes all earlier predecessor edges obsolete, so
					// the list is cleared before the new edge is stored.
					targetPredecessors.Clear();
					targetPredecessors.K(edge);
					predecessors.D(target, targetPredecessors);
				}
				if (!directed)
				{
					for (OXR edge = source.KR; edge != null; edge = edge.LR)
					{
						VAR neighbor = edge.Q;
						double oldDistance = tentativeDistance.G(neighbor);
						if (Math.Abs(weights.G(edge) - oldDistance) < epsilon)
						{
							KRA equalPredecessors = (KRA)predecessors.O(neighbor);
							equalPredecessors.K(edge);
							predecessors.D(neighbor, equalPredecessors);
							continue;
						}
						if (weights.G(edge) > oldDistance)
						{
							continue;
						}
						tentativeDistance.Q(neighbor, weights.G(edge));
						if (queue.W(neighbor))
						{
							queue.F(neighbor, tentativeDistance.G(neighbor));
						}
						else
						{
							queue.M(neighbor, tentativeDistance.G(neighbor));
						}
						KRA neighborPredecessors = (KRA)predecessors.O(neighbor);
						neighborPredecessors.Clear();
						neighborPredecessors.K(edge);
						predecessors.D(neighbor, neighborPredecessors);
					}
				}
				// The source is pushed first and every node after it as it leaves the queue, so
				// the stack holds nodes in order of nondecreasing distance.
				stack.K(source);
				while (!queue.U)
				{
					VAR current = queue.I();
					stack.K(current);
					distance.Q(current, tentativeDistance.G(current));
					settled.Z(current, true);
					KRA currentPredecessors = (KRA)predecessors.O(current);
					// Paths are counted only when a node leaves the queue, because earlier
					// relaxations may have cleared its predecessor list. By now each edge in the
					// list leads back to a settled node with a final count. Example: predecessor
					// ends with 2 and 3 paths give this node 5.
					for (int i = currentPredecessors.Count - 1; i >= 0; i--)
					{
						pathCount.Q(current, pathCount.G(current) + pathCount.G(((OXR)currentPredecessors.UA(i)).H(current)));
					}
					if (pathCount.G(current) == double.PositiveInfinity)
					{
						throw new ArithmeticException("Number of Paths between " + source + " and " + current + " overflows double");
					}
					for (OXR edge = current.OR; edge != null; edge = edge.AR)
					{
						VAR target = edge.P;
						// A settled node's distance, predecessors and path count are final, so it
						// is skipped.
						if (settled.K(target))
						{
							continue;
						}
						double newDistance = distance.G(current) + weights.G(edge);
						double oldDistance = tentativeDistance.G(target);
						// A sum past double.MaxValue becomes positive infinity, and an infinite
						// weight gives the same result.
						if (newDistance == double.PositiveInfinity)
						{
							throw new ArithmeticException("Distance between " + source + " and " + current + " overflows double");
						}
						if (Math.Abs(newDistance - oldDistance) < epsilon)
						{
							KRA targetPredecessors = (KRA)predecessors.O(target);
							targetPredecessors.K(edge);
							predecessors.D(target, targetPredecessors);
						}
						else if (newDistance < oldDistance)
						{
							tentativeDistance.Q(target, newDistance);
							if (queue.W(target))
							{
								queue.F(target, tentativeDistance.G(target));
							}
							else
							{
								queue.M(target, tentativeDistance.G(target));
							}
							KRA targetPredecessors = (KRA)predecessors.O(target);
							targetPredecessors.Clear();
							targetPredecessors.K(edge);
							predecessors.D(target, targetPredecessors);
						}
					}
					// Directed runs stop here, so edges on the KR/LR chain are never crossed
					// backwards.
					if (directed)
					{
						continue;
					}
					for (OXR edge = current.KR; edge != null; edge = edge.LR)
					{
						VAR neighbor = edge.Q;
						if (settled.K(neighbor))
						{
							continue;
						}
						double newDistance = distance.G(current) + weights.G(edge);
						double oldDistance = tentativeDistance.G(neighbor);
						if (newDistance == double.PositiveInfinity)
						{
							throw new ArithmeticException("Distance between " + source + " and " + current + " overflows double");
						}
						if (Math.Abs(newDistance - oldDistance) < epsilon)
						{
							KRA neighborPredecessors = (KRA)predecessors.O(neighbor);
							neighborPredecessors.K(edge);
							predecessors.D(neighbor, neighborPredecessors);
						}
						else if (newDistance < oldDistance)
						{
							tentativeDistance.Q(neighbor, newDistance);
							if (queue.W(neighbor))
							{
								queue.F(neighbor, tentativeDistance.G(neighbor));
							}
							else
							{
								queue.M(neighbor, tentativeDistance.G(neighbor));
							}
							KRA neighborPredecessors = (KRA)predecessors.O(neighbor);
							neighborPredecessors.Clear();
							neighborPredecessors.K(edge);
							predecessors.D(neighbor, neighborPredecessors);
						}
					}
				}
				// Same dependency accumulation as the unweighted pass, in the stack's
				// farthest-first order.
				while (!stack.P)
				{
					VAR node = (VAR)stack.SA(stack.Count - 1);
					KRA nodePredecessors = (KRA)predecessors.O(node);
					for (int i = nodePredecessors.Count - 1; i >= 0; i--)
					{
						OXR edge = (OXR)nodePredecessors.UA(i);
						VAR predecessor = edge.H(node);
						dependency.Q(predecessor, dependency.G(predecessor) + pathCount.G(predecessor) * (dependency.G(node) + 1.0) / pathCount.G(node));
						edgeDependency.Q(edge, pathCount.G(predecessor) * (dependency.G(node) + 1.0) / pathCount.G(node));
						centrality.Q(edge, centrality.G(edge) + edgeDependency.G(edge));
					}
				}
			}
			graph.AL(pathCount);
			graph.AL(predecessors);
			graph.AL(tentativeDistance);
			graph.AL(distance);
			graph.AL(settled);
			graph.LL(edgeDependency);
			graph.AL(dependency);
		}
	}
}
