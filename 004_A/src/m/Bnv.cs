/*
 * Computes a minimum-cost flow by capacity scaling. g shifts lower bounds into node excesses,
 * saturates and records each negative-cost edge, and collects two artificial edges per node other
 * than network.R, priced at maxCost. Each phase, with delta falling from a power of two to 1,
 * fills or empties edges whose reduced cost has the wrong sign, then pushes flow from nodes with
 * excess at least delta along paths found by FindDeficitNode, which also adjusts the shared
 * potentials. Afterwards g converts recorded edges back, fails if artificial edges carry flow,
 * adds lower bounds back, fills flowMap and dualMap and returns the cost.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace M {
	internal sealed partial class Bnv {
		private Graph network;
		private int[] lowerBounds, capacities, costs, supplies;
		private int[] distances, potentials, flow, visited;
		private int edgeCount, nodeCount, auxiliary, visitedCount;
		private Statistics statistics;
		private bool checkOptimality, useHeuristic;
		private Heap heap;
		private HeapItem[] heapItems;

		public Bnv() {
			statistics = new Statistics();
			checkOptimality = false;
			useHeuristic = true;
		}

		private sealed class Statistics {
			private String time;
			private BO timer;
			internal int Scalings, Augmentations, ExtractMins;

			internal Statistics() {
				timer = new BO();
			}

			public void Start() {
				Scalings = 0;
				Augmentations = 0;
				ExtractMins = 0;
				time = "0";
				timer.m();
				timer.T();
			}

			public override String ToString() {
				return "\nMinCostFlow-Statistics:\n   Time: " + time
						 + "\n   Scalings: " + Scalings
						 + "\n   Augmentations : " + Augmentations
						 + "\n   ExtractMins: " + ExtractMins;
			}

			public void Stop() {
				time = timer.ToString();
			}
		}

		public String a() {
			return statistics.ToString();
		}

		/**
		 * Sets whether or not the algorithm should calculate, whether an optimal
		 * solution exists.
		 * 
		 * If the solution is requested, the algorithm will throw an exception during
		 * calculation, if no optimal solution exists.
		 */
		public void a(bool value) {
			checkOptimality = value;
		}

		/**
		 * Sets whether or not the algorithm should use a heuristic approach to find a
		 * faster solution (default is true).
		 */
		public void a(KM value) {
			useHeuristic = false;
		}

		/// <summary>
		/// Throws when flow remains on an artificial edge or, with checkOptimality set, when G
		/// returns false; the returned cost uses the original costs and includes lower-bound flow.
		/// </summary>
		public int g(Graph graph, Bx lowerBoundMap, Bx capacityMap, Bx costMap, Bx supplyMap, ra flowMap, rS dualMap) {
			statistics.Start();
			W(graph, lowerBoundMap, capacityMap, costMap, supplyMap);

			Bz edge;
			int edgeIndex, maxCost = 0, maxCapacity = 0, absCost;
			rB edgeCursor = network.Me();
			while (edgeCursor.I) {
				edge = edgeCursor.x;
				edgeIndex = edge.x;
				absCost = HB.D(costs[edgeIndex], '\u0172', 310);
				if (absCost > maxCost) {
					maxCost = absCost;
				}
				if (capacities[edgeIndex] > maxCapacity) {
					maxCapacity = capacities[edgeIndex];
				}
				edgeCursor.X();
			}

			// Guards maxCost * nodeCount: with 1000 nodes the limit is 2147483, so a maxCost of
			// 3000000 throws; a nodeCount of zero throws DivideByZeroException here.
			if (int.MaxValue / nodeCount < maxCost) {
				throw new Exception("Internal error: maxPathCost overflow!");
			}
			maxCost *= nodeCount;
			// Largest absCost 7 with 5 nodes gives 35; a zero result becomes 1 so artificial edges
			// still cost something.
			if (maxCost == 0)
				maxCost = 1;

			rK artificialEdges = new rK();
			rF root = network.R;
			rG nodeCursor = network.Mg();
			while (nodeCursor.I) {
				rF node = nodeCursor.a;
				if (node != root) {
					artificialEdges.Add(network.W(node, root));
					artificialEdges.Add(network.W(root, node));
				}
				nodeCursor.X();
			}

			edgeCount = network.r;
			potentials = new int[nodeCount];
			flow = new int[edgeCount];
			int[] excess = new int[nodeCount];
			Bz[] predecessors = new Bz[nodeCount];
			int[] bounds = new int[edgeCount];
			int[] edgeCosts = new int[edgeCount];
			int[] residual = new int[edgeCount];

			rG supplyCursor = network.Mg();
			while (supplyCursor.I) {
				int nodeIndex = supplyCursor.a.a;
				int nodeSupply = supplies[nodeIndex];
				// The value stored as absSupply also raises maxCapacity, so the starting delta
				// reflects supplies as well as capacities.
				int absSupply = HB.D(nodeSupply, '\u0004', 64);
				if (absSupply > maxCapacity) {
					maxCapacity = absSupply;
				}
				excess[nodeIndex] = nodeSupply;
				supplyCursor.X();
			}

			rB artificialCursor = artificialEdges.m();
			while (artificialCursor.I) {
				edge = artificialCursor.x;
				edgeIndex = edge.x;
				// int.MaxValue in bounds marks an artificial edge; ordinary edges are still 0
				// here, which is how the next loop tells them apart.
				bounds[edgeIndex] = int.MaxValue;
				edgeCosts[edgeIndex] = maxCost;
				residual[edgeIndex] = int.MaxValue;
				artificialCursor.X();
			}

			rK reversedEdges = new rK();
			edgeCursor = network.Me();
			while (edgeCursor.I) {
				edge = edgeCursor.x;
				edgeIndex = edge.x;
				int sourceIndex = edge.R.a, targetIndex = edge.m.a;
				if (bounds[edgeIndex] != int.MaxValue) {
					bounds[edgeIndex] = capacities[edgeIndex];
					edgeCosts[edgeIndex] = costs[edgeIndex];
					int lowerBound = lowerBounds[edgeIndex];
					// A lower bound is sent up front: lower bound 2 on capacity 5 leaves bounds 3,
					// source excess down 2 and target excess up 2.
					if (lowerBound != 0) {
						excess[sourceIndex] -= lowerBound;
						excess[targetIndex] += lowerBound;
						bounds[edgeIndex] -= lowerBound;
					}
					residual[edgeIndex] = bounds[edgeIndex];
					// A negative-cost edge is treated as full: its whole bound moves between the
					// excesses, its cost turns positive, and it is recorded for conversion after
					// scaling.
					if (edgeCosts[edgeIndex] < 0) {
						reversedEdges.Add(edge);
						excess[sourceIndex] -= bounds[edgeIndex];
						excess[targetIndex] += bounds[edgeIndex];
						edgeCosts[edgeIndex] = -edgeCosts[edgeIndex];
						network.K(edge);
					}
				}
				edgeCursor.X();
			}

			int delta = 1;
			// Delta starts at the smallest power of two above maxCapacity * edgeCount / nodeCount
			// squared: 100 * 20 / 25 = 80 gives 128; a result of 0 gives 1.
			maxCapacity = maxCapacity * edgeCount / (nodeCount * nodeCount);
			while (maxCapacity >= delta) {
				delta *= 2;
			}

			while (delta > 0) {
				++statistics.Scalings;

				// Before augmenting, edges with negative reduced cost and residual at least delta
				// are filled to bounds, and edges with positive reduced cost and flow at least
				// delta are emptied, with the change moved into excess.
				edgeCursor = network.Me();
				while (edgeCursor.I) {
					edge = edgeCursor.x;
					edgeIndex = edge.x;
					int sourceIndex = edge.R.a, targetIndex = edge.m.a;
					int reducedCost = edgeCosts[edgeIndex] + potentials[sourceIndex] - potentials[targetIndex];

					if (residual[edgeIndex] >= delta && reducedCost < 0) {
						excess[targetIndex] += residual[edgeIndex];
						excess[sourceIndex] -= residual[edgeIndex];
						flow[edgeIndex] = bounds[edgeIndex];
						residual[edgeIndex] = 0;
					} else if (flow[edgeIndex] >= delta && reducedCost > 0) {
						excess[sourceIndex] += flow[edgeIndex];
						excess[targetIndex] -= flow[edgeIndex];
						flow[edgeIndex] = 0;
						residual[edgeIndex] = bounds[edgeIndex];
					}
					edgeCursor.X();
				}

				nodeCursor = network.Mg();
				while (nodeCursor.I) {
					rF start = nodeCursor.a;
					int startIndex = start.a;
					// Each pass sends the smallest of the start's excess, the path bottleneck and
					// the end's deficit.
					while (excess[startIndex] >= delta) {
						++statistics.Augmentations;

						rF end = FindDeficitNode(start, delta, edgeCosts, residual, flow, excess, predecessors);
						// No node with deficit at least delta is reachable, so this node keeps its
						// excess for a smaller phase.
						if (end == null) {
							break;
						}
						int endIndex = end.a;
						int amount = excess[startIndex];

						rF node = end;
						while (node != start) {
							edge = predecessors[node.a];
							edgeIndex = edge.x;
							int available;
							// When node is not edge.m, FindDeficitNode stepped against the edge,
							// so only its flow can be undone; otherwise its residual limits the
							// amount.
							if (node != edge.m) {
								available = flow[edgeIndex];
								node = edge.m;
							} else {
								available = residual[edgeIndex];
								node = edge.R;
							}
							if (available < amount) {
								amount = available;
							}
						}
						// Excess 5, bottleneck 4 and end excess -3 send 3.
						if (amount > -excess[endIndex]) {
							amount = -excess[endIndex];
						}

						node = end;
						while (node != start) {
							edge = predecessors[node.a];
							edgeIndex = edge.x;
							if (node != edge.m) {
								flow[edgeIndex] -= amount;
								residual[edgeIndex] += amount;
								node = edge.m;
							} else {
								flow[edgeIndex] += amount;
								residual[edgeIndex] -= amount;
								node = edge.R;
							}
						}

						excess[startIndex] -= amount;
						excess[endIndex] += amount;
					}
					nodeCursor.X();
				}
				delta /= 2;
			} // while: G-Scaling

			rB reversedCursor = reversedEdges.m();
			while (reversedCursor.I) {
				edge = reversedCursor.x;
				edgeIndex = edge.x;
				// Bounds 3 with scaled flow 1 yields flow 2 on the recorded edge.
				flow[edgeIndex] = bounds[edgeIndex] - flow[edgeIndex];
				network.K(edge);
				reversedCursor.X();
			}

			bool feasible = true;
			artificialCursor = artificialEdges.m();
			while (artificialCursor.I) {
				edge = artificialCursor.x;
				if (flow[edge.x] != 0) {
					feasible = false;
					break;
				}
				artificialCursor.X();
			}

			// network.V is called on every artificial edge before the feasibility exception, so it
			// happens on both outcomes.
			artificialCursor = artificialEdges.m();
			while (artificialCursor.I) {
				edge = artificialCursor.x;
				network.V(edge);
				artificialCursor.X();
			}

			if (!feasible) {
				throw new Exception("Internal error: no feasible flow found!");
			}

			int totalCost = 0;
			edgeCursor = network.Me();
			while (edgeCursor.I) {
				edge = edgeCursor.x;
				edgeIndex = edge.x;
				// Lower bounds are added back before pricing, and costs rather than edgeCosts are
				// used, so negative costs count with their sign.
				flow[edgeIndex] += lowerBounds[edgeIndex];
				totalCost += flow[edgeIndex] * costs[edgeIndex];
				flowMap.D(edge, flow[edgeIndex]);
				edgeCursor.X();
			}

			// Duals are shifted so the smallest is 0: potentials -4, 0, 3 are written as 0, 4, 7.
			int minPotential = int.MaxValue;
			for (int i = 0; i < nodeCount; i++) {
				if (potentials[i] < minPotential) {
					minPotential = potentials[i];
				}
			}

			if (dualMap != null) {
				nodeCursor = network.Mg();
				while (nodeCursor.I) {
					rF node = nodeCursor.a;
					dualMap.D(node, potentials[node.a] - minPotential);
					nodeCursor.X();
				}
			}

			if (checkOptimality) {
				int[] marks = new int[nodeCount];
				for (int i = 0; i < nodeCount; i++) {
					// Each still unmarked node is passed to G with the shared marks array; a false
					// result throws.
					if (marks[i] == 0 && !G(i, marks)) {
						throw new Exception("Internal error: negative cost cycle found!");
					}
				}
			}

			statistics.Stop();
			return totalCost;
		}

		public int W(Graph graph, Bx capacityMap, Bx costMap, Bx supplyMap, ra flowMap, rS dualMap) {
			ra lowerBoundMap = graph.MN();
			return g(graph, (Bx)lowerBoundMap, capacityMap, costMap, supplyMap, flowMap, dualMap);
		}

		public int g(Graph graph, rF source, rF sink, Bx capacityMap, Bx costMap, ra flowMap, rS dualMap) {
			int flowValue = IG.l(graph, source, sink, capacityMap, flowMap);
			rS supplyMap = graph.Mr();
			supplyMap.D(source, flowValue);
			supplyMap.D(sink, -flowValue);
			return W(graph, capacityMap, costMap, (Bx)supplyMap, flowMap, dualMap);
		}

		/*
		 * Find the next node with a deficit of at least the given scaling value.
		 * (see Ahuja, Magnanti, Orlin: Network Flows, p.316) This algorithm is an
		 * adaptation of a shortest path algorithm, implemented with a heap-structure.
		 */
		private rF FindDeficitNode(rF start, int delta, int[] edgeCosts, int[] residual, int[] edgeFlow, int[] excess, Bz[] predecessors) {
			// Needs distances, visited and heapItems with an entry per node and a heap large
			// enough for all nodes; int.MaxValue in distances means unreached.
			for (int i = 0; i < nodeCount; i++) {
				distances[i] = int.MaxValue;
			}

			rF target = null;
			int startIndex = start.a;
			distances[startIndex] = 0;
			heap.Clear();
			heap.Insert(0, heapItems[startIndex]);
			visitedCount = 0;

			while (!heap.IsEmpty()) {
				++statistics.ExtractMins;
				HeapItem item = heap.Min();
				heap.Remove(item);
				rF node = item.Node;
				int nodeIndex = item.Index;
				visited[visitedCount++] = nodeIndex;
				// The search stops at the first popped node whose deficit reaches delta, so only
				// nodes popped so far get new potentials.
				if (excess[nodeIndex] <= -delta) {
					target = node;
					break;
				}
				int distance = distances[nodeIndex] + potentials[nodeIndex];

				for (Bz edge = node.l; edge != null; edge = edge.p) {
					int edgeIndex = edge.x;
					if (residual[edgeIndex] >= delta) {
						int neighborIndex = edge.m.a;
						// Distances use reduced costs: distance 0, potential 0 here and 1 at the
						// neighbour with edge cost 4 gives 0 + 0 - 1 + 4 = 3.
						int newDistance = distance - potentials[neighborIndex] + edgeCosts[edgeIndex];
						if (newDistance < distances[neighborIndex]) {
							if (distances[neighborIndex] != int.MaxValue) {
								heap.DecreaseKey(heapItems[neighborIndex], newDistance);
							} else {
								heap.Insert(newDistance, heapItems[neighborIndex]);
							}
							distances[neighborIndex] = newDistance;
							predecessors[neighborIndex] = edge;
						}
					}
				}

				// This list is walked against the edges: a step needs flow at least delta and
				// costs the negated edge cost.
				for (Bz edge = node.m; edge != null; edge = edge.u) {
					int edgeIndex = edge.x;
					if (edgeFlow[edgeIndex] >= delta) {
						int neighborIndex = edge.R.a;
						int newDistance = distance - potentials[neighborIndex] - edgeCosts[edgeIndex];
						if (newDistance < distances[neighborIndex]) {
							if (distances[neighborIndex] != int.MaxValue) {
								heap.DecreaseKey(heapItems[neighborIndex], newDistance);
							} else {
								heap.Insert(newDistance, heapItems[neighborIndex]);
							}
							distances[neighborIndex] = newDistance;
							predecessors[neighborIndex] = edge;
						}
					}
				}
			}

			if (target != null) {
				int targetDistance = distances[target.a];
				for (int i = visitedCount - 1; i >= 0; i--) {
					int visitedIndex = visited[i];
					// A popped node's potential changes by its distance minus the target's:
					// distance 2 with target distance 5 lowers it by 3, and the target itself is
					// unchanged.
					potentials[visitedIndex] += distances[visitedIndex] - targetDistance;
				}
			}
			return target;
		}
	}
}
