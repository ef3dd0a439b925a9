/*
 * Adds edge betweenness to a caller-supplied map using Brandes-style accumulation, with only the
 * given nodes as sources. For each source a search records, per node, its distance, its number of
 * shortest paths and the edges by which those paths arrive, pushing nodes on a stack in the order
 * they are finalized. Popping the stack then passes each node's dependency back over its
 * predecessor edges into centrality. The unweighted S uses breadth-first search and the weighted S
 * a Dijkstra-style search that treats distances within 0.01 as equal. In undirected mode both also
 * walk each node's OG/TG chain from the Z end.
 */
using System;

namespace A
{
	internal class YLG
	{
		private YLG()
		{
		}

		private static BGM CollectOutEdges(ASG nodes)
		{
			BGM edges = new BGM();
			AY cursor = nodes.CG();
			while (cursor.F)
			{
				VMG node = (VMG)cursor.V();
				for (OSG edge = node.QG; edge != null; edge = edge.MG)
				{
					edges.Q(edge);
				}
			}
			return edges;
		}

		/// <summary>
		/// Uses the edges gathered from the nodes' QG chains and treats the graph as undirected.
		/// </summary>
		public static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, ASG nodes, SGG centrality)
		{
			S(graph, nodes, CollectOutEdges(nodes), centrality, false);
		}

		public static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, ASG nodes, ASG edges, SGG centrality, bool directed)
		{
			if (graph.MM == 0)
			{
				return;
			}

			int size = graph.LG;
			BGG pathCount = EAT.S(new double[size]);
			BGG distance = EAT.S(new int[size]);
			BGG predecessors = EAT.S((object[])new BGM[size]);
			SGG edgeDependency = EAT.G(new double[graph.MM]);
			BGG dependency = EAT.S(new double[size]);
			PL progress = PL.GG(graph);
			AY sources = nodes.CG();
			while (sources.F)
			{
				progress.Z();
				VMG source = (VMG)sources.V();
				BGM stack = new BGM();
				AY edgeCursor = edges.CG();
				while (edgeCursor.F)
				{
					edgeDependency.Z(edgeCursor.V(), 0.0);
				}
				// Only nodes in the given set are reset; distance -1 marks a node as not yet
				// reached, and the source starts with one path of length 0.
				AY nodeCursor = nodes.CG();
				while (nodeCursor.F)
				{
					VMG node = (VMG)nodeCursor.V();
					predecessors.D(node, new BGM());
					dependency.Z(node, 0.0);
					if (node == source)
					{
						pathCount.Z(node, 1.0);
						distance.R(node, 0);
					}
					else
					{
						pathCount.Z(node, 0.0);
						distance.R(node, -1);
					}
				}
				ZTM queue = new ZTM(size);
				queue.S(source);
				while (!queue.G())
				{
					VMG current = (VMG)queue.I();
					stack.Q(current);
					for (OSG edge = current.QG; edge != null; edge = edge.MG)
					{
						VMG target = edge.R;
						if (distance.P(target) < 0)
						{
							queue.S(target);
							distance.R(target, distance.P(current) + 1);
						}
						// A target exactly one hop farther than current lies on a shortest path,
						// so it inherits current's path count and records the edge; in a diamond
						// a→b, a→c, b→d, c→d, node d ends with count 2.
						if (distance.P(target) == distance.P(current) + 1)
						{
							// A sum too large for a double becomes positive infinity, which
							// exceeds MaxValue and triggers the exception.
							if (pathCount.O(target) + pathCount.O(current) > double.MaxValue)
							{
								throw new ArithmeticException("Number of Paths between " + source + " and " + target + " overflows double");
							}
							pathCount.Z(target, pathCount.O(target) + pathCount.O(current));
							BGM targetPredecessors = (BGM)predecessors.J(target);
							targetPredecessors.Q(edge);
							predecessors.D(target, targetPredecessors);
						}
					}
					if (!directed)
					{
						for (OSG edge = current.OG; edge != null; edge = edge.TG)
						{
							VMG neighbour = edge.Z;
							if (distance.P(neighbour) < 0)
							{
								queue.S(neighbour);
								distance.R(neighbour, distance.P(current) + 1);
							}
							if (distance.P(neighbour) == distance.P(current) + 1)
							{
								if (pathCount.O(neighbour) + pathCount.O(current) > double.MaxValue)
								{
									throw new ArithmeticException("Number of Paths between " + source + " and " + neighbour + " overflows double");
								}
								pathCount.Z(neighbour, pathCount.O(neighbour) + pathCount.O(current));
								BGM neighbourPredecessors = (BGM)predecessors.J(neighbour);
								neighbourPredecessors.Q(edge);
								predecessors.D(neighbour, neighbourPredecessors);
							}
						}
					}
				}
				// Nodes come off the stack farthest first, so a node's dependency is complete
				// before it is passed to its predecessors.
				while (!stack.R)
				{
					VMG node = (VMG)stack.TM(stack.Count - 1);
					BGM nodePredecessors = (BGM)predecessors.J(node);
					for (int i = nodePredecessors.Count - 1; i >= 0; i--)
					{
						OSG edge = (OSG)nodePredecessors.IM(i);
						VMG predecessor = edge.L(node);
						// Each predecessor edge gets count(pred)/count(node) times (1 +
						// dependency(node)). On the path a-b-c from a, edge b-c gets 1 and b's
						// dependency becomes 1, then edge a-b gets 2; in the diamond above, b→d
						// and c→d each get 0.5. Values are summed over sources without halving.
						dependency.Z(predecessor, dependency.O(predecessor) + pathCount.O(predecessor) * (dependency.O(node) + 1.0) / pathCount.O(node));
						edgeDependency.Z(edge, pathCount.O(predecessor) * (dependency.O(node) + 1.0) / pathCount.O(node));
						centrality.Z(edge, centrality.O(edge) + edgeDependency.O(edge));
					}
				}
			}
			graph.GT(pathCount);
			graph.GT(predecessors);
			graph.GT(distance);
			graph.MT(edgeDependency);
			graph.GT(dependency);
		}

		/// <summary>
		/// Same accumulation as the unweighted S, but distances come from weights; a
		/// positive-infinity weight on a source edge or a distance reaching positive infinity
		/// raises ArithmeticException.
		/// </summary>
		protected internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, ASG nodes, ASG edges, SGG centrality, bool directed, YSG weights)
		{
			if (graph.MM == 0)
			{
				return;
			}

			int size = graph.SM;

			// Distances differing by less than epsilon count as equal, so both routes stay
			// predecessors; a tentative 5.0 and a new 5.005 keep 5.0 and add the edge, while 4.0
			// replaces the list.
			double epsilon = 0.01;
			BGG pathCount = EAT.S(new double[size]);
			BGG distance = EAT.S(new double[size]);
			BGG predecessors = EAT.S((object[])new BGM[size]);
			BGG scratch = EAT.S(new double[size]);
			BGG tentativeDistance = EAT.S(new double[size]);
			BGG settled = EAT.S(new bool[size]);
			BGG dependency = EAT.S(new double[size]);
			SGG edgeDependency = EAT.G(new double[graph.MM]);
			PDT queue = new PDT(graph);
			PL progress = PL.GG(graph);
			AY sources = nodes.CG();
			while (sources.F)
			{
				progress.Z();
				VMG source = (VMG)sources.V();
				BGM stack = new BGM();
				AY edgeCursor = edges.CG();
				while (edgeCursor.F)
				{
					edgeDependency.Z(edgeCursor.V(), 0.0);
				}
				AY nodeCursor = nodes.CG();
				while (nodeCursor.F)
				{
					VMG node = (VMG)nodeCursor.V();
					predecessors.D(node, new BGM());
					scratch.Z(node, 0.0);
					dependency.Z(node, 0.0);
					// The source is settled at once and non-sources start at MaxValue, so any
					// first real weight is a strict improvement.
					if (node == source)
					{
						pathCount.Z(node, 1.0);
						distance.Z(node, 0.0);
						settled.K(node, true);
					}
					else
					{
						pathCount.Z(node, 0.0);
						settled.K(node, false);
						distance.Z(node, double.MaxValue);
						tentativeDistance.Z(node, double.MaxValue);
					}
				}
				queue.V();
				// The source's edges are relaxed here, before the main loop, because that loop
				// only visits nodes taken from queue; the source is pushed on the stack by hand
				// below.
				for (OSG edge = source.QG; edge != null; edge = edge.MG)
				{
					VMG target = edge.R;
					if (weights.O(edge) == double.PositiveInfinity)
					{
						throw new ArithmeticException("Edge weight between " + source + " and " + target + " overflows double");
					}
					double weight = weights.O(edge);
					double oldDistance = tentativeDistance.O(target);
					// A weight more than epsilon worse is skipped, a clearly better one resets the
					// predecessor list, and one within epsilon just adds the edge.
					if (Math.Abs(weight - oldDistance) >= epsilon)
					{
						if (weight > oldDistance)
						{
							continue;
						}
						tentativeDistance.Z(target, weight);
						((BGM)predecessors.J(target)).Clear();
					}
					if (queue.I(target))
					{
						queue.P(target, tentativeDistance.O(target));
					}
					else
					{
						queue.W(target, tentativeDistance.O(target));
					}
					BGM targetPredecessors = (BGM)predecessors.J(target);
					targetPredecessors.Q(edge);
					predecessors.D(target, targetPredecessors);
				}
				if (!directed)
				{
					for (OSG edge = source.OG; edge != null; edge = edge.TG)
					{
						VMG neighbour = edge.Z;
						double weight = weights.O(edge);
						double oldDistance = tentativeDistance.O(neighbour);
						if (Math.Abs(weight - oldDistance) >= epsilon)
						{
							if (weight > oldDistance)
							{
								continue;
							}
							tentativeDistance.Z(neighbour, weight);
							((BGM)predecessors.J(neighbour)).Clear();
						}
						if (queue.I(neighbour))
						{
							queue.P(neighbour, tentativeDistance.O(neighbour));
						}
						else
						{
							queue.W(neighbour, tentativeDistance.O(neighbour));
						}
						BGM neighbourPredecessors = (BGM)predecessors.J(neighbour);
						neighbourPredecessors.Q(edge);
						predecessors.D(neighbour, neighbourPredecessors);
					}
				}
				stack.Q(source);
				while (!queue.T)
				{
					VMG current = queue.U();
					stack.Q(current);
					distance.Z(current, tentativeDistance.O(current));
					settled.K(current, true);
					// A node's path count is summed when it leaves the queue; its predecessor
					// edges were all recorded from nodes settled earlier, so their counts are
					// already final.
					BGM currentPredecessors = (BGM)predecessors.J(current);
					for (int i = currentPredecessors.Count - 1; i >= 0; i--)
					{
						pathCount.Z(current, pathCount.O(current) + pathCount.O(((OSG)currentPredecessors.IM(i)).L(current)));
					}
					if (pathCount.O(current) == double.PositiveInfinity)
					{
						throw new ArithmeticException("Number of Paths between " + source + " and " + current + " overflows double");
					}
					for (OSG edge = current.QG; edge != null; edge = edge.MG)
					{
						VMG target = edge.R;
						// Settled nodes are skipped so finished distances and counts never change.
						if (settled.Q(target))
						{
							continue;
						}
						double newDistance = distance.O(current) + weights.O(edge);
						double oldDistance = tentativeDistance.O(target);
						if (newDistance == double.PositiveInfinity)
						{
							throw new ArithmeticException("Distance between " + source + " and " + current + " overflows double");
						}
						// A path within epsilon keeps the old tentative distance, even when
						// slightly shorter, and only adds the edge as another predecessor.
						if (Math.Abs(newDistance - oldDistance) < epsilon)
						{
							BGM targetPredecessors = (BGM)predecessors.J(target);
							targetPredecessors.Q(edge);
							predecessors.D(target, targetPredecessors);
						}
						else if (newDistance < oldDistance)
						{
							tentativeDistance.Z(target, newDistance);
							if (queue.I(target))
							{
								queue.P(target, tentativeDistance.O(target));
							}
							else
							{
								queue.W(target, tentativeDistance.O(target));
							}
							BGM targetPredecessors = (BGM)predecessors.J(target);
							targetPredecessors.Clear();
							targetPredecessors.Q(edge);
							predecessors.D(target, targetPredecessors);
						}
					}
					if (!directed)
					{
						for (OSG edge = current.OG; edge != null; edge = edge.TG)
						{
							VMG neighbour = edge.Z;
							if (settled.Q(neighbour))
							{
								continue;
							}
							double newDistance = distance.O(current) + weights.O(edge);
							double oldDistance = tentativeDistance.O(neighbour);
							if (newDistance == double.PositiveInfinity)
							{
								throw new ArithmeticException("Distance between " + source + " and " + current + " overflows double");
							}
							if (Math.Abs(newDistance - oldDistance) < epsilon)
							{
								BGM neighbourPredecessors = (BGM)predecessors.J(neighbour);
								neighbourPredecessors.Q(edge);
								predecessors.D(neighbour, neighbourPredecessors);
							}
							else if (newDistance < oldDistance)
							{
								tentativeDistance.Z(neighbour, newDistance);
								if (queue.I(neighbour))
								{
									queue.P(neighbour, tentativeDistance.O(neighbour));
								}
								else
								{
									queue.W(neighbour, tentativeDistance.O(neighbour));
								}
								BGM neighbourPredecessors = (BGM)predecessors.J(neighbour);
								neighbourPredecessors.Clear();
								neighbourPredecessors.Q(edge);
								predecessors.D(neighbour, neighbourPredecessors);
							}
						}
					}
				}
				// Same backward accumulation as the unweighted S, over nodes in settling order.
				while (!stack.R)
				{
					VMG node = (VMG)stack.TM(stack.Count - 1);
					BGM nodePredecessors = (BGM)predecessors.J(node);
					for (int i = nodePredecessors.Count - 1; i >= 0; i--)
					{
						OSG edge = (OSG)nodePredecessors.IM(i);
						VMG predecessor = edge.L(node);
						dependency.Z(predecessor, dependency.O(predecessor) + pathCount.O(predecessor) * (dependency.O(node) + 1.0) / pathCount.O(node));
						edgeDependency.Z(edge, pathCount.O(predecessor) * (dependency.O(node) + 1.0) / pathCount.O(node));
						centrality.Z(edge, centrality.O(edge) + edgeDependency.O(edge));
					}
				}
			}
			graph.GT(pathCount);
			graph.GT(scratch);
			graph.GT(predecessors);
			graph.GT(tentativeDistance);
			graph.GT(distance);
			graph.GT(settled);
			graph.MT(edgeDependency);
			graph.GT(dependency);
		}
	}
}
