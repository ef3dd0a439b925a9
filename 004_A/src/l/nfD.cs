using System;
namespace l
{
	/// <summary>
	/// Computes edge betweenness: for every source node, the shortest paths to all
	/// other nodes are determined and the dependencies are accumulated on the edges.
	/// </summary>
	/// <remarks>
	/// The algorithm either uses the number of edges as path length or
	/// the weighted length of paths when edge weights are given.
	/// </remarks>
	internal sealed class nfD
	{
		/// <summary>
		/// Invokes the algorithm with path lengths measured in number of edges.
		/// </summary>
		public static void W(zaldaNia.jalsaTro.Algorithms.Graph graph, DX nodes, DX edges, Ds betweenness, bool directed)
		{
			// A graph without edges has no betweenness to add, so the method leaves the output
			// untouched.
			if (graph.C == 0)
				return;
			int nodeCount = graph.Q;
			// number of shortest paths from the source to a node
			DC pathCount = pQ.u(new double[nodeCount]);
			// distance of a node from the source in number of edges
			DC distance = pQ.x(new int[nodeCount]);
			// edges that lead to a node on a shortest path
			DC predecessors = pQ.k(new DB[nodeCount]);
			// Holds the share of the current source only; it is zeroed for every source and its
			// value is added onto the running total in the output map.
			Ds edgeScore = pQ.G(new double[graph.C]);
			DC dependency = pQ.u(new double[nodeCount]);

			Qy sources = nodes.D();
			// Each node in turn acts as source; contributions of all sources are summed into the
			// output map, so a pair is counted once per direction in the undirected case.
			while (sources.J)
			{
				DH source = (DH)sources.i();
				// Receives nodes in BFS order, which is non-decreasing distance; popping from the
				// end therefore visits every node after all nodes farther from the source.
				DB stack = new DB();

				Qy edgeIterator = edges.D();
				while (edgeIterator.J)
				{
					edgeScore.T(edgeIterator.i(), 0d);
				}

				Qy nodeIterator = nodes.D();
				while (nodeIterator.J)
				{
					DH current = (DH)nodeIterator.i();
					predecessors.U(current, new DB());
					dependency.T(current, 0d);
					// The source starts with exactly one path of length zero; -1 marks a node not
					// yet reached by the search.
					if ((object)current == (object)source)
					{
						pathCount.T(current, 1d);
						distance.g(current, 0);
					}
					else
					{
						pathCount.T(current, 0d);
						distance.g(current, -1);
					}
				}

				// breadth first search starting at the source
				TC queue = new TC(nodeCount);
				queue.x(source);
				while (!queue.b())
				{
					DH node = (DH)queue.v();
					stack.Add(node);
					for (Dp outEdge = node.b; outEdge != null; outEdge = outEdge.Q)
					{
						DH target = outEdge.A;
						// A node is enqueued only when first reached, so each node enters the
						// queue at most once per source.
						if (distance.R(target) < 0)
						{
							queue.x(target);
							distance.g(target, distance.R(node) + 1);
						}
						// Checked for every edge, not just the discovering one, so all edges from
						// the previous BFS layer become predecessors and their path counts sum up.
						if (distance.R(target) == distance.R(node) + 1)
						{
							// Guards the double sum before it is stored; the message array is only
							// joined into text.
							if (pathCount.j(target) + pathCount.j(node) > double.MaxValue)
							{
								object[] def0 = {
									"Number of Paths between ",
									source,
									" and ",
									target,
									" overflows double"
								};
								throw new ArithmeticException(nfM.b(def0, ' ', 22));
							}
							pathCount.T(target, pathCount.j(target) + pathCount.j(node));
							DB targetList = (DB)predecessors.l(target);
							targetList.Add(outEdge);
							predecessors.U(target, targetList);
						}
					}
					// Without direction, incoming edges are walked as well, so an edge may be used
					// from either end.
					if (!directed)
					{
						for (Dp inEdge = node.a; inEdge != null; inEdge = inEdge.R)
						{
							DH other = inEdge.d;
							if (distance.R(other) < 0)
							{
								queue.x(other);
								distance.g(other, distance.R(node) + 1);
							}
							if (distance.R(other) == distance.R(node) + 1)
							{
								if (pathCount.j(other) + pathCount.j(node) > double.MaxValue)
								{
									object[] def1 = {
										"Number of Paths between ",
										source,
										" and ",
										other,
										" overflows double"
									};
									throw new ArithmeticException(nfM.b(def1, 'k', 93));
								}
								pathCount.T(other, pathCount.j(other) + pathCount.j(node));
								DB otherList = (DB)predecessors.l(other);
								otherList.Add(inEdge);
								predecessors.U(other, otherList);
							}
						}
					}
				}

				// accumulate the dependencies in reverse order of discovery
				while (!stack.get_Empty())
				{
					// Taking from the end of the list gives nodes in reverse BFS order, so the
					// dependency of a node is complete before it is passed on to its predecessors.
					DH last = (DH)stack.Remove(stack.get_Count() - 1);
					DB parents = (DB)predecessors.l(last);
					for (int index = parents.get_Count() - 1; index >= 0; index--)
					{
						Dp edge = (Dp)parents.M(index);
						DH opposite = edge.L(last);
						// Brandes dependency: the share of paths through the edge is
						// sigma(opposite)/sigma(last), times (1 + dependency of last). Example:
						// sigma 2 and 4, dependency 1 gives 2*(1+1)/4 = 1.
						dependency.T(opposite, dependency.j(opposite) + pathCount.j(opposite) * (dependency.j(last) + 1d) / pathCount.j(last));
						edgeScore.T(edge, pathCount.j(opposite) * (dependency.j(last) + 1d) / pathCount.j(last));
						betweenness.T(edge, betweenness.j(edge) + edgeScore.j(edge));
					}
				}
			}
			// Releases the temporary node and edge maps back to the graph.
			graph.nk(pathCount);
			graph.nk(predecessors);
			graph.nk(distance);
			graph.nr(edgeScore);
			graph.nk(dependency);
		}

		/// <summary>
		/// Invokes the algorithm with path lengths measured by the given edge weights.
		/// </summary>
		protected internal static void W(zaldaNia.jalsaTro.Algorithms.Graph graph, DX nodes, DX edges, Ds betweenness, bool directed, DD weights)
		{
			if (graph.C == 0)
				return;

			// Node maps here are sized by a different count of the graph than in the unweighted
			// variant.
			int nodeCount = graph.R;
			// acceptable rounding difference (tolerance)
			double tolerance = 0.01;
			// number of shortest paths from the source to a node
			DC pathCount = pQ.u(new double[nodeCount]);
			// final distance of the shortest path from the source to a node
			DC distance = pQ.u(new double[nodeCount]);
			// edges that lead to a node on a shortest path
			DC predecessors = pQ.k(new DB[nodeCount]);
			DC auxiliary = pQ.u(new double[nodeCount]);
			// tentative distance of a node
			DC tentative = pQ.u(new double[nodeCount]);
			// whether the distance of a node is final
			DC finished = pQ.F(new bool[nodeCount]);
			DC dependency = pQ.u(new double[nodeCount]);
			Ds edgeScore = pQ.G(new double[graph.C]);
			Uj queue = new Uj(graph);

			Qy sources = nodes.D();
			while (sources.J)
			{
				DH source = (DH)sources.i();
				DB stack = new DB();

				Qy edgeIterator = edges.D();
				while (edgeIterator.J)
				{
					edgeScore.T(edgeIterator.i(), 0d);
				}

				Qy nodeIterator = nodes.D();
				while (nodeIterator.J)
				{
					DH current = (DH)nodeIterator.i();
					predecessors.U(current, new DB());
					auxiliary.T(current, 0d);
					dependency.T(current, 0d);
					if ((object)current == (object)source)
					{
						pathCount.T(current, 1d);
						distance.T(current, 0d);
						finished.Q(current, true);
					}
					else
					{
						pathCount.T(current, 0d);
						finished.Q(current, false);
						distance.T(current, double.MaxValue);
						tentative.T(current, double.MaxValue);
					}
				}

				// The queue is reused for every source and cleared first.
				queue.pU();
				// The source's neighbours are seeded directly with the edge weight; if a neighbour
				// is reached by several edges, the shortest sets its tentative distance and only
				// the edges as short as it are kept as predecessors.
				for (Dp sourceOut = source.b; sourceOut != null; sourceOut = sourceOut.Q)
				{
					DH target = sourceOut.A;
					// Only outgoing source edges are checked for an infinite weight; incoming ones
					// in the undirected case are not.
					if (weights.j(sourceOut) == double.PositiveInfinity)
					{
						object[] def0 = {
							"Edge weight between ",
							source,
							" and ",
							target,
							" overflows double"
						};
						throw new ArithmeticException(nfM.b(def0, 'ɣ', 597));
					}
					double oldDistance = tentative.j(target);
					if (Math.Abs(weights.j(sourceOut) - oldDistance) >= tolerance)
					{
						if (weights.j(sourceOut) > oldDistance)
						{
							continue;
						}
						tentative.T(target, weights.j(sourceOut));
						((DB)predecessors.l(target)).Clear();
					}
					// Lowers the key when the node is already queued, otherwise inserts it.
					if (queue.sX(target))
					{
						queue.I(target, tentative.j(target));
					}
					else
					{
						queue.Df(target, tentative.j(target));
					}
					DB targetList = (DB)predecessors.l(target);
					targetList.Add(sourceOut);
					predecessors.U(target, targetList);
				}
				if (!directed)
				{
					for (Dp sourceIn = source.a; sourceIn != null; sourceIn = sourceIn.R)
					{
						DH other = sourceIn.d;
						double oldDistance = tentative.j(other);
						if (Math.Abs(weights.j(sourceIn) - oldDistance) >= tolerance)
						{
							if (weights.j(sourceIn) > oldDistance)
							{
								continue;
							}
							tentative.T(other, weights.j(sourceIn));
							((DB)predecessors.l(other)).Clear();
						}
						if (queue.sX(other))
						{
							queue.I(other, tentative.j(other));
						}
						else
						{
							queue.Df(other, tentative.j(other));
						}
						DB otherList = (DB)predecessors.l(other);
						otherList.Add(sourceIn);
						predecessors.U(other, otherList);
					}
				}
				// The source is placed on the stack before the search, as it is never taken out of
				// the queue.
				stack.Add(source);

				// Dijkstra's algorithm starting at the source
				while (!queue.u)
				{
					DH node = queue.pC();
					stack.Add(node);
					// The node with the smallest tentative distance is final once removed,
					// assuming non-negative weights.
					distance.T(node, tentative.j(node));
					finished.Q(node, true);
					DB incoming = (DB)predecessors.l(node);
					// Path counts are summed only when the node becomes final, when all its
					// predecessors are already final and fully counted.
					for (int index = incoming.get_Count() - 1; index >= 0; index--)
					{
						pathCount.T(node, pathCount.j(node) + pathCount.j(((Dp)incoming.M(index)).L(node)));
					}
					if (pathCount.j(node) == double.PositiveInfinity)
					{
						object[] def1 = {
							"Number of Paths between ",
							source,
							" and ",
							node,
							" overflows double"
						};
						throw new ArithmeticException(nfM.b(def1, 'Ȁ', 566));
					}
					for (Dp outEdge = node.b; outEdge != null; outEdge = outEdge.Q)
					{
						DH target = outEdge.A;
						if (finished.K(target))
							continue;
						double newDistance = distance.j(node) + weights.j(outEdge);
						double oldDistance = tentative.j(target);
						if (newDistance == double.PositiveInfinity)
						{
							object[] def2 = {
								"Distance between ",
								source,
								" and ",
								node,
								" overflows double"
							};
							throw new ArithmeticException(nfM.b(def2, 'ϗ', 993));
						}
						// A difference below the tolerance counts as a tie, so the edge is added
						// as another predecessor without changing the distance.
						if (nfX.ATh.E(newDistance - oldDistance, '\u0314', 835) < tolerance)
						{
							// another shortest path
							DB samePaths = (DB)predecessors.l(target);
							samePaths.Add(outEdge);
							predecessors.U(target, samePaths);
						}
						else if (newDistance < oldDistance)
						{
							// new shorter path
							tentative.T(target, newDistance);
							if (queue.sX(target))
							{
								queue.I(target, tentative.j(target));
							}
							else
							{
								queue.Df(target, tentative.j(target));
							}
							DB shorterPaths = (DB)predecessors.l(target);
							// A strictly shorter path makes all earlier predecessors invalid.
							shorterPaths.Clear();
							shorterPaths.Add(outEdge);
							predecessors.U(target, shorterPaths);
						}
					}
					if (!directed)
					{
						for (Dp inEdge = node.a; inEdge != null; inEdge = inEdge.R)
						{
							DH other = inEdge.d;
							if (finished.K(other))
								continue;
							double newDistance = distance.j(node) + weights.j(inEdge);
							double oldDistance = tentative.j(other);
							if (newDistance == double.PositiveInfinity)
							{
								object[] def3 = {
									"Distance between ",
									source,
									" and ",
									node,
									" overflows double"
								};
								throw new ArithmeticException(nfM.b(def3, 'ɟ', 617));
							}
							if (nfX.ATh.E(newDistance - oldDistance, 'ʟ', 712) < tolerance)
							{
								// another shortest path
								DB samePaths = (DB)predecessors.l(other);
								samePaths.Add(inEdge);
								predecessors.U(other, samePaths);
							}
							else if (newDistance < oldDistance)
							{
								// new shorter path
								tentative.T(other, newDistance);
								if (queue.sX(other))
								{
									queue.I(other, tentative.j(other));
								}
								else
								{
									queue.Df(other, tentative.j(other));
								}
								DB shorterPaths = (DB)predecessors.l(other);
								shorterPaths.Clear();
								shorterPaths.Add(inEdge);
								predecessors.U(other, shorterPaths);
							}
						}
					}
				}

				// accumulate the dependencies in reverse order of discovery
				while (!stack.get_Empty())
				{
					DH last = (DH)stack.Remove(stack.get_Count() - 1);
					DB parents = (DB)predecessors.l(last);
					for (int index = parents.get_Count() - 1; index >= 0; index--)
					{
						Dp edge = (Dp)parents.M(index);
						DH opposite = edge.L(last);
						// Same Brandes accumulation as in the unweighted variant, based on the
						// weighted predecessor lists.
						dependency.T(opposite, dependency.j(opposite) + pathCount.j(opposite) * (dependency.j(last) + 1d) / pathCount.j(last));
						edgeScore.T(edge, pathCount.j(opposite) * (dependency.j(last) + 1d) / pathCount.j(last));
						betweenness.T(edge, betweenness.j(edge) + edgeScore.j(edge));
					}
				}
			}
			graph.nk(pathCount);
			graph.nk(auxiliary);
			graph.nk(predecessors);
			graph.nk(tentative);
			graph.nk(distance);
			graph.nk(finished);
			graph.nr(edgeScore);
			graph.nk(dependency);
		}

		private nfD()
		{
		}
	}
}
