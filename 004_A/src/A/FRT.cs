/*
 * Computes betweenness centrality scores for the nodes of a graph, its edges, or both, with or
 * without edge costs, and treats the graph as undirected when `directed` is false. Each public
 * overload runs one single-source pass per node. When there are no costs, a breadth-first search
 * counts shortest paths and records the predecessors on them. When there are costs, a priority
 * queue orders the search by tentative distance. A backward sweep over the settled nodes then
 * spreads each target's share of paths to its predecessors and adds the result into the caller's
 * `centrality` map. Overflow of path counts or scores is reported as `ArithmeticException`. The
 * three private helpers check values, push nodes into the priority queue and read edge costs.
 */
using System;

namespace A
{
	
	/// <summary>
	/// Static helpers only. Every overload reads the graph and writes its results into maps that
	/// the caller supplies. Scores are added to whatever those maps already hold, so the caller
	/// must zero them first.
	/// </summary>
	internal class FRT
	{
		/// <summary>
		/// Costs below this threshold are read as 1.0 by the cost helper. The node-only weighted
		/// overload also uses it as the tolerance for calling two distances equal.
		/// </summary>
		internal const double tf = 1.0e-4;
		
		/// <summary>
		/// Unweighted node centrality. For each source, a breadth-first search fills `distance`,
		/// `pathCount` and `predecessors`. The stack gets the nodes in the order they are dequeued.
		/// Popping that stack in reverse then accumulates `dependency`, and each non-source node's
		/// dependency is added to `centrality`.
		/// </summary>
		protected internal static void  S(zaldaNia.jalsaTro.Algorithms.Graph graph, ZE centrality, bool directed)
		{
			// If `graph.QQ` is zero the method returns at once and leaves `centrality` untouched.
			if (graph.QQ == 0)
			{
				return ;
			}
			
			// These working maps are allocated once and reset per source, so memory stays
			// proportional to the node count whatever the number of sources.
			int nodeCount = graph.SQ;
			ZE pathCount = EKZ.S(new double[nodeCount]);
			ZE distance = EKZ.S(new int[nodeCount]);
			ZE predecessors = EKZ.S((object[]) new GET[nodeCount]);
			ZE dependency = EKZ.S(new double[nodeCount]);
			
			// Each node serves as the source in turn. Results from all sources add up in
			// `centrality`.
			JD sources = graph.CQ();
			while (sources.L)
			{
				VE source = sources.WT;
				GET stack = new GET();
				// Resets every node before each search. Only the source starts with one path and
				// distance 0. Distance -1 marks a node that has not been reached yet.
				JD nodes = graph.CQ();
				while (nodes.L)
				{
					VE node = nodes.WT;
					predecessors.R(node, new GET());
					dependency.L(node, 0.0);
					if (node == source)
					{
						pathCount.L(node, 1.0);
						distance.J(node, 0);
					}
					else
					{
						pathCount.L(node, 0.0);
						distance.J(node, - 1);
					}
					nodes.J();
				}
				// A fresh queue per source, sized to the node count. Each node is enqueued at most
				// once, because it is only enqueued while its distance is still negative.
				NLT queue = new NLT(nodeCount);
				queue.S(source);
				while (!queue.T())
				{
					VE v = (VE) queue.G(); // get next and remove from queue
					stack.F(v); // add it to the stack
					for (TD edge = v.FT; edge != null; edge = edge.QT)
					{
						VE w = edge.J;
						// The first time `w` is reached it gets distance d(v)+1 and joins the
						// queue. Later visits to it do not enqueue it again.
						if (distance.P(w) < 0)
						{
							// if not visited
							queue.S(w); // put in queue
							distance.J(w, distance.P(v) + 1);
						}
						// `v` lies on a shortest path to `w` exactly when `w` is one level deeper.
						// For example, with edges s-a, s-b, a-t and b-t, node t is first reached
						// from a (count 1) and again from b at the same depth (count 2). Both a
						// and b become its predecessors.
						if (distance.P(w) == distance.P(v) + 1)
						{
							// parent
							if (pathCount.M(w) + pathCount.M(v) > System.Double.MaxValue)
							{
								// An overflowing sum of two finite doubles becomes positive
								// infinity, which is the only value greater than MaxValue. This
								// test therefore catches path counts that cannot be represented.
								throw new System.ArithmeticException("Number of Paths between " + source + " and " + w + " overflows double");
							}
							pathCount.L(w, pathCount.M(w) + pathCount.M(v));
							GET parents = (GET) predecessors.K(w);
							parents.F(v);
							predecessors.R(w, parents);
						}
					}
					// When `directed` is false, edges are also followed through the second edge
					// chain, from their other end. Each edge can then be walked both ways.
					if (!directed)
					{
						for (TD edge = v.CT; edge != null; edge = edge.ZT)
						{
							VE w = edge.L;
							if (distance.P(w) < 0)
							{
								// if not visited
								queue.S(w); // put in queue
								distance.J(w, distance.P(v) + 1);
							}
							if (distance.P(w) == distance.P(v) + 1)
							{
								// parent
								if (pathCount.M(w) + pathCount.M(v) > System.Double.MaxValue)
								{
									throw new System.ArithmeticException("Number of Paths between " + source + " and " + w + " overflows double");
								}
								pathCount.L(w, pathCount.M(w) + pathCount.M(v));
								GET parents = (GET) predecessors.K(w);
								parents.F(v);
								predecessors.R(w, parents);
							}
						}
					}
				}
				// Nodes leave the stack from the end, so every node is handled only after all
				// nodes farther from the source. Its dependency is therefore complete before it is
				// passed on to its predecessors.
				while (!stack.J)
				{
					VE w = (VE) stack.ZQ(stack.Count - 1);
					GET parents = (GET) predecessors.K(w);
					for (int i = parents.Count; i != 0; i--)
					{
						VE v = (VE) parents.GQ(i - 1);
						// Each predecessor gets its share of the paths into `w`, scaled by one
						// plus `w`'s own dependency. In the s-a-t / s-b-t example, t has count 2
						// and dependency 0, so a and b each receive 1/2·(1+0) = 0.5.
						double value = dependency.M(v) + pathCount.M(v) * (1.0 + dependency.M(w)) / pathCount.M(w);
						if (value == System.Double.PositiveInfinity)
						{
							throw new System.ArithmeticException("Centrality index of " + v + " too high");
						}
						dependency.L(v, value);
					}
					// The source is not counted as lying between itself and other nodes, so its
					// own dependency is never added.
					if (w != source)
					{
						double value = centrality.M(w) + dependency.M(w);
						if (value == System.Double.PositiveInfinity)
						{
							throw new System.ArithmeticException("Centrality index of " + w + " too high");
						}
						centrality.L(w, value);
					}
				}
				sources.J();
			}
			// After the last source, each temporary map is passed to `graph.TZ`.
			graph.TZ(pathCount);
			graph.TZ(dependency);
			graph.TZ(predecessors);
			graph.TZ(distance);
		}
		
		/// <summary>
		/// Weighted node centrality. The structure matches the unweighted version, but a priority
		/// queue ordered by tentative distance replaces the FIFO queue. Path counts are summed when
		/// a node is taken from the queue, not when it is first reached.
		/// </summary>
		protected internal static void  S(zaldaNia.jalsaTro.Algorithms.Graph graph, ZE centrality, FD edgeCosts, bool directed)
		{
			if (graph.QQ == 0)
			{
				return ;
			}
			
			int nodeCount = graph.SQ;
			ZE pathCount = EKZ.S(new double[nodeCount]);
			ZE predecessors = EKZ.S((object[]) new GET[nodeCount]);
			ZE dependency = EKZ.S(new double[nodeCount]);
			ZE distance = EKZ.S(new double[nodeCount]);
			ZE visited = EKZ.S(new bool[nodeCount]);
			
			GOZ queue = new GOZ(graph);
			JD sources = graph.CQ();
			while (sources.L)
			{
				VE source = sources.WT;
				GET stack = new GET();
				JD nodes = graph.CQ();
				while (nodes.L)
				{
					VE node = nodes.WT;
					predecessors.R(node, new GET());
					dependency.L(node, 0.0);
					pathCount.L(node, 0.0);
					// MaxValue stands for "not yet reached", so any real path cost compares
					// smaller.
					distance.L(node, System.Double.MaxValue);
					visited.D(node, false);
					nodes.J();
				}
				// The source is settled up front. It is never put in the queue, only pushed onto
				// the stack below.
				distance.L(source, 0.0);
				pathCount.L(source, 1.0);
				visited.D(source, true);
				// The same queue is shared by every source, and `queue.O` is called on it before
				// this source's neighbours are seeded.
				queue.O();
				// Seeds the queue with the source's direct neighbours. An edge within `tf` of the
				// current best becomes an extra predecessor. A strictly cheaper edge replaces the
				// predecessor list.
				for (TD edge = source.FT; edge != null; edge = edge.QT)
				{
					VE w = edge.J;
					// Edge costs are read through the helper, so a zero or negative cost counts as
					// 1.0.
					double cost = FRT.S(edgeCosts, edge);
					FRT.S(cost, w);
					if (System.Math.Abs(cost - distance.M(w)) < FRT.tf)
					{
						((WET) predecessors.K(w)).F(source);
					}
					else if (cost < distance.M(w))
					{
						distance.L(w, cost);
						FRT.S(queue, w, cost); // adding node to priority queue
						WET parentsOfW = (WET) predecessors.K(w);
						parentsOfW.Clear();
						parentsOfW.F(source);
					}
				}
				if (!directed)
				{
					for (TD edge = source.CT; edge != null; edge = edge.ZT)
					{
						VE w = edge.L;
						double cost = FRT.S(edgeCosts, edge);
						FRT.S(cost, w);
						if (System.Math.Abs(cost - distance.M(w)) < FRT.tf)
						{
							((WET) predecessors.K(w)).F(source);
						}
						else if (cost < distance.M(w))
						{
							distance.L(w, cost);
							FRT.S(queue, w, cost); // adding node to priority queue
							WET parentsOfW = (WET) predecessors.K(w);
							parentsOfW.Clear();
							parentsOfW.F(source);
						}
					}
				}
				// The source goes on the stack first because it never comes out of the queue. The
				// backward sweep must still reach it last.
				stack.F(source);
				while (!queue.Z)
				{
					// The node with the smallest tentative distance is settled next. Its distance
					// is final from this point, and it is marked visited so that later relaxations
					// skip it.
					VE v = queue.U(); // get next and remove from queue
					double distanceOfV = distance.M(v);
					stack.F(v);
					visited.D(v, true);
					HD parents = (HD) predecessors.K(v);
					// Every predecessor was settled earlier with a smaller distance, so its path
					// count is already final. The sum of those counts is this node's path count.
					for (int i = parents.Count; i != 0; i--)
					{
						pathCount.L(v, pathCount.M(v) + pathCount.M(parents.GQ(i - 1)));
					}
					FRT.S(pathCount.M(v), v);
					for (TD edge = v.FT; edge != null; edge = edge.QT)
					{
						VE w = edge.J;
						// Settled nodes are not relaxed again, which keeps their distances and
						// predecessor lists fixed.
						if (!visited.F(w))
						{
							double oldDistance = distance.M(w);
							double newDistance = distanceOfV + FRT.S(edgeCosts, edge);
							FRT.S(newDistance, v);
							// Distances closer than `tf` count as a tie, which adds another
							// parent. Only a clearly smaller distance lowers the tentative
							// distance and restarts the parent list with `v`.
							if (System.Math.Abs(newDistance - oldDistance) < FRT.tf)
							{
								// found another path
								((WET) predecessors.K(w)).F(v);
							}
							else if (newDistance < oldDistance)
							{
								// found a shorter path
								distance.L(w, newDistance);
								FRT.S(queue, w, newDistance);
								WET parentsOfW = (WET) predecessors.K(w);
								parentsOfW.Clear();
								parentsOfW.F(v);
							}
						}
					}
					if (!directed)
					{
						for (TD edge = v.CT; edge != null; edge = edge.ZT)
						{
							VE w = edge.L;
							if (!visited.F(w))
							{
								double oldDistance = distance.M(w);
								double newDistance = distanceOfV + FRT.S(edgeCosts, edge);
								FRT.S(newDistance, v);
								if (System.Math.Abs(newDistance - oldDistance) < FRT.tf)
								{
									// found another path
									((WET) predecessors.K(w)).F(v);
								}
								else if (newDistance < oldDistance)
								{
									// found a shorter path
									distance.L(w, newDistance);
									FRT.S(queue, w, newDistance);
									WET parentsOfW = (WET) predecessors.K(w);
									parentsOfW.Clear();
									parentsOfW.F(v);
								}
							}
						}
					}
				}
				// Same backward accumulation as the unweighted version, except that each value
				// goes through the infinity and NaN check helper instead of an inline test.
				while (!stack.J)
				{
					VE w = (VE) stack.ZQ(stack.Count - 1);
					HD parents = (HD) predecessors.K(w);
					for (int i = parents.Count; i != 0; i--)
					{
						VE v = (VE) parents.GQ(i - 1);
						double value = dependency.M(v) + pathCount.M(v) * (1.0 + dependency.M(w)) / pathCount.M(w);
						FRT.S(value, v);
						dependency.L(v, value);
					}
					if (w != source)
					{
						double value = centrality.M(w) + dependency.M(w);
						FRT.S(value, w);
						centrality.L(w, value);
					}
				}
				sources.J();
			}
		}
		
		/// <summary>
		/// Unweighted edge centrality. Predecessor lists hold the edges used to reach each node,
		/// not nodes, so the backward sweep can credit each edge as well as its tail node.
		/// </summary>
		protected internal static void  S(zaldaNia.jalsaTro.Algorithms.Graph graph, MD centrality, bool directed)
		{
			if (graph.QQ == 0)
			{
				return ;
			}
			
			int nodeCount = graph.SQ;
			ZE pathCount = EKZ.S(new double[nodeCount]);
			ZE distance = EKZ.S(new int[nodeCount]);
			ZE predecessors = EKZ.S((object[]) new GET[nodeCount]);
			// This edge-indexed map is sized by `graph.QQ`, while the per-node maps use
			// `graph.SQ`.
			MD edgeDependency = EKZ.T(new double[graph.QQ]);
			ZE dependency = EKZ.S(new double[nodeCount]);
			
			JD sources = graph.CQ();
			while (sources.L)
			{
				VE source = sources.WT;
				GET stack = new GET();
				// Per-edge dependencies are cleared at the start of every source's pass.
				KD edges = graph.BQ();
				while (edges.L)
				{
					edgeDependency.L(edges.IT, 0.0);
					edges.J();
				}
				JD nodes = graph.CQ();
				while (nodes.L)
				{
					VE node = nodes.WT;
					predecessors.R(node, new GET());
					dependency.L(node, 0.0);
					if (node == source)
					{
						pathCount.L(node, 1.0);
						distance.J(node, 0);
					}
					else
					{
						pathCount.L(node, 0.0);
						distance.J(node, - 1);
					}
					nodes.J();
				}
				NLT queue = new NLT(nodeCount);
				queue.S(source);
				while (!queue.T())
				{
					VE v = (VE) queue.G(); // get next and remove from queue
					stack.F(v); // add it to the stack
					for (TD edge = v.FT; edge != null; edge = edge.QT)
					{
						VE w = edge.J;
						if (distance.P(w) < 0)
						{
							// not visited yet
							queue.S(w); // put it in the queue
							distance.J(w, distance.P(v) + 1);
						}
						if (distance.P(w) == distance.P(v) + 1)
						{
							// parent
							if (pathCount.M(w) + pathCount.M(v) > System.Double.MaxValue)
							{
								throw new System.ArithmeticException("Number of Paths between " + source + " and " + w + " overflows double");
							}
							pathCount.L(w, pathCount.M(w) + pathCount.M(v));
							GET parents = (GET) predecessors.K(w);
							// Storing the edge keeps parallel edges apart. Each one is a separate
							// predecessor entry and gets its own credit.
							parents.F(edge);
							predecessors.R(w, parents);
						}
					}
					if (!directed)
					{
						for (TD edge = v.CT; edge != null; edge = edge.ZT)
						{
							VE w = edge.L;
							if (distance.P(w) < 0)
							{
								// not visited yet
								queue.S(w); // put it in the queue
								distance.J(w, distance.P(v) + 1);
							}
							if (distance.P(w) == distance.P(v) + 1)
							{
								// parent
								if (pathCount.M(w) + pathCount.M(v) > System.Double.MaxValue)
								{
									throw new System.ArithmeticException("Number of Paths between " + source + " and " + w + " overflows double");
								}
								pathCount.L(w, pathCount.M(w) + pathCount.M(v));
								GET parents = (GET) predecessors.K(w);
								parents.F(edge);
								predecessors.R(w, parents);
							}
						}
					}
				}
				while (!stack.J)
				{
					VE w = (VE) stack.ZQ(stack.Count - 1); // get next from the stack
					GET parents = (GET) predecessors.K(w);
					for (int i = parents.Count - 1; i >= 0; i--)
					{
						TD edge = (TD) parents.GQ(i);
						// `edge.V(w)` gives the predecessor node, the end of the edge other than
						// `w`, which is the node the path arrived from.
						VE v = edge.V(w);
						dependency.L(v, dependency.M(v) + pathCount.M(v) / pathCount.M(w) * (dependency.M(w) + 1.0));
						// An edge's share equals the fraction of `w`'s shortest paths that use it,
						// times one plus `w`'s dependency. For example, if `v` has count 1 and `w`
						// has count 2 with dependency 1, the edge gets 1/2·2 = 1.0, and that
						// amount is added to its centrality.
						edgeDependency.L(edge, pathCount.M(v) / pathCount.M(w) * (dependency.M(w) + 1.0));
						centrality.L(edge, centrality.M(edge) + edgeDependency.M(edge));
					}
				}
				sources.J();
			}
		}
		
		/// <summary>
		/// Weighted edge centrality. A priority-queue search over edge costs records predecessor
		/// edges, then an edge-crediting backward sweep follows, as in the unweighted edge
		/// overload.
		/// </summary>
		protected internal static void  S(zaldaNia.jalsaTro.Algorithms.Graph graph, MD centrality, FD edgeCosts, bool directed)
		{
			double epsilon;
			
			if (graph.QQ == 0)
			{
				return ;
			}
			
			int nodeCount = graph.SQ;
			// This tie tolerance is much looser than `tf`: distances within 0.01 of each other are
			// treated as equal shortest paths.
			epsilon = 0.01;
			ZE pathCount = EKZ.S(new double[nodeCount]);
			ZE distance = EKZ.S(new double[nodeCount]);
			ZE predecessors = EKZ.S((object[]) new GET[nodeCount]);
			// `tentativeDistance` holds the best distance found so far. `distance` is only written
			// when a node is settled, and later relaxations read that settled value.
			ZE tentativeDistance = EKZ.S(new double[nodeCount]);
			ZE visited = EKZ.S(new bool[nodeCount]);
			ZE dependency = EKZ.S(new double[nodeCount]);
			MD edgeDependency = EKZ.T(new double[graph.QQ]);
			
			GOZ queue = new GOZ(graph);
			JD sources = graph.CQ();
			while (sources.L)
			{
				VE source = sources.WT;
				GET stack = new GET();
				KD edges = graph.BQ();
				while (edges.L)
				{
					edgeDependency.L(edges.IT, 0.0);
					edges.J();
				}
				JD nodes = graph.CQ();
				while (nodes.L)
				{
					VE node = nodes.WT;
					predecessors.R(node, new GET());
					dependency.L(node, 0.0);
					if (node == source)
					{
						pathCount.L(node, 1.0);
						distance.L(node, 0.0);
						visited.D(node, true);
					}
					else
					{
						visited.D(node, false);
						pathCount.L(node, 0.0);
						distance.L(node, System.Double.MaxValue);
						tentativeDistance.L(node, System.Double.MaxValue);
					}
					nodes.J();
				}
				queue.O();
				for (TD edge = source.FT; edge != null; edge = edge.QT)
				{
					VE w = edge.J;
					// An infinite cost on an edge leaving the source is rejected before it is
					// replaced or used.
					if (edgeCosts.M(edge) == System.Double.PositiveInfinity)
					{
						throw new System.ArithmeticException("Edge weight between " + source + " and " + w + " overflows double");
					}
					double cost = FRT.S(edgeCosts, edge);
					double oldDistance = tentativeDistance.M(w);
					// Costs more than `epsilon` worse than the current best skip the edge. Costs
					// more than `epsilon` better replace the best and clear the predecessors. A
					// near-tie falls through and is added alongside: two parallel edges costing
					// 2.0 and 2.005 both become predecessors of the same neighbour.
					if (System.Math.Abs(cost - oldDistance) >= epsilon)
					{
						if (cost > oldDistance)
						{
							continue;
						}
						tentativeDistance.L(w, cost);
						((GET) predecessors.K(w)).Clear();
					}
					// The neighbour goes into the queue, or has its priority updated, at its
					// current best distance. The edge is then recorded as one of its predecessors.
					FRT.S(queue, w, tentativeDistance.M(w));
					GET parents = (GET) predecessors.K(w);
					parents.F(edge);
					predecessors.R(w, parents);
				}
				if (!directed)
				{
					for (TD edge = source.CT; edge != null; edge = edge.ZT)
					{
						VE w = edge.L;
						double cost = FRT.S(edgeCosts, edge);
						double oldDistance = tentativeDistance.M(w);
						if (System.Math.Abs(cost - oldDistance) >= epsilon)
						{
							if (cost > oldDistance)
							{
								continue;
							}
							tentativeDistance.L(w, cost);
							((GET) predecessors.K(w)).Clear();
						}
						FRT.S(queue, w, tentativeDistance.M(w));
						GET parents = (GET) predecessors.K(w);
						parents.F(edge);
						predecessors.R(w, parents);
					}
				}
				stack.F(source);
				while (!queue.Z)
				{
					VE v = queue.U();
					stack.F(v);
					// The tentative distance is now final for this node, and relaxations from it
					// add their edge costs to this value.
					distance.L(v, tentativeDistance.M(v));
					visited.D(v, true);
					GET parents = (GET) predecessors.K(v);
					for (int i = parents.Count - 1; i >= 0; i--)
					{
						// Sums the path counts of the nodes at the far end of each predecessor
						// edge. All of them were settled before this node.
						pathCount.L(v, pathCount.M(v) + pathCount.M(((TD) parents.GQ(i)).V(v)));
					}
					// Path counts here are only checked after summing, so a count that reaches
					// infinity is reported at the node where it first appears.
					if (pathCount.M(v) == System.Double.PositiveInfinity)
					{
						throw new System.ArithmeticException("Number of Paths between " + source + " and " + v + " overflows double");
					}
					for (TD edge = v.FT; edge != null; edge = edge.QT)
					{
						VE w = edge.J;
						if (!visited.F(w))
						{
							double newDistance = distance.M(v) + FRT.S(edgeCosts, edge);
							double oldDistance = tentativeDistance.M(w);
							// An infinite candidate distance is reported before the comparison,
							// since it would otherwise just lose every comparison and go
							// unnoticed.
							if (newDistance == System.Double.PositiveInfinity)
							{
								throw new System.ArithmeticException("Distance between " + source + " and " + v + " overflows double");
							}
							// Within `epsilon`, the edge is added as another shortest path and `w`
							// keeps its existing distance and queue priority.
							if (System.Math.Abs(newDistance - oldDistance) < epsilon)
							{
								// found another shortest path
								GET parentsOfW = (GET) predecessors.K(w);
								parentsOfW.F(edge);
								predecessors.R(w, parentsOfW);
							}
							else if (newDistance < oldDistance)
							{
								// found a shorter path
								tentativeDistance.L(w, newDistance);
								FRT.S(queue, w, tentativeDistance.M(w));
								GET parentsOfW = (GET) predecessors.K(w);
								parentsOfW.Clear();
								parentsOfW.F(edge);
								predecessors.R(w, parentsOfW);
							}
						}
					}
					if (!directed)
					{
						for (TD edge = v.CT; edge != null; edge = edge.ZT)
						{
							VE w = edge.L;
							if (!visited.F(w))
							{
								double newDistance = distance.M(v) + FRT.S(edgeCosts, edge);
								double oldDistance = tentativeDistance.M(w);
								if (newDistance == System.Double.PositiveInfinity)
								{
									throw new System.ArithmeticException("Distance between " + source + " and " + v + " overflows double");
								}
								if (System.Math.Abs(newDistance - oldDistance) < epsilon)
								{
									// found another shortest path
									GET parentsOfW = (GET) predecessors.K(w);
									parentsOfW.F(edge);
									predecessors.R(w, parentsOfW);
								}
								else if (newDistance < oldDistance)
								{
									// found a shorter path
									tentativeDistance.L(w, newDistance);
									FRT.S(queue, w, tentativeDistance.M(w));
									GET parentsOfW = (GET) predecessors.K(w);
									parentsOfW.Clear();
									parentsOfW.F(edge);
									predecessors.R(w, parentsOfW);
								}
							}
						}
					}
				}
				// Processes nodes in reverse settle order, so each node's dependency is final
				// before it is shared among its predecessor edges.
				while (!stack.J)
				{
					VE w = (VE) stack.ZQ(stack.Count - 1);
					GET parents = (GET) predecessors.K(w);
					for (int i = parents.Count - 1; i >= 0; i--)
					{
						TD edge = (TD) parents.GQ(i);
						VE v = edge.V(w);
						dependency.L(v, dependency.M(v) + pathCount.M(v) / pathCount.M(w) * (dependency.M(w) + 1.0));
						edgeDependency.L(edge, pathCount.M(v) / pathCount.M(w) * (dependency.M(w) + 1.0));
						centrality.L(edge, centrality.M(edge) + edgeDependency.M(edge));
					}
				}
				sources.J();
			}
		}
		
		/// <summary>
		/// Unweighted pass that fills node centrality and edge centrality at once, using one
		/// breadth-first search and one backward sweep per source.
		/// </summary>
		protected internal static void  S(zaldaNia.jalsaTro.Algorithms.Graph graph, ZE centrality, MD edgeCentrality, bool directed)
		{
			if (graph.QQ == 0)
			{
				return ;
			}
			
			int nodeCount = graph.SQ;
			ZE pathCount = EKZ.S(new double[nodeCount]);
			ZE distance = EKZ.S(new int[nodeCount]);
			ZE predecessors = EKZ.S((object[]) new GET[nodeCount]);
			ZE dependency = EKZ.S(new double[nodeCount]);
			MD edgeDependency = EKZ.T(new double[graph.QQ]);
			// A second per-node accumulator that feeds only the edge shares. It is kept apart from
			// `dependency`, which feeds the node scores.
			ZE pathDependency = EKZ.S(new double[nodeCount]);
			
			JD sources = graph.CQ();
			while (sources.L)
			{
				VE source = sources.WT;
				GET stack = new GET();
				KD edges = graph.BQ();
				while (edges.L)
				{
					edgeDependency.L(edges.IT, 0.0);
					edges.J();
				}
				JD nodes = graph.CQ();
				while (nodes.L)
				{
					VE node = nodes.WT;
					predecessors.R(node, new GET());
					dependency.L(node, 0.0);
					pathDependency.L(node, 0.0);
					if (node == source)
					{
						pathCount.L(node, 1.0);
						distance.J(node, 0);
					}
					else
					{
						pathCount.L(node, 0.0);
						distance.J(node, - 1);
					}
					nodes.J();
				}
				NLT queue = new NLT(nodeCount);
				queue.S(source);
				while (!queue.T())
				{
					VE v = (VE) queue.G(); // get next and remove from queue
					stack.F(v); // add it to the stack
					for (TD edge = v.FT; edge != null; edge = edge.QT)
					{
						VE w = edge.J;
						if (distance.P(w) < 0)
						{
							// not visited yet
							queue.S(w); // put it in the queue
							distance.J(w, distance.P(v) + 1);
						}
						if (distance.P(w) == distance.P(v) + 1)
						{
							// parent
							if (pathCount.M(w) + pathCount.M(v) > System.Double.MaxValue)
							{
								throw new System.ArithmeticException("Number of Paths between " + source + " and " + w + " overflows double");
							}
							pathCount.L(w, pathCount.M(w) + pathCount.M(v));
							GET parents = (GET) predecessors.K(w);
							parents.F(edge);
							predecessors.R(w, parents);
						}
					}
					if (!directed)
					{
						for (TD edge = v.CT; edge != null; edge = edge.ZT)
						{
							VE w = edge.L;
							if (distance.P(w) < 0)
							{
								// not visited yet
								queue.S(w); // put it in the queue
								distance.J(w, distance.P(v) + 1);
							}
							if (distance.P(w) == distance.P(v) + 1)
							{
								// parent
								if (pathCount.M(w) + pathCount.M(v) > System.Double.MaxValue)
								{
									throw new System.ArithmeticException("Number of Paths between " + source + " and " + w + " overflows double");
								}
								pathCount.L(w, pathCount.M(w) + pathCount.M(v));
								GET parents = (GET) predecessors.K(w);
								parents.F(edge);
								predecessors.R(w, parents);
							}
						}
					}
				}
				while (!stack.J)
				{
					VE w = (VE) stack.ZQ(stack.Count - 1); // get next from the stack
					GET parents = (GET) predecessors.K(w);
					for (int i = parents.Count - 1; i >= 0; i--)
					{
						TD edge = (TD) parents.GQ(i);
						VE v = edge.V(w);
						double value = dependency.M(v) + pathCount.M(v) * (1.0 + dependency.M(w)) / pathCount.M(w);
						if (value == System.Double.PositiveInfinity)
						{
							throw new System.ArithmeticException("Centrality index of " + v + " too high");
						}
						dependency.L(v, value);
						// Uses the same recurrence as `dependency`. This value, not `dependency`,
						// is what drives the edge credit on the next line.
						pathDependency.L(v, pathDependency.M(v) + pathCount.M(v) / pathCount.M(w) * (pathDependency.M(w) + 1.0));
						edgeDependency.L(edge, pathCount.M(v) / pathCount.M(w) * (pathDependency.M(w) + 1.0));
						// Each predecessor edge of `w` receives the fraction of `w`'s paths
						// through it, scaled by one plus `w`'s path dependency.
						edgeCentrality.L(edge, edgeCentrality.M(edge) + edgeDependency.M(edge));
					}
					// As in the node-only overloads, the source's own dependency is excluded from
					// its score.
					if (w != source)
					{
						double value = centrality.M(w) + dependency.M(w);
						if (value == System.Double.PositiveInfinity)
						{
							throw new System.ArithmeticException("Centrality index of " + w + " too high");
						}
						centrality.L(w, value);
					}
				}
				sources.J();
			}
		}
		
		/// <summary>
		/// Weighted pass that fills node centrality and edge centrality together. It combines the
		/// epsilon-tolerant priority-queue search with the two-accumulator backward sweep.
		/// </summary>
		protected internal static void  S(zaldaNia.jalsaTro.Algorithms.Graph graph, ZE centrality, MD edgeCentrality, FD edgeCosts, bool directed)
		{
			double epsilon;

			if (graph.QQ == 0)
			{
				return ;
			}
			
			int nodeCount = graph.SQ;
			// Ties between distances use the looser 0.01 tolerance, not `tf`.
			epsilon = 0.01;
			ZE pathCount = EKZ.S(new double[nodeCount]);
			ZE distance = EKZ.S(new double[nodeCount]);
			ZE predecessors = EKZ.S((object[]) new GET[nodeCount]);
			ZE dependency = EKZ.S(new double[nodeCount]);
			ZE tentativeDistance = EKZ.S(new double[nodeCount]);
			ZE visited = EKZ.S(new bool[nodeCount]);
			ZE pathDependency = EKZ.S(new double[nodeCount]);
			MD edgeDependency = EKZ.T(new double[graph.QQ]);
			
			GOZ queue = new GOZ(graph);
			JD sources = graph.CQ();
			while (sources.L)
			{
				VE source = sources.WT;
				GET stack = new GET();
				KD edges = graph.BQ();
				while (edges.L)
				{
					edgeDependency.L(edges.IT, 0.0);
					edges.J();
				}
				JD nodes = graph.CQ();
				while (nodes.L)
				{
					VE node = nodes.WT;
					predecessors.R(node, new GET());
					dependency.L(node, 0.0);
					pathDependency.L(node, 0.0);
					if (node == source)
					{
						pathCount.L(node, 1.0);
						distance.L(node, 0.0);
						visited.D(node, true);
					}
					else
					{
						visited.D(node, false);
						pathCount.L(node, 0.0);
						distance.L(node, System.Double.MaxValue);
						tentativeDistance.L(node, System.Double.MaxValue);
					}
					nodes.J();
				}
				queue.O();
				// Seeds the queue with the source's neighbours, using the same skip, replace or
				// tie rules as the weighted edge-only overload.
				for (TD edge = source.FT; edge != null; edge = edge.QT)
				{
					VE w = edge.J;
					if (edgeCosts.M(edge) == System.Double.PositiveInfinity)
					{
						throw new System.ArithmeticException("Edge weight between " + source + " and " + w + " overflows double");
					}
					double cost = FRT.S(edgeCosts, edge);
					double oldDistance = tentativeDistance.M(w);
					if (System.Math.Abs(cost - oldDistance) >= epsilon)
					{
						if (cost > oldDistance)
						{
							continue;
						}
						tentativeDistance.L(w, cost);
						((GET) predecessors.K(w)).Clear();
					}
					FRT.S(queue, w, tentativeDistance.M(w));
					GET parents = (GET) predecessors.K(w);
					parents.F(edge);
					predecessors.R(w, parents);
				}
				if (!directed)
				{
					for (TD edge = source.CT; edge != null; edge = edge.ZT)
					{
						VE w = edge.L;
						double cost = FRT.S(edgeCosts, edge);
						double oldDistance = tentativeDistance.M(w);
						if (System.Math.Abs(cost - oldDistance) >= epsilon)
						{
							if (cost > oldDistance)
							{
								continue;
							}
							tentativeDistance.L(w, cost);
							((GET) predecessors.K(w)).Clear();
						}
						FRT.S(queue, w, tentativeDistance.M(w));
						GET parents = (GET) predecessors.K(w);
						parents.F(edge);
						predecessors.R(w, parents);
					}
				}
				stack.F(source);
				while (!queue.Z)
				{
					VE v = queue.U();
					stack.F(v);
					// The settled distance is copied from the tentative one. Relaxations below use
					// `distance.M(v)` as the base cost.
					distance.L(v, tentativeDistance.M(v));
					visited.D(v, true);
					GET parents = (GET) predecessors.K(v);
					for (int i = parents.Count - 1; i >= 0; i--)
					{
						pathCount.L(v, pathCount.M(v) + pathCount.M(((TD) parents.GQ(i)).V(v)));
					}
					if (pathCount.M(v) == System.Double.PositiveInfinity)
					{
						throw new System.ArithmeticException("Number of Paths between " + source + " and " + v + " overflows double");
					}
					for (TD edge = v.FT; edge != null; edge = edge.QT)
					{
						VE w = edge.J;
						if (!visited.F(w))
						{
							double newDistance = distance.M(v) + FRT.S(edgeCosts, edge);
							double oldDistance = tentativeDistance.M(w);
							if (newDistance == System.Double.PositiveInfinity)
							{
								throw new System.ArithmeticException("Distance between " + source + " and " + v + " overflows double");
							}
							if (System.Math.Abs(newDistance - oldDistance) < epsilon)
							{
								// found another shortest path
								GET parentsOfW = (GET) predecessors.K(w);
								parentsOfW.F(edge);
								predecessors.R(w, parentsOfW);
							}
							else if (newDistance < oldDistance)
							{
								// found a shorter path
								tentativeDistance.L(w, newDistance);
								FRT.S(queue, w, tentativeDistance.M(w));
								GET parentsOfW = (GET) predecessors.K(w);
								parentsOfW.Clear();
								parentsOfW.F(edge);
								predecessors.R(w, parentsOfW);
							}
						}
					}
					if (!directed)
					{
						for (TD edge = v.CT; edge != null; edge = edge.ZT)
						{
							VE w = edge.L;
							if (!visited.F(w))
							{
								double newDistance = distance.M(v) + FRT.S(edgeCosts, edge);
								double oldDistance = tentativeDistance.M(w);
								if (newDistance == System.Double.PositiveInfinity)
								{
									throw new System.ArithmeticException("Distance between " + source + " and " + v + " overflows double");
								}
								if (System.Math.Abs(newDistance - oldDistance) < epsilon)
								{
									// found another shortest path
									GET parentsOfW = (GET) predecessors.K(w);
									parentsOfW.F(edge);
									predecessors.R(w, parentsOfW);
								}
								else if (newDistance < oldDistance)
								{
									// found a shorter path
									tentativeDistance.L(w, newDistance);
									FRT.S(queue, w, tentativeDistance.M(w));
									GET parentsOfW = (GET) predecessors.K(w);
									parentsOfW.Clear();
									parentsOfW.F(edge);
									predecessors.R(w, parentsOfW);
								}
							}
						}
					}
				}
				// The backward sweep updates `dependency`, which is added to the node scores, and
				// `pathDependency`, which drives the edge shares, in a single pass.
				while (!stack.J)
				{
					VE w = (VE) stack.ZQ(stack.Count - 1);
					GET parents = (GET) predecessors.K(w);
					for (int i = parents.Count - 1; i >= 0; i--)
					{
						TD edge = (TD) parents.GQ(i);
						VE v = edge.V(w);
						double value = dependency.M(v) + pathCount.M(v) * (1.0 + dependency.M(w)) / pathCount.M(w);
						if (value == System.Double.PositiveInfinity)
						{
							throw new System.ArithmeticException("Centrality index of " + v + " too high");
						}
						dependency.L(v, value);
						pathDependency.L(v, pathDependency.M(v) + pathCount.M(v) / pathCount.M(w) * (pathDependency.M(w) + 1.0));
						edgeDependency.L(edge, pathCount.M(v) / pathCount.M(w) * (pathDependency.M(w) + 1.0));
						edgeCentrality.L(edge, edgeCentrality.M(edge) + edgeDependency.M(edge));
					}
					if (w != source)
					{
						double value = centrality.M(w) + dependency.M(w);
						if (value == System.Double.PositiveInfinity)
						{
							throw new System.ArithmeticException("Centrality index of " + w + " too high");
						}
						centrality.L(w, value);
					}
				}
				sources.J();
			}
		}
		
		/// <summary>
		/// Throws `ArithmeticException` when `value` is positive infinity or NaN, naming `element`
		/// in the message. Callers use it after each sum that could overflow.
		/// </summary>
		private static void  S(double value, System.Object element)
		{
			
			if (value == System.Double.PositiveInfinity)
			{
				throw new System.ArithmeticException("Value of element '" + element + "' is too large.");
			}
			// NaN needs its own test, because every comparison with NaN, including equality with
			// infinity, is false.
			if (System.Double.IsNaN(value))
			{
				throw new System.ArithmeticException("Value of element '" + element + "' is too large.");
			}
		}
		
		/// <summary>
		/// Callers use this both when a node is first reached and when its distance improves. It
		/// calls `queue.P` or `queue.I` according to `queue.G(node)`, so every caller needs only
		/// one call for both cases.
		/// </summary>
		private static void  S(GOZ queue, VE node, double priority)
		{
			if (queue.G(node))
			{
				queue.P(node, priority);
			}
			else
			{
				queue.I(node, priority);
			}
		}
		
		/// <summary>
		/// Returns the edge's cost as read from `edgeCosts`. Any value below `tf`, including zero
		/// and negative costs, is returned as 1.0, so every edge used adds a positive amount to a
		/// path length.
		/// </summary>
		private static double S(FD edgeCosts, TD edge)
		{
			double dbl = edgeCosts.M(edge);
			
			// For example, a cost of 0 or 5e-5 gives 1.0, and a cost of 2.5 gives 2.5.
			if (dbl < FRT.tf)
				return 1.0;
			else
				return dbl;
		}
	}
}
