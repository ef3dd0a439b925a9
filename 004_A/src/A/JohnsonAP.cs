/*
 * Clusters a graph by repeatedly deleting the edge with the highest edge betweenness and scoring
 * each resulting partition by modularity; it also computes closeness centrality. OXE accumulates
 * edge betweenness from each source node. Without weights it runs a breadth-first search, and with
 * weights a Dijkstra search that treats distances within 0.01 as equal. It then walks the
 * discovered nodes backwards to pass dependency onto predecessor edges. XXE.S seeds clusters from
 * the ids PEE.S writes, keeps one top-betweenness candidate per cluster, removes the best edge and
 * recomputes betweenness only inside the cluster it touched. GXE turns sums of shortest-path
 * distances into closeness values.
 */
namespace A
{
	internal class OXE
	{
		private OXE()
		{
		}

		private static IES S(DBE nodes)
		{
			// Gathers every edge reachable through each node's AE/SE chain, so a node contributes
			// the edges that leave it; an empty node set yields an empty list.
			IES edges = new IES();
			HG cursor = nodes.HE();

			while (cursor.I)
			{
				KSE node = (KSE)cursor.Z();

				for (ABE edge = node.AE; edge != null; edge = edge.SE)
				{
					edges.M(edge);
				}
			}

			return edges;
		}

		/// <summary>
		/// Unweighted, directed form: the edges scored are the outgoing edges of the given nodes,
		/// and those same nodes act as both sources and the node set.
		/// </summary>
		public static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, DBE nodes, XBE betweenness)
		{
			OXE.S(graph, nodes, (DBE)OXE.S(nodes), betweenness, false);
		}

		public static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, DBE sources, DBE edges, XBE betweenness, bool directed)
		{
			// With no edges there is nothing to score, so betweenness is left untouched.
			if (graph.SS == 0)
			{
				return;
			}

			int nodeCount = graph.XE;
			// Per-node path count (sigma), hop distance and list of predecessor edges; the two
			// dependency maps carry the backward pass.
			IEE pathCount = TJC.S(new double[nodeCount]);
			IEE distance = TJC.S(new int[nodeCount]);
			IEE predecessors = TJC.S((object[])new IES[nodeCount]);
			XBE edgeDependency = TJC.P(new double[graph.SS]);
			IEE nodeDependency = TJC.S(new double[nodeCount]);
			QX abortHandler = QX.EE(graph);
			HG sourceCursor = sources.HE();

			while (sourceCursor.I)
			{
				// Called once per source; its result is not read here, so this method keeps
				// running regardless.
				abortHandler.O();
				KSE source = (KSE)sourceCursor.Z();
				IES stack = new IES();

				// Edge dependency is reset for the scored edges before each source, because the
				// backward pass overwrites it per edge and reads it right away.
				HG edgeCursor = edges.HE();
				while (edgeCursor.I)
				{
					edgeDependency.O(edgeCursor.Z(), 0.0);
				}

				// The sources set doubles as the node set being reset: the source starts with one
				// path at distance 0, and every other node starts unseen with distance -1 and zero
				// paths.
				HG nodeCursor = sources.HE();
				while (nodeCursor.I)
				{
					KSE node = (KSE)nodeCursor.Z();
					predecessors.H(node, new IES());
					nodeDependency.O(node, 0.0);

					if ((object)node == (object)source)
					{
						pathCount.O(node, 1.0);
						distance.G(node, 0);
					}
					else
					{
						pathCount.O(node, 0.0);
						distance.G(node, -1);
					}
				}

				// Breadth-first search. A node is pushed to the stack as it is dequeued, so the
				// stack holds nodes in order of non-decreasing distance.
				JCS queue = new JCS(nodeCount);
				queue.S((object)source);

				while (!queue.P())
				{
					KSE current = (KSE)queue.R();
					stack.M(current);

					for (ABE edge = current.AE; edge != null; edge = edge.SE)
					{
						KSE target = edge.G;

						// A negative distance marks an unseen node; it is enqueued and placed one
						// hop further than the current node.
						if (distance.J(target) < 0)
						{
							queue.S((object)target);
							distance.G(target, distance.J(current) + 1);
						}

						// Every edge reaching target from the previous level is a shortest-path
						// edge. Example: if two parents at distance 1 each have sigma 1, target
						// gets sigma 2 and two predecessor edges.
						if (distance.J(target) == distance.J(current) + 1)
						{
							// A sum that exceeds double.MaxValue becomes infinity, which compares
							// greater, so an overflowing path count raises instead of being
							// stored.
							if (pathCount.D(target) + pathCount.D(current) > double.MaxValue)
							{
								throw new System.ArithmeticException(string.Concat("Number of Paths between ", source, " and ", target, " overflows double"));
							}

							pathCount.O(target, pathCount.D(target) + pathCount.D(current));
							IES list = (IES)predecessors.Q(target);
							list.M(edge);
							predecessors.H(target, list);
						}
					}

					// For undirected runs incoming edges are walked as well, with the edge's O end
					// as the neighbour, so each edge can be used in both directions.
					if (!directed)
					{
						for (ABE edge = current.IE; edge != null; edge = edge.CE)
						{
							KSE neighbor = edge.O;

							if (distance.J(neighbor) < 0)
							{
								queue.S((object)neighbor);
								distance.G(neighbor, distance.J(current) + 1);
							}

							if (distance.J(neighbor) == distance.J(current) + 1)
							{
								if (pathCount.D(neighbor) + pathCount.D(current) > double.MaxValue)
								{
									throw new System.ArithmeticException(string.Concat("Number of Paths between ", source, " and ", neighbor, " overflows double"));
								}

								pathCount.O(neighbor, pathCount.D(neighbor) + pathCount.D(current));
								IES list = (IES)predecessors.Q(neighbor);
								list.M(edge);
								predecessors.H(neighbor, list);
							}
						}
					}
				}

				// Backward pass over the stack from its last position, so farther nodes give their
				// dependency to nearer ones before those nearer ones are read.
				while (!stack.G)
				{
					KSE node = (KSE)stack.CS(stack.Count - 1);
					IES incoming = (IES)predecessors.Q(node);

					for (int i = incoming.Count - 1; i >= 0; i--)
					{
						ABE edge = (ABE)incoming.NS(i);
						KSE predecessor = edge.W(node);
						// Brandes accumulation: a predecessor gains
						// sigma(pred)/sigma(node)*(1+delta(node)). Example: node with sigma 2 and
						// delta 0, predecessor with sigma 1, gives 0.5 to both the predecessor and
						// the edge.
						nodeDependency.O(predecessor, nodeDependency.D(predecessor) + pathCount.D(predecessor) * (nodeDependency.D(node) + 1.0) / pathCount.D(node));
						edgeDependency.O(edge, pathCount.D(predecessor) * (nodeDependency.D(node) + 1.0) / pathCount.D(node));
						// Betweenness sums the edge's share over all sources; it is not reset
						// here, so callers must zero it beforehand when re-scoring.
						betweenness.O(edge, betweenness.D(edge) + edgeDependency.D(edge));
					}
				}
			}

			// Every map made for this run is passed back to the graph once all sources are done.
			graph.EC(pathCount);
			graph.EC(predecessors);
			graph.EC(distance);
			graph.SC(edgeDependency);
			graph.EC(nodeDependency);
		}

		/// <summary>
		/// Weighted variant using Dijkstra order. Weights must be finite for the edges it reads,
		/// and path counts are summed when a node is settled rather than when it is relaxed.
		/// </summary>
		protected internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, DBE sources, DBE edges, XBE betweenness, bool directed, OBE weights)
		{
			if (graph.SS == 0)
			{
				return;
			}

			int nodeCount = graph.BS;
			// Two distances closer than 0.01 count as equal, so paths of nearly equal weight are
			// all treated as shortest.
			double epsilon = 0.01;
			IEE pathCount = TJC.S(new double[nodeCount]);
			IEE distance = TJC.S(new double[nodeCount]);
			IEE predecessors = TJC.S((object[])new IES[nodeCount]);
			IEE scratch = TJC.S(new double[nodeCount]);
			IEE tentativeDistance = TJC.S(new double[nodeCount]);
			IEE settled = TJC.S(new bool[nodeCount]);
			IEE nodeDependency = TJC.S(new double[nodeCount]);
			XBE edgeDependency = TJC.P(new double[graph.SS]);
			IMC queue = new IMC(graph);
			QX abortHandler = QX.EE(graph);
			HG sourceCursor = sources.HE();

			while (sourceCursor.I)
			{
				abortHandler.O();
				KSE source = (KSE)sourceCursor.Z();
				IES stack = new IES();

				HG edgeCursor = edges.HE();
				while (edgeCursor.I)
				{
					edgeDependency.O(edgeCursor.Z(), 0.0);
				}

				HG nodeCursor = sources.HE();
				while (nodeCursor.I)
				{
					KSE node = (KSE)nodeCursor.Z();
					predecessors.H(node, new IES());
					scratch.O(node, 0.0);
					nodeDependency.O(node, 0.0);

					if ((object)node == (object)source)
					{
						pathCount.O(node, 1.0);
						distance.O(node, 0.0);
						// The source is settled up front; every other node starts unsettled with
						// distance and tentative distance at double.MaxValue.
						settled.U(node, true);
					}
					else
					{
						pathCount.O(node, 0.0);
						settled.U(node, false);
						distance.O(node, double.MaxValue);
						tentativeDistance.O(node, double.MaxValue);
					}
				}

				// The queue is cleared per source so that no entries are left over from the
				// previous one.
				queue.Z();

				// The source's direct neighbours are seeded by hand. A heavier edge than the
				// current tentative value is skipped, a lighter one replaces it and clears earlier
				// predecessors, and a tie within epsilon keeps them and adds this edge.
				for (ABE edge = source.AE; edge != null; edge = edge.SE)
				{
					KSE target = edge.G;

					if (weights.D(edge) == double.PositiveInfinity)
					{
						throw new System.ArithmeticException(string.Concat("Edge weight between ", source, " and ", target, " overflows double"));
					}

					double weight = weights.D(edge);
					double oldDistance = tentativeDistance.D(target);
					if (System.Math.Abs(weight - oldDistance) >= epsilon)
					{
						if (weight > oldDistance)
						{
							continue;
						}
						tentativeDistance.O(target, weight);
						((IES)predecessors.Q(target)).Clear();
					}

					// Both branches hand the queue the current tentative distance of target,
					// either for a node already queued or for a new one.
					if (queue.R(target))
					{
						queue.J(target, tentativeDistance.D(target));
					}
					else
					{
						queue.K(target, tentativeDistance.D(target));
					}

					IES list = (IES)predecessors.Q(target);
					list.M(edge);
					predecessors.H(target, list);
				}

				// Undirected runs seed through incoming edges too; only the outgoing loop checks
				// for an infinite weight.
				if (!directed)
				{
					for (ABE edge = source.IE; edge != null; edge = edge.CE)
					{
						KSE neighbor = edge.O;
						double weight = weights.D(edge);
						double oldDistance = tentativeDistance.D(neighbor);
						if (System.Math.Abs(weight - oldDistance) >= epsilon)
						{
							if (weight > oldDistance)
							{
								continue;
							}
							tentativeDistance.O(neighbor, weight);
							((IES)predecessors.Q(neighbor)).Clear();
						}

						if (queue.R(neighbor))
						{
							queue.J(neighbor, tentativeDistance.D(neighbor));
						}
						else
						{
							queue.K(neighbor, tentativeDistance.D(neighbor));
						}

						IES list = (IES)predecessors.Q(neighbor);
						list.M(edge);
						predecessors.H(neighbor, list);
					}
				}

				// The source goes on the stack first because it never passes through the queue.
				stack.M(source);

				while (!queue.T)
				{
					// Settling fixes the final distance and then sums sigma over the predecessor
					// edges. Each predecessor was settled earlier, so its count is already final.
					KSE current = queue.F();
					stack.M(current);
					distance.O(current, tentativeDistance.D(current));
					settled.U(current, true);

					IES incoming = (IES)predecessors.Q(current);
					for (int i = incoming.Count - 1; i >= 0; i--)
					{
						pathCount.O(current, pathCount.D(current) + pathCount.D(((ABE)incoming.NS(i)).W(current)));
					}

					// Path counts are checked after the sum, since an overflowing double addition
					// gives positive infinity.
					if (pathCount.D(current) == double.PositiveInfinity)
					{
						throw new System.ArithmeticException(string.Concat("Number of Paths between ", source, " and ", current, " overflows double"));
					}

					for (ABE edge = current.AE; edge != null; edge = edge.SE)
					{
						KSE target = edge.G;

						// Settled nodes already have a fixed distance and sigma, so edges back
						// into them never add predecessors.
						if (settled.M(target))
						{
							continue;
						}

						double newDistance = distance.D(current) + weights.D(edge);
						double oldDistance = tentativeDistance.D(target);

						if (newDistance == double.PositiveInfinity)
						{
							throw new System.ArithmeticException(string.Concat("Distance between ", source, " and ", current, " overflows double"));
						}

						// Example: current at 3.0 plus weight 2.0 gives 5.0; a target at 5.005 is
						// within 0.01, so this edge becomes another shortest-path predecessor.
						if (System.Math.Abs(newDistance - oldDistance) < epsilon)
						{
							IES list = (IES)predecessors.Q(target);
							list.M(edge);
							predecessors.H(target, list);
						}
						else if (newDistance < oldDistance)
						{
							tentativeDistance.O(target, newDistance);

							if (queue.R(target))
							{
								queue.J(target, tentativeDistance.D(target));
							}
							else
							{
								queue.K(target, tentativeDistance.D(target));
							}

							IES list = (IES)predecessors.Q(target);
							list.Clear();
							list.M(edge);
							predecessors.H(target, list);
						}
					}

					// The undirected case repeats the relaxation over incoming edges, using the O
					// end.
					if (!directed)
					{
						for (ABE edge = current.IE; edge != null; edge = edge.CE)
						{
							KSE neighbor = edge.O;

							if (settled.M(neighbor))
							{
								continue;
							}

							double newDistance = distance.D(current) + weights.D(edge);
							double oldDistance = tentativeDistance.D(neighbor);

							if (newDistance == double.PositiveInfinity)
							{
								throw new System.ArithmeticException(string.Concat("Distance between ", source, " and ", current, " overflows double"));
							}

							if (System.Math.Abs(newDistance - oldDistance) < epsilon)
							{
								IES list = (IES)predecessors.Q(neighbor);
								list.M(edge);
								predecessors.H(neighbor, list);
							}
							else if (newDistance < oldDistance)
							{
								tentativeDistance.O(neighbor, newDistance);

								if (queue.R(neighbor))
								{
									queue.J(neighbor, tentativeDistance.D(neighbor));
								}
								else
								{
									queue.K(neighbor, tentativeDistance.D(neighbor));
								}

								IES list = (IES)predecessors.Q(neighbor);
								list.Clear();
								list.M(edge);
								predecessors.H(neighbor, list);
							}
						}
					}
				}

				// Same backward accumulation as the unweighted method, following stack order from
				// its last position.
				while (!stack.G)
				{
					KSE node = (KSE)stack.CS(stack.Count - 1);
					IES incoming = (IES)predecessors.Q(node);

					for (int i = incoming.Count - 1; i >= 0; i--)
					{
						ABE edge = (ABE)incoming.NS(i);
						KSE predecessor = edge.W(node);
						nodeDependency.O(predecessor, nodeDependency.D(predecessor) + pathCount.D(predecessor) * (nodeDependency.D(node) + 1.0) / pathCount.D(node));
						edgeDependency.O(edge, pathCount.D(predecessor) * (nodeDependency.D(node) + 1.0) / pathCount.D(node));
						betweenness.O(edge, betweenness.D(edge) + edgeDependency.D(edge));
					}
				}
			}

			graph.EC(pathCount);
			graph.EC(scratch);
			graph.EC(predecessors);
			graph.EC(tentativeDistance);
			graph.EC(distance);
			graph.EC(settled);
			graph.SC(edgeDependency);
			graph.EC(nodeDependency);
		}
	}

	internal class GXE
	{
		public GXE()
		{
		}

		/// <summary>
		/// Closeness from all-pairs distances: weights are copied into an array in the graph's
		/// edge-cursor order, and GSE.V fills an n-by-n distance matrix.
		/// </summary>
		internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE closeness, OBE weights, bool directed)
		{
			double[] edgeWeights = new double[graph.SS];
			int index = 0;
			YBE edgeCursor = graph.ZS();

			while (edgeCursor.O)
			{
				edgeWeights[index] = weights.D(edgeCursor.PE);
				index++;
				edgeCursor.G();
			}

			int nodeCount = graph.BS;
			double[][] distances = (double[][])MAC.S(typeof(double), nodeCount, nodeCount);
			GSE.V(graph, directed, edgeWeights, distances);
			REE nodeCursor = graph.IS();

			// Row i is paired with the i-th node of the node cursor, so the matrix rows and the
			// cursor must follow the same node order. A sum of 0 gives positive infinity under
			// double division.
			for (int i = 0; i != nodeCount; i++)
			{
				double sum = 0.0;

				for (int j = 0; j != nodeCount; j++)
				{
					sum += distances[i][j];
				}

				closeness.O(nodeCursor.RE, 1.0 / sum);
				nodeCursor.G();
			}
		}

		/// <summary>
		/// Unweighted closeness: GSE.S refills one shared distance array for each node, and the
		/// node's value is the reciprocal of that array's sum.
		/// </summary>
		internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE closeness, bool directed)
		{
			double[] distances = new double[graph.BS];
			REE nodeCursor = graph.IS();

			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				double sum = 0.0;

				GSE.S(graph, node, directed, distances);

				for (int i = 0; i != graph.BS; i++)
				{
					sum += distances[i];
				}

				closeness.O(node, 1.0 / sum);
				nodeCursor.G();
			}
		}
	}

	internal class XXE
	{
		internal XXE()
		{
		}

		/// <summary>
		/// Sets the value to 0 on any edge with an endpoint whose KE is 1, so those edges never
		/// come out as the top candidate unless every value is 0 or less.
		/// </summary>
		private static void P(DBE edges, XBE values)
		{
			HG cursor = edges.HE();

			while (cursor.I)
			{
				ABE edge = (ABE)cursor.Z();

				if (edge.O.KE == 1 || edge.G.KE == 1)
				{
					values.O(edge, 0.0);
				}
			}
		}

		/// <summary>
		/// Walks the edge array taken before clustering and passes each edge for which PS is false
		/// back to OE.
		/// </summary>
		private void S(zaldaNia.jalsaTro.Algorithms.Graph graph, ABE[] edges)
		{
			for (int i = edges.Length - 1; i >= 0; i--)
			{
				if (!graph.PS(edges[i]))
				{
					graph.OE(edges[i]);
				}
			}
		}

		/// <summary>
		/// Copies each node's integer value from one map to another; used both to save the best ids
		/// and to write them back at the end.
		/// </summary>
		private void S(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE from, IEE to)
		{
			REE cursor = graph.IS();

			while (true)
			{
				if (!cursor.O)
				{
					break;
				}

				to.G(cursor.RE, from.J(cursor.RE));
				cursor.G();
			}
		}

		/// <summary>
		/// Same edge gathering as in OXE: the outgoing edges of each listed node.
		/// </summary>
		private static IES S(DBE nodes)
		{
			IES edges = new IES();
			HG cursor = nodes.HE();

			while (cursor.I)
			{
				KSE node = (KSE)cursor.Z();

				for (ABE edge = node.AE; edge != null; edge = edge.SE)
				{
					edges.M(edge);
				}
			}

			return edges;
		}

		/// <summary>
		/// Zeroes the value of each given item before betweenness is summed into it again.
		/// </summary>
		private void L(DBE items, XBE values)
		{
			HG cursor = items.HE();

			while (true)
			{
				if (!cursor.I)
				{
					break;
				}

				values.O(cursor.Z(), 0.0);
			}
		}

		/// <summary>
		/// Shallow copy of a list; the split step below removes nodes from the cluster list, so it
		/// iterates over a copy instead.
		/// </summary>
		private IES S(IES list)
		{
			IES copy = new IES();
			HG cursor = list.HE();

			while (true)
			{
				if (!cursor.I)
				{
					break;
				}

				copy.M(cursor.Z());
			}
			return copy;
		}

		/// <summary>
		/// Builds one node list per cluster id, with the index equal to the id. With a single
		/// cluster every node goes into list 0 without reading its id.
		/// </summary>
		private DBE S(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE clusterIds, int clusterCount)
		{
			DBE clusters = new IES();

			for (int i = 0; i < clusterCount; i++)
			{
				clusters.M((object)new IES());
			}

			if (clusterCount != 1)
			{
				REE cursor = graph.IS();

				while (cursor.O)
				{
					((IES)clusters.NS(clusterIds.J(cursor.RE))).M(cursor.RE);
					cursor.G();
				}

				return clusters;
			}

			REE allNodes = graph.IS();

			while (allNodes.O)
			{
				((IES)clusters.NS(0)).M(allNodes.RE);
				allNodes.G();
			}

			return clusters;
		}

		/// <summary>
		/// Modularity: matrix[i][j] counts edges from cluster i to cluster j, and the score is the
		/// trace over m minus the sum of row times column totals over m squared.
		/// </summary>
		private double S(ABE[] edges, IEE clusterIds, int clusterCount, bool directed)
		{
			double[][] matrix = (double[][])MAC.S(typeof(double), clusterCount, clusterCount);
			int edgeCount = edges.Length;

			if (directed)
			{
				for (int i = edgeCount - 1; i >= 0; i--)
				{
					int source = clusterIds.J(edges[i].O);
					int target = clusterIds.J(edges[i].G);
					matrix[source][target] = matrix[source][target] + 1.0;
				}
			}
			else
			{
				for (int i = edgeCount - 1; i >= 0; i--)
				{
					int source = clusterIds.J(edges[i].O);
					int target = clusterIds.J(edges[i].G);
					// An undirected edge inside one cluster adds 1 twice to the same cell, which
					// the halving below reduces to 1. An edge between clusters adds 0.5 in each
					// direction.
					matrix[source][target] = matrix[source][target] + (source == target ? 1.0 : 0.5);
					matrix[target][source] = matrix[target][source] + (source == target ? 1.0 : 0.5);
				}

				for (int i = clusterCount - 1; i >= 0; i--)
				{
					matrix[i][i] = matrix[i][i] / 2.0;
				}
			}

			double inner = 0.0;
			double expected = 0.0;

			for (int i = clusterCount - 1; i >= 0; i--)
			{
				inner += matrix[i][i];
				double rowSum = 0.0;
				double columnSum = 0.0;

				for (int j = clusterCount - 1; j >= 0; j--)
				{
					rowSum += matrix[i][j];
					columnSum += matrix[j][i];
				}

				expected += rowSum * columnSum;
			}

			// Example: undirected, 3 edges, two inside cluster 0 and one between clusters. The
			// matrix is [[2,0.5],[0.5,0]], inner is 2/3, expected is (6.25+0.25)/9, so Q is about
			// -0.056.
			inner /= edgeCount;
			expected /= edgeCount * edgeCount;
			return inner - expected;
		}

		/// <summary>
		/// Checks whether the node set is still connected from its first node; nodes must be
		/// non-empty. A call creates at most one new cluster, whose id is the current count.
		/// </summary>
		private int S(zaldaNia.jalsaTro.Algorithms.Graph graph, DBE nodes, IEE clusterIds, DBE clusters, int clusterCount)
		{
			bool[] reached = new bool[graph.XE];
			PEE.Z(graph, (KSE)nodes.NS(0), false, reached);
			HG cursor = nodes.HE();

			// Returns the count unchanged as soon as every node is found reachable.
			do
			{
				if (!cursor.I)
				{
					return clusterCount;
				}
			}
			while (reached[((KSE)cursor.Z()).U]);

			DBE newCluster = new IES();
			// The old cluster is the one that holds the first node, and every unreached node is
			// moved out of it into the new list.
			DBE oldCluster = (IES)clusters.NS(clusterIds.J((KSE)nodes.NS(0)));
			HG nodeCursor = nodes.HE();

			while (nodeCursor.I)
			{
				KSE node = (KSE)nodeCursor.Z();

				if (reached[node.U])
				{
					continue;
				}

				clusterIds.G(node, clusterCount);
				newCluster.M((object)node);
				int index = oldCluster.IndexOf(node);

				if (index >= 0)
				{
					oldCluster.CS(index);
				}
			}

			clusters.M((object)newCluster);
			return clusterCount + 1;
		}

		/// <summary>
		/// Picks the edge with the largest value; with no edges the candidate keeps S = -1 and a
		/// null edge.
		/// </summary>
		private XXE.WXE S(DBE edges, XBE values)
		{
			double max = double.MinValue;
			XXE.WXE candidate = new XXE.WXE();
			candidate.S = -1.0;
			HG cursor = edges.HE();

			while (cursor.I)
			{
				ABE edge = (ABE)cursor.Z();

				if (values.D(edge) > max)
				{
					max = values.D(edge);
					candidate.S = values.D(edge);
					candidate.P = edge;
				}
			}

			return candidate;
		}

		/// <summary>
		/// Keeps the candidate list, where index equals cluster id, up to date for the cluster just
		/// changed, then returns the edge with the largest candidate value across all clusters.
		/// </summary>
		private ABE S(DBE candidates, DBE edges, XBE values, IEE clusterIds, bool split, int clusterId)
		{
			ABE best = null;

			if (clusterId != -1)
			{
				// After a split, edges whose O end is still in clusterId refresh that cluster's
				// slot, and the remaining edges form a candidate appended for the new cluster.
				// That appended slot's index equals the new cluster's id.
				if (split)
				{
					double oldMax = double.MinValue;
					double newMax = double.MinValue;
					XXE.WXE oldCandidate = new XXE.WXE();
					XXE.WXE newCandidate = new XXE.WXE();
					oldCandidate.S = -1.0;
					newCandidate.S = -1.0;
					HG cursor = edges.HE();

					while (cursor.I)
					{
						ABE edge = (ABE)cursor.Z();

						if (clusterIds.J(edge.O) == clusterId)
						{
							if (values.D(edge) > oldMax)
							{
								oldMax = values.D(edge);
								oldCandidate.P = edge;
								oldCandidate.S = oldMax;
							}
						}
						else if (values.D(edge) > newMax)
						{
							newMax = values.D(edge);
							newCandidate.P = edge;
							newCandidate.S = newMax;
						}
					}

					candidates.SS(clusterId, oldCandidate);
					candidates.M((object)newCandidate);
				}
				else
				{
					double max = double.MinValue;
					XXE.WXE candidate = new XXE.WXE();
					candidate.S = -1.0;
					HG cursor = edges.HE();

					while (cursor.I)
					{
						ABE edge = (ABE)cursor.Z();

						if (values.D(edge) > max)
						{
							max = values.D(edge);
							candidate.S = max;
							candidate.P = edge;
						}
					}

					candidates.SS(clusterId, candidate);
				}
			}

			double bestValue = double.MinValue;
			HG candidateCursor = candidates.HE();

			while (candidateCursor.I)
			{
				XXE.WXE candidate = (XXE.WXE)candidateCursor.Z();

				// A strict comparison means the first of several equal candidates wins.
				if (candidate.S > bestValue)
				{
					bestValue = candidate.S;
					best = candidate.P;
				}
			}

			return best;
		}

		/// <summary>
		/// Girvan–Newman-style clustering. Returns the cluster count of the best-modularity
		/// partition within [minClusters, maxClusters] and writes its ids into clusterIds; it stays
		/// 0 if no partition fell in that range.
		/// </summary>
		internal virtual int S(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE clusterIds, int minClusters, int maxClusters, bool directed, OBE weights)
		{
			// With no edges, the ids from PEE.S are the final answer.
			if (graph.ES == 0)
			{
				return PEE.S(graph, clusterIds);
			}

			// The full edge array is taken before any removal, so modularity is always scored
			// against the starting edge set.
			ABE[] allEdges = graph.AS();
			int clusterCount = PEE.S(graph, clusterIds);
			DBE clusters = this.S(graph, clusterIds, clusterCount);
			DBE candidates = new IES();
			double bestQuality = double.MinValue;
			IEE bestClusterIds = TJC.S(new int[graph.XE]);
			int bestClusterCount = 0;

			if (clusterCount >= minClusters)
			{
				bestQuality = this.S(allEdges, clusterIds, clusterCount, directed);
				this.S(graph, clusterIds, bestClusterIds);
				bestClusterCount = clusterCount;
			}

			XBE betweenness = graph.BC();
			DBE componentEdges = null;
			int clusterId = -1;
			bool split = false;
			HG clusterCursor = clusters.HE();

			// Initial betweenness is computed cluster by cluster, and each cluster's best edge is
			// added in cluster order, which keeps candidate index equal to cluster id.
			while (clusterCursor.I)
			{
				IES cluster = (IES)clusterCursor.Z();
				componentEdges = XXE.S((DBE)cluster);

				if (weights != null)
				{
					OXE.S(graph, (DBE)cluster, componentEdges, betweenness, directed, weights);
				}
				else
				{
					OXE.S(graph, (DBE)cluster, componentEdges, betweenness, directed);
				}

				XXE.P(componentEdges, betweenness);
				candidates.M((object)this.S(componentEdges, betweenness));
			}

			QX abortHandler = QX.EE(graph);

			while (true)
			{
				// Removes the globally best edge; the cluster it belonged to is found through the
				// edge's O end.
				ABE removedEdge = this.S(candidates, componentEdges, betweenness, clusterIds, split, clusterId);
				graph.YE(removedEdge);
				clusterId = clusterIds.J(removedEdge.O);
				IES clusterNodes = this.S((IES)clusters.NS(clusterId));
				int newClusterCount = this.S(graph, (DBE)clusterNodes, clusterIds, clusters, clusterCount);

				// Only a real split changes the cluster count and triggers a modularity check; a
				// higher score replaces the saved ids.
				if (newClusterCount <= clusterCount)
				{
					split = false;
				}
				else
				{
					split = true;

					if (newClusterCount >= minClusters && newClusterCount <= maxClusters)
					{
						double quality = this.S(allEdges, clusterIds, newClusterCount, directed);

						if (quality > bestQuality)
						{
							bestQuality = quality;
							bestClusterCount = newClusterCount;
							this.S(graph, clusterIds, bestClusterIds);
						}
					}

					clusterCount = newClusterCount;
				}

				// Betweenness is zeroed and recomputed for the whole pre-split node set, which
				// covers both halves; other clusters keep their values.
				componentEdges = XXE.S((DBE)clusterNodes);
				this.L(componentEdges, betweenness);

				if (weights != null)
				{
					OXE.S(graph, (DBE)clusterNodes, componentEdges, betweenness, directed, weights);
				}
				else
				{
					OXE.S(graph, (DBE)clusterNodes, componentEdges, betweenness, directed);
				}

				XXE.P(componentEdges, betweenness);

				// Stops when the abort check reports true, when maxClusters is reached, or when no
				// edges remain.
				if (abortHandler.O() || newClusterCount >= maxClusters || graph.ES == 0)
				{
					break;
				}
			}

			// Edges are handed back first, then the best saved ids overwrite clusterIds.
			this.S(graph, allEdges);
			this.S(graph, bestClusterIds, clusterIds);
			graph.SC(betweenness);
			return bestClusterCount;
		}

		/// <summary>
		/// A candidate edge with its score; S = -1 with a null P means no edge was found.
		/// </summary>
		private class WXE
		{
			internal double S;
			internal ABE P;

			public WXE()
			{
			}
		}
	}
}
