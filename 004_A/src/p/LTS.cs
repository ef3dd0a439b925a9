/*
 * Computes edge betweenness. For each source in nodes it finds every shortest path and counts
 * them. It then walks the reached nodes back from farthest to nearest, spreading each node's
 * dependency onto the edges that lead to it and adding those shares into centrality. X measures
 * distance in hops; T measures it with edgeWeights and a settled flag per node. Both follow the
 * chain at v via K and, when directed is false, also the chain at P via n.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using ZaldaniaGraph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace p {
	internal sealed class LTS {
		private LTS() {
		}
		/// <summary>
		/// Returns at once when graph.P is zero. Per-source state is reset before each sweep, so
		/// the maps created here serve every source. centrality is only added to, so the caller
		/// sets its starting values.
		/// </summary>
		public static void X(ZaldaniaGraph graph, nQ nodes, nQ edges, nT centrality, bool directed) {
			if((graph.P) == (0)) {
				return;
			}
			int nodeCount = graph.e;
			ny pathCounts = gU.p(new double[nodeCount]);
			ny distances = gU.o(new int[nodeCount]);
			ny predecessors = gU.T(new nx[nodeCount]);
			nT edgeValues = gU.l(new double[graph.P]);
			ny dependencies = gU.p(new double[nodeCount]);
			Qi sourceCursor = nodes.B();
			while(sourceCursor.u) {
				nD source = (nD)sourceCursor.m();
				nx stack = new nx();
				Qi edgeCursor = edges.B();
				while(edgeCursor.u) {
					edgeValues.Q(edgeCursor.m(), 0.0d);
				}
				Qi nodeCursor = nodes.B();
				while(nodeCursor.u) {
					nD node = (nD)nodeCursor.m();
					predecessors.n(node, new nx());
					dependencies.Q(node, 0.0d);
					// Distance -1 marks a node not yet reached; the source starts with one path of
					// length 0.
					if(node == source) {
						pathCounts.Q(node, 1.0d);
						distances.J(node, 0);
					}
					else {
						pathCounts.Q(node, 0.0d);
						distances.J(node, -1);
					}
				}
				QE queue = new QE(nodeCount);
				queue.p(source);
				while(!queue.b()) {
					nD current = (nD)queue.l();
					// The backward pass pops this stack, so a node's dependency must be complete
					// before it is spread. That holds when nodes enter in nondecreasing distance.
					stack.Add(current);
					for(LZ edge = current.v; edge != null; edge = edge.K) {
						nD target = edge.w;
						// The first discovery fixes a node's distance. A later edge from a node
						// one step closer only adds paths and never changes the distance.
						if(distances.J(target) < 0) {
							queue.p(target);
							distances.J(target, distances.J(current) + 1);
						}
						if(distances.J(target) == distances.J(current) + 1) {
							// An overflowing sum becomes positive infinity, which is the only way
							// it can exceed double.MaxValue, so this throws instead of storing
							// infinity.
							if(pathCounts.Q(target) + pathCounts.Q(current) > double.MaxValue) {
								object[] message = new object[5];
								message[0] = "Number of Paths between ";
								message[1] = source;
								message[2] = " and ";
								message[3] = target;
								message[4] = " overflows double";
								throw new ArithmeticException(LDM.P(message, '˶', 750));
							}
							// The target inherits the current node's path count and records the
							// edge as a predecessor. In a diamond s-a-t, s-b-t, t ends with 2
							// paths.
							pathCounts.Q(target, pathCounts.Q(target) + pathCounts.Q(current));
							nx targetPredecessors = (nx)predecessors.n(target);
							targetPredecessors.Add(edge);
							predecessors.n(target, targetPredecessors);
						}
					}
					if(!directed) {
						// Undirected mode also follows the chain at P, taking edge.b as the next
						// node, so each edge is usable in both directions.
						for(LZ edge = current.P; edge != null; edge = edge.n) {
							nD neighbor = edge.b;
							if(distances.J(neighbor) < 0) {
								queue.p(neighbor);
								distances.J(neighbor, distances.J(current) + 1);
							}
							if(distances.J(neighbor) == distances.J(current) + 1) {
								if(pathCounts.Q(neighbor) + pathCounts.Q(current) > double.MaxValue) {
									object[] message = new object[5];
									message[0] = "Number of Paths between ";
									message[1] = source;
									message[2] = " and ";
									message[3] = neighbor;
									message[4] = " overflows double";
									throw new ArithmeticException(LDM.P(message, 'x', 96));
								}
								pathCounts.Q(neighbor, pathCounts.Q(neighbor) + pathCounts.Q(current));
								nx neighborPredecessors = (nx)predecessors.n(neighbor);
								neighborPredecessors.Add(edge);
								predecessors.n(neighbor, neighborPredecessors);
							}
						}
					}
				}
				while(!stack.get_Empty()) {
					nD node = (nD)stack.Remove(stack.get_Count() - 1);
					nx nodePredecessors = (nx)predecessors.n(node);
					int index = nodePredecessors.get_Count() - 1;
					while(index >= 0) {
						LZ edge = (LZ)nodePredecessors.x(index);
						nD opposite = edge.nL(node);
						// Opposite gains pathCounts(opposite)/pathCounts(node) times (1 +
						// dependency(node)). In the diamond, t passes 1*(0+1)/2 = 0.5 to a and to
						// b, then a passes 1*(0.5+1)/1 = 1.5 to s.
						dependencies.Q(opposite, dependencies.Q(opposite) + ((pathCounts.Q(opposite))*(dependencies.Q(node) + (1.0d))) / (pathCounts.Q(node)));
						// The same share goes onto the edge and is summed into centrality across
						// all sources. In the diamond, the edge from s to a receives 1.5 from
						// source s.
						edgeValues.Q(edge, ((pathCounts.Q(opposite))*(dependencies.Q(node) + (1.0d))) / (pathCounts.Q(node)));
						centrality.Q(edge, centrality.Q(edge) + (edgeValues.Q(edge)));
						index--;
					}
				}
			}
			graph.RS(pathCounts);
			graph.RS(predecessors);
			graph.RS(distances);
			graph.RY(edgeValues);
			graph.RS(dependencies);
		}
		/// <summary>
		/// Returns at once when graph.P is zero. The source is marked settled from the start, so no
		/// edge can lower its distance or add predecessors to it.
		/// </summary>
		protected internal static void T(ZaldaniaGraph graph, nQ nodes, nQ edges, nT centrality, bool directed, Lc edgeWeights) {
			if((graph.P) == (0)) {
				return;
			}
			// In the source's own edge loops, a weight within 0.01 of the current tentative
			// distance keeps the earlier predecessors and adds this edge too.
			const double epsilon = 0.01d;
			int nodeCount = graph.y;
			ny pathCounts = gU.p(new double[nodeCount]);
			ny distances = gU.p(new double[nodeCount]);
			ny predecessors = gU.T(new nx[nodeCount]);
			ny auxiliaryValues = gU.p(new double[nodeCount]);
			ny tentativeDistances = gU.p(new double[nodeCount]);
			ny settled = gU.V(new bool[nodeCount]);
			ny dependencies = gU.p(new double[nodeCount]);
			nT edgeValues = gU.l(new double[graph.P]);
			vj queue = new vj(graph);
			Qi sourceCursor = nodes.B();
			while(sourceCursor.u) {
				nD source = (nD)sourceCursor.m();
				nx stack = new nx();
				Qi edgeCursor = edges.B();
				while(edgeCursor.u) {
					edgeValues.Q(edgeCursor.m(), 0.0d);
				}
				Qi nodeCursor = nodes.B();
				while(nodeCursor.u) {
					nD node = (nD)nodeCursor.m();
					predecessors.n(node, new nx());
					auxiliaryValues.Q(node, 0.0d);
					dependencies.Q(node, 0.0d);
					if(node == source) {
						pathCounts.Q(node, 1.0d);
						distances.Q(node, 0.0d);
						settled.L(node, true);
					}
					else {
						pathCounts.Q(node, 0.0d);
						settled.L(node, false);
						// Unreached nodes start at double.MaxValue, so any finite edge weight from
						// the source is smaller.
						distances.Q(node, double.MaxValue);
						tentativeDistances.Q(node, double.MaxValue);
					}
				}
				queue.Bu();
				for(LZ edge = source.v; edge != null; edge = edge.K) {
					nD target = edge.w;
					// An infinite weight on an edge at the source throws before it can enter the
					// tentative distances.
					if(edgeWeights.Q(edge) == double.PositiveInfinity) {
						object[] message = new object[5];
						message[0] = "Edge weight between ";
						message[1] = source;
						message[2] = " and ";
						message[3] = target;
						message[4] = " overflows double";
						throw new ArithmeticException(LDM.P(message, '¥', 189));
					}
					double oldDistance = tentativeDistances.Q(target);
					// A weight at least epsilon larger than the known distance skips the edge. One
					// at least epsilon smaller replaces the distance and clears the earlier
					// predecessors. Otherwise the edge joins them: with a tentative 3.0, weight
					// 3.005 joins and weight 2.0 replaces.
					if(Math.Abs(edgeWeights.Q(edge) - oldDistance) >= epsilon) {
						if(edgeWeights.Q(edge) > oldDistance) {
							continue;
						}
						tentativeDistances.Q(target, edgeWeights.Q(edge));
						((nx)predecessors.n(target)).Clear();
					}
					if(queue.GK(target)) {
						queue.C(target, tentativeDistances.Q(target));
					}
					else {
						queue.rK(target, tentativeDistances.Q(target));
					}
					nx targetPredecessors = (nx)predecessors.n(target);
					targetPredecessors.Add(edge);
					predecessors.n(target, targetPredecessors);
				}
				if(!directed) {
					for(LZ edge = source.P; edge != null; edge = edge.n) {
						nD neighbor = edge.b;
						double oldDistance = tentativeDistances.Q(neighbor);
						if(Math.Abs(edgeWeights.Q(edge) - oldDistance) >= epsilon) {
							if(edgeWeights.Q(edge) > oldDistance) {
								continue;
							}
							tentativeDistances.Q(neighbor, edgeWeights.Q(edge));
							((nx)predecessors.n(neighbor)).Clear();
						}
						if(queue.GK(neighbor)) {
							queue.C(neighbor, tentativeDistances.Q(neighbor));
						}
						else {
							queue.rK(neighbor, tentativeDistances.Q(neighbor));
						}
						nx neighborPredecessors = (nx)predecessors.n(neighbor);
						neighborPredecessors.Add(edge);
						predecessors.n(neighbor, neighborPredecessors);
					}
				}
				// The source goes onto the stack ahead of every node taken from the queue, so the
				// backward pass reaches it last.
				stack.Add(source);
				while(!queue.p) {
					nD current = queue.Bv();
					stack.Add(current);
					// Leaving the queue fixes a node's distance and marks it settled. This is only
					// correct when nodes leave in nondecreasing tentative distance.
					distances.Q(current, tentativeDistances.Q(current));
					settled.L(current, true);
					nx currentPredecessors = (nx)predecessors.n(current);
					// The path count is summed from the predecessors at settle time, when each of
					// them is already settled and counted, rather than pushed forward as in X.
					for(int index = currentPredecessors.get_Count() - 1; index >= 0; index--) {
						pathCounts.Q(current, pathCounts.Q(current) + pathCounts.Q(((LZ)currentPredecessors.x(index)).nL(current)));
					}
					// Infinity here means the sum overflowed, so it throws.
					if(pathCounts.Q(current) == double.PositiveInfinity) {
						object[] message = new object[5];
						message[0] = "Number of Paths between ";
						message[1] = source;
						message[2] = " and ";
						message[3] = current;
						message[4] = " overflows double";
						throw new ArithmeticException(LDM.P(message, 'ŀ', 344));
					}
					for(LZ edge = current.v; edge != null; edge = edge.K) {
						nD target = edge.w;
						// Settled nodes are final and are skipped, so edges back toward them never
						// add predecessors.
						if(settled.L(target)) {
							continue;
						}
						double distance = distances.Q(current) + edgeWeights.Q(edge);
						double known = tentativeDistances.Q(target);
						if(distance == double.PositiveInfinity) {
							object[] message = new object[5];
							message[0] = "Distance between ";
							message[1] = source;
							message[2] = " and ";
							message[3] = current;
							message[4] = " overflows double";
							throw new ArithmeticException(LDM.P(message, 'Ħ', 318));
						}
						// The first branch keeps the distance and adds the edge as one more
						// predecessor. The second branch, for a strictly shorter distance, updates
						// the queue entry and makes this edge the only predecessor.
						if(vE.oU.K(distance - known, '͋', 782) < epsilon) {
							nx targetPredecessors = (nx)predecessors.n(target);
							targetPredecessors.Add(edge);
							predecessors.n(target, targetPredecessors);
						}
						else if(distance < known) {
							tentativeDistances.Q(target, distance);
							if(queue.GK(target)) {
								queue.C(target, tentativeDistances.Q(target));
							}
							else {
								queue.rK(target, tentativeDistances.Q(target));
							}
							nx targetPredecessors = (nx)predecessors.n(target);
							targetPredecessors.Clear();
							targetPredecessors.Add(edge);
							predecessors.n(target, targetPredecessors);
						}
					}
					if(!directed) {
						for(LZ edge = current.P; edge != null; edge = edge.n) {
							nD neighbor = edge.b;
							if(settled.L(neighbor)) {
								continue;
							}
							double distance = distances.Q(current) + edgeWeights.Q(edge);
							double known = tentativeDistances.Q(neighbor);
							if(distance == double.PositiveInfinity) {
								object[] message = new object[5];
								message[0] = "Distance between ";
								message[1] = source;
								message[2] = " and ";
								message[3] = current;
								message[4] = " overflows double";
								throw new ArithmeticException(LDM.P(message, 'Ø', 192));
							}
							if(vE.oU.K(distance - known, 'Œ', 279) < epsilon) {
								nx neighborPredecessors = (nx)predecessors.n(neighbor);
								neighborPredecessors.Add(edge);
								predecessors.n(neighbor, neighborPredecessors);
							}
							else if(distance < known) {
								tentativeDistances.Q(neighbor, distance);
								if(queue.GK(neighbor)) {
									queue.C(neighbor, tentativeDistances.Q(neighbor));
								}
								else {
									queue.rK(neighbor, tentativeDistances.Q(neighbor));
								}
								nx neighborPredecessors = (nx)predecessors.n(neighbor);
								neighborPredecessors.Clear();
								neighborPredecessors.Add(edge);
								predecessors.n(neighbor, neighborPredecessors);
							}
						}
					}
				}
				// Backward pass as in X; the stack order puts the last settled nodes first.
				while(!stack.get_Empty()) {
					nD node = (nD)stack.Remove(stack.get_Count() - 1);
					nx nodePredecessors = (nx)predecessors.n(node);
					int index = nodePredecessors.get_Count() - 1;
					while(index >= 0) {
						LZ edge = (LZ)nodePredecessors.x(index);
						nD opposite = edge.nL(node);
						dependencies.Q(opposite, dependencies.Q(opposite) + ((pathCounts.Q(opposite))*(dependencies.Q(node) + (1.0d))) / (pathCounts.Q(node)));
						edgeValues.Q(edge, ((pathCounts.Q(opposite))*(dependencies.Q(node) + (1.0d))) / (pathCounts.Q(node)));
						centrality.Q(edge, centrality.Q(edge) + (edgeValues.Q(edge)));
						index--;
					}
				}
			}
			graph.RS(pathCounts);
			graph.RS(auxiliaryValues);
			graph.RS(predecessors);
			graph.RS(tentativeDistances);
			graph.RS(distances);
			graph.RS(settled);
			graph.RY(edgeValues);
			graph.RS(dependencies);
		}
	}
}
