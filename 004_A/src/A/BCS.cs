/*
 * Computes a minimum-cost flow by capacity scaling with successive shortest paths. The main solver
 * loads the maps into arrays through Initialize, links every node to the root with a pair of
 * costly unbounded artificial edges so any supply can be routed, and folds lower bounds and
 * negative-cost edges into node excesses. It then halves a scaling step delta down to zero: each
 * phase first fixes edges whose reduced cost has the wrong sign, then augments along paths found
 * by ShortestPath. Afterwards it undoes those transformations, rejects any flow that still uses an
 * artificial edge, writes flows and normalized potentials, and can verify the result with
 * HasNoNegativeCycle. The distance, potential and flow fields are shared instance state, so one
 * instance cannot run two solves at the same time.
 */
namespace A {
	using zaldaNia.jalsaTro.Algorithms;
	using A;
	using System;
	internal class BCS {
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private int[] lowerCapacity;
		private int[] upperCapacity;
		private int[] cost;
		private int[] supply;
		/// <summary>
		/// Scratch per-node distances, reset at the start of both ShortestPath and
		/// HasNoNegativeCycle.
		/// </summary>
		private int[] distance;
		/// <summary>
		/// Node potentials that keep reduced costs nonnegative on delta-residual edges; they
		/// accumulate over all phases of one solve and are recreated at its start.
		/// </summary>
		private int[] potential;
		/// <summary>
		/// Flow per edge index, held as a field so HasNoNegativeCycle can read the final flows,
		/// lower bounds included.
		/// </summary>
		private int[] flow;
		private int edgeCount;
		private int nodeCount;
		/// <summary>
		/// One plus the sum of positive supplies; Initialize uses it in place of an int.MaxValue
		/// upper capacity.
		/// </summary>
		private int infiniteCapacity;
		private BCS.Statistics statistics;
		private bool checkResult;
		private KMC queue;
		private bool useDefaultQueue;
		public BCS() {
			statistics = new BCS.Statistics();
			checkResult = false;
			useDefaultQueue = true;
		}
		public virtual string S() {
			return statistics.ToString();
		}
		public virtual void S(bool check) {
			checkResult = check;
		}
		/// <summary>
		/// Once a queue is given, Initialize stops creating a fresh QJC on each solve and this
		/// queue is reused.
		/// </summary>
		public virtual void S(KMC priorityQueue) {
			useDefaultQueue = false;
			queue = priorityQueue;
		}
		/// <summary>
		/// Returns the total cost under the caller's costs, with flows including lower bounds.
		/// Throws when the cost bound would overflow, when an artificial edge carries flow, or,
		/// with checking on, when a negative residual cycle remains.
		/// </summary>
		public virtual int S(zaldaNia.jalsaTro.Algorithms.Graph graph, OBE lowerCapacityMap, OBE upperCapacityMap, OBE costMap, OBE supplyMap, XBE flowMap, IEE dualMap) {
			statistics.Reset();
			Initialize(graph, lowerCapacityMap, upperCapacityMap, costMap, supplyMap);
			int maxCost = 0;
			int maxCapacity = 0;
			YBE ec = this.graph.ZS();
			while (ec.O) {
				ABE edge = ec.PE;
				int index = edge.U;
				int absCost = System.Math.Abs(cost[index]);
				if (absCost > maxCost) maxCost = absCost;
				if (upperCapacity[index] > maxCapacity) maxCapacity = upperCapacity[index];
				ec.G();
			}
			// Keeps maxCost * nodeCount within int range. With a largest absolute cost of 5 and 4
			// nodes, maxCost becomes 20, which is more than any path of fewer than 4 real edges
			// can cost.
			if (int.MaxValue / nodeCount < maxCost) throw new System.Exception("MinCostFlow Error: maxPathCost overflow!");
			maxCost *= nodeCount;
			// When all costs are zero, artificial edges still cost 1, so they stay dearer than
			// real edges.
			if (maxCost == 0) maxCost = 1;
			// For each node except the root, the results for node-to-root and root-to-node are
			// collected here as the artificial edges.
			UBE artificialEdges = new UBE();
			KSE root = this.graph.TS;
			REE nc = this.graph.IS();
			while (nc.O) {
				KSE node = nc.RE;
				if (node != root) {
					artificialEdges.M(this.graph.ZE(node, root));
					artificialEdges.M(this.graph.ZE(root, node));
				}
				nc.G();
			}
			// The count is read again so that the arrays below are large enough for the artificial
			// edges' indices as well.
			edgeCount = this.graph.SS;
			potential = new int[nodeCount];
			flow = new int[edgeCount];
			int[] excess = new int[nodeCount];
			ABE[] predecessor = new ABE[nodeCount];
			int[] capacity = new int[edgeCount];
			int[] edgeCost = new int[edgeCount];
			int[] residual = new int[edgeCount];
			// Supplies become the starting excess, and a large supply can raise maxCapacity, which
			// sets the first delta.
			REE sc = this.graph.IS();
			while (sc.O) {
				int nodeIndex = sc.RE.U;
				int nodeSupply = supply[nodeIndex];
				int absSupply = System.Math.Abs(nodeSupply);
				if (absSupply > maxCapacity) maxCapacity = absSupply;
				excess[nodeIndex] = nodeSupply;
				sc.G();
			}
			// Artificial edges are marked with int.MaxValue capacity. The test below relies on
			// this to skip them, which works because Initialize replaced every int.MaxValue upper
			// capacity on a real edge with infiniteCapacity.
			YBE ac = artificialEdges.DS();
			while (ac.O) {
				int index = ac.PE.U;
				capacity[index] = int.MaxValue;
				edgeCost[index] = maxCost;
				residual[index] = int.MaxValue;
				ac.G();
			}
			UBE reversedEdges = new UBE();
			YBE rc = this.graph.ZS();
			while (rc.O) {
				ABE edge = rc.PE;
				int index = edge.U;
				int source = edge.O.U;
				int target = edge.G.U;
				if (capacity[index] != int.MaxValue) {
					capacity[index] = upperCapacity[index];
					edgeCost[index] = cost[index];
					// The lower bound is sent up front. For example, lower 2 and upper 5 give
					// capacity 3, source excess -2 and target excess +2.
					int lower = lowerCapacity[index];
					if (lower != 0) {
						excess[source] -= lower;
						excess[target] += lower;
						capacity[index] -= lower;
					}
					residual[index] = capacity[index];
					// A negative-cost edge is treated as saturated: its whole capacity moves from
					// source excess to target excess, its cost is negated, and it is recorded so
					// its flow can be complemented later.
					if (edgeCost[index] < 0) {
						reversedEdges.M(edge);
						excess[source] -= capacity[index];
						excess[target] += capacity[index];
						edgeCost[index] = -edgeCost[index];
						this.graph.UE(edge);
					}
				}
				rc.G();
			}
			int delta = 1;
			// Starting delta is the smallest power of two above the scaled bound. For example,
			// maxCapacity 10, 12 edges and 4 nodes give 10*12/16 = 7, and delta doubles 1, 2, 4, 8
			// to 8.
			maxCapacity = maxCapacity * edgeCount / (nodeCount * nodeCount);
			while (maxCapacity >= delta) {
				delta *= 2;
			}
			QX handler = QX.EE(graph);
			while (delta > 0) {
				statistics.scalings++;
				// Restores the phase invariant: an edge with at least delta residual and negative
				// reduced cost is saturated, and one with at least delta flow and positive reduced
				// cost is emptied, with excesses adjusted to match.
				YBE scalingCursor = this.graph.ZS();
				while (scalingCursor.O) {
					ABE edge = scalingCursor.PE;
					int index = edge.U;
					int source = edge.O.U;
					int target = edge.G.U;
					int reduced = edgeCost[index] + potential[source] - potential[target];
					if (residual[index] >= delta && reduced < 0) {
						excess[target] += residual[index];
						excess[source] -= residual[index];
						flow[index] = capacity[index];
						residual[index] = 0;
					} else if (flow[index] >= delta && reduced > 0) {
						excess[source] += flow[index];
						excess[target] -= flow[index];
						flow[index] = 0;
						residual[index] = capacity[index];
					}
					scalingCursor.G();
				}
				// Each node keeps sending until its excess drops below delta or no node with a
				// deficit of at least delta can be reached.
				REE startCursor = this.graph.IS();
				while (startCursor.O) {
					KSE start = startCursor.RE;
					int startIndex = start.U;
					while (excess[startIndex] >= delta) {
						handler.O();
						statistics.augmentations++;
						KSE end = ShortestPath(start, delta, edgeCost, residual, flow, excess, predecessor);
						if (end == null) break;
						int endIndex = end.U;
						// The amount is the bottleneck along the path, capped by the end's
						// deficit. For example, excess 7, path capacities 9 and 4 and end excess
						// -3 give 3.
						int amount = excess[startIndex];
						KSE node = end;
						// Walks the predecessor edges back from end. Reaching a node as an edge's
						// target means the edge was used forward, limited by residual; otherwise
						// it was used backward, limited by flow.
						while (node != start) {
							ABE edge = predecessor[node.U];
							int index = edge.U;
							int available;
							if (node == edge.G) {
								available = residual[index];
								node = edge.O;
							} else {
								available = flow[index];
								node = edge.G;
							}
							if (available < amount) amount = available;
						}
						if (amount > -excess[endIndex]) amount = -excess[endIndex];
						node = end;
						while (node != start) {
							ABE edge = predecessor[node.U];
							int index = edge.U;
							if (node == edge.G) {
								flow[index] += amount;
								residual[index] -= amount;
								node = edge.O;
							} else {
								flow[index] -= amount;
								residual[index] += amount;
								node = edge.G;
							}
						}
						excess[startIndex] -= amount;
						excess[endIndex] += amount;
					}
					startCursor.G();
				}
				delta /= 2;
			}
			// Maps flow back onto the original direction of each negative-cost edge. For example,
			// capacity 5 and scaled flow 2 give 3.
			YBE rv = reversedEdges.DS();
			while (rv.O) {
				ABE edge = rv.PE;
				int index = edge.U;
				flow[index] = capacity[index] - flow[index];
				this.graph.UE(edge);
				rv.G();
			}
			bool feasible = true;
			YBE fc = artificialEdges.DS();
			while (fc.O) {
				ABE edge = fc.PE;
				if (flow[edge.U] != 0) {
					feasible = false;
				}
				fc.G();
			}
			YBE dc = artificialEdges.DS();
			while (dc.O) {
				ABE edge = dc.PE;
				this.graph.ME(edge);
				dc.G();
			}
			// Thrown only after the loop above has run, so that loop runs even when no feasible
			// flow exists.
			if (!feasible) throw new System.Exception("MinCostFlow Error: no feasible flow found!");
			int totalCost = 0;
			YBE tc = this.graph.ZS();
			while (tc.O) {
				ABE edge = tc.PE;
				int index = edge.U;
				// Lower bounds are added back, and the cost uses the caller's original signed
				// costs.
				flow[index] += lowerCapacity[index];
				totalCost += flow[index] * cost[index];
				flowMap.G(edge, flow[index]);
				tc.G();
			}
			// Duals are shifted so that the smallest is zero. For example, potentials -2, 0, 3 are
			// reported as 0, 2, 5.
			int minPotential = int.MaxValue;
			for (int i = 0; i < nodeCount; i++) {
				if (potential[i] < minPotential) minPotential = potential[i];
			}
			if (dualMap != null) {
				REE pc = this.graph.IS();
				while (pc.O) {
					KSE node = pc.RE;
					dualMap.G(node, potential[node.U] - minPotential);
					pc.G();
				}
			}
			if (checkResult) {
				// reached marks nodes already covered by a search, so each check starts only from
				// a node no earlier search reached.
				int[] reached = new int[nodeCount];
				for (int i = 0; i < nodeCount; i++) {
					if (reached[i] == 0) {
						if (!HasNoNegativeCycle(i, reached)) throw new System.Exception("MinCostFlow check Error: found negative cost cycle!");
					}
				}
			}
			statistics.Stop();
			return totalCost;
		}
		public virtual int S(zaldaNia.jalsaTro.Algorithms.Graph graph, OBE upperCapacityMap, OBE costMap, OBE supplyMap, XBE flowMap, IEE dualMap) {
			XBE lowerCapacityMap = graph.BC();
			int result = this.S(graph, lowerCapacityMap, upperCapacityMap, costMap, supplyMap, flowMap, dualMap);
			graph.SC(lowerCapacityMap);
			return result;
		}
		public virtual int S(zaldaNia.jalsaTro.Algorithms.Graph graph, KSE source, KSE sink, OBE upperCapacityMap, OBE costMap, XBE flowMap, IEE dualMap) {
			WSS maxFlow = new WSS();
			int flowValue = maxFlow.S(graph, source, sink, upperCapacityMap, flowMap);
			IEE supplyMap = graph.XS();
			supplyMap.G(source, flowValue);
			supplyMap.G(sink, -flowValue);
			int result = this.S(graph, upperCapacityMap, costMap, supplyMap, flowMap, dualMap);
			graph.EC(supplyMap);
			return result;
		}
		/// <summary>
		/// Copies the maps into arrays indexed by node and edge U and validates capacities. An
		/// int.MaxValue upper capacity becomes infiniteCapacity; for example, supplies 4, 3 and -7
		/// give 1 + 7 = 8.
		/// </summary>
		private void Initialize(zaldaNia.jalsaTro.Algorithms.Graph graph, OBE lowerCapacityMap, OBE upperCapacityMap, OBE costMap, OBE supplyMap) {
			this.graph = graph;
			edgeCount = this.graph.SS;
			nodeCount = this.graph.BS;
			lowerCapacity = new int[edgeCount];
			upperCapacity = new int[edgeCount];
			cost = new int[edgeCount];
			supply = new int[nodeCount];
			distance = new int[nodeCount];
			if (useDefaultQueue) {
				queue = new QJC(this.graph);
			}
			int supplySum = 0;
			infiniteCapacity = 1;
			REE nc = this.graph.IS();
			while (nc.O) {
				KSE node = nc.RE;
				int nodeIndex = node.U;
				supply[nodeIndex] = supplyMap.J(node);
				supplySum += supply[nodeIndex];
				if (supply[nodeIndex] > 0) {
					infiniteCapacity += supply[nodeIndex];
				}
				nc.G();
			}
			// An unbalanced supply sum only prints a warning, and the solve continues.
			if (supplySum != 0) System.Console.Error.WriteLine("Warning: supply constraint broken!");
			YBE ec = this.graph.ZS();
			while (ec.O) {
				ABE edge = ec.PE;
				int edgeIndex = edge.U;
				cost[edgeIndex] = costMap.J(edge);
				// With no lower-capacity map, lower bounds stay zero.
				if (lowerCapacityMap != null) {
					lowerCapacity[edgeIndex] = lowerCapacityMap.J(edge);
				}
				int upper = upperCapacityMap.J(edge);
				upperCapacity[edgeIndex] = upper;
				if (lowerCapacity[edgeIndex] < 0) throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("found negative capacity");
				if (upperCapacity[edgeIndex] < 0) throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("found negative capacity");
				if (lowerCapacity[edgeIndex] > upperCapacity[edgeIndex]) throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("found lCap > uCap");
				if (upper == int.MaxValue) {
					upperCapacity[edgeIndex] = infiniteCapacity;
					if (lowerCapacity[edgeIndex] == int.MaxValue) throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("found infinite lCap");
				}
				ec.G();
			}
		}
		/// <summary>
		/// Searches from start in the style of Dijkstra over edges that can take at least delta
		/// more units, using reduced costs so edge lengths are nonnegative. It stops at the first
		/// extracted node whose deficit is at least delta, returns it or null, and leaves the path
		/// in predecessor.
		/// </summary>
		private KSE ShortestPath(KSE start, int delta, int[] edgeCost, int[] residual, int[] edgeFlow, int[] excess, ABE[] predecessor) {
			queue.H();
			for (int i = 0; i < nodeCount; i++) distance[i] = int.MaxValue;
			KSE end = null;
			IES visited = new IES(200);
			distance[start.U] = 0;
			queue.Q(start, 0);
			while (!queue.I) {
				statistics.extractMins++;
				KSE node = queue.D();
				int nodeIndex = node.U;
				visited.M(node);
				if (excess[nodeIndex] <= -delta) {
					end = node;
					break;
				}
				// distance plus potential of the current node; subtracting the neighbor's
				// potential gives the reduced-cost distance.
				int offset = distance[nodeIndex] + potential[nodeIndex];
				for (ABE edge = node.AE; edge != null; edge = edge.SE) {
					int edgeIndex = edge.U;
					if (residual[edgeIndex] < delta) continue;
					KSE neighbor = edge.G;
					int neighborIndex = neighbor.U;
					int newDistance = offset - potential[neighborIndex] + edgeCost[edgeIndex];
					if (newDistance < distance[neighborIndex]) {
						// A neighbor with a finite distance is already in the queue, so the
						// existing entry is updated instead of inserting a new one.
						if (distance[neighborIndex] != int.MaxValue) queue.J(neighbor, newDistance);
						else queue.Q(neighbor, newDistance);
						distance[neighborIndex] = newDistance;
						predecessor[neighborIndex] = edge;
					}
				}
				// Incoming edges with at least delta flow can be cancelled; traversing one
				// backward costs its negated cost.
				for (ABE edge = node.IE; edge != null; edge = edge.CE) {
					int edgeIndex = edge.U;
					if (edgeFlow[edgeIndex] < delta) continue;
					KSE neighbor = edge.O;
					int neighborIndex = neighbor.U;
					int newDistance = offset - potential[neighborIndex] - edgeCost[edgeIndex];
					if (newDistance < distance[neighborIndex]) {
						if (distance[neighborIndex] != int.MaxValue) queue.J(neighbor, newDistance);
						else queue.Q(neighbor, newDistance);
						distance[neighborIndex] = newDistance;
						predecessor[neighborIndex] = edge;
					}
				}
			}
			// Only extracted nodes move: each potential changes by distance minus the end's
			// distance, which is zero for end. For example, distance 3 with end distance 5 lowers
			// that potential by 2.
			if (end != null) {
				int endDistance = distance[end.U];
				for (int i = 0; i < visited.Count; i++) {
					int nodeIndex = ((KSE)visited.NS(i)).U;
					potential[nodeIndex] += distance[nodeIndex] - endDistance;
				}
			}
			return end;
		}
		/// <summary>
		/// Runs Bellman-Ford from start over the residual graph of the final flows with the
		/// original costs: forward while flow is below upperCapacity, backward with negated cost
		/// while flow is above lowerCapacity. If any edge still relaxes after the rounds, a
		/// negative cycle exists and the method returns false.
		/// </summary>
		private bool HasNoNegativeCycle(int start, int[] reached) {
			for (int i = 0; i < nodeCount; i++) distance[i] = int.MaxValue;
			distance[start] = 0;
			reached[start] = 1;
			for (int round = 0; round <= graph.BS - 1; round++) {
				YBE ec = graph.ZS();
				while (ec.O) {
					ABE edge = ec.PE;
					int edgeIndex = edge.U;
					int source = edge.O.U;
					int target = edge.G.U;
					if (flow[edgeIndex] < upperCapacity[edgeIndex]) {
						if (distance[source] != int.MaxValue) {
							int newDistance = distance[source] + cost[edgeIndex];
							if (distance[target] > newDistance) {
								distance[target] = newDistance;
								reached[target] = 1;
							}
						}
					}
					if (flow[edgeIndex] > lowerCapacity[edgeIndex]) {
						if (distance[target] != int.MaxValue) {
							int newDistance = distance[target] - cost[edgeIndex];
							if (distance[source] > newDistance) {
								distance[source] = newDistance;
								reached[source] = 1;
							}
						}
					}
					ec.G();
				}
			}
			YBE cc = graph.ZS();
			while (cc.O) {
				ABE edge = cc.PE;
				int edgeIndex = edge.U;
				int source = edge.O.U;
				int target = edge.G.U;
				if (distance[source] != int.MaxValue && flow[edgeIndex] < upperCapacity[edgeIndex]) {
					if (distance[target] > distance[source] + cost[edgeIndex]) return false;
				}
				if (distance[target] != int.MaxValue && flow[edgeIndex] > lowerCapacity[edgeIndex]) {
					if (distance[source] > distance[target] - cost[edgeIndex]) return false;
				}
				cc.G();
			}
			return true;
		}
		/// <summary>
		/// Counts scaling phases, augmentations and queue extractions for one solve, and keeps the
		/// elapsed time as text for ToString.
		/// </summary>
		private class Statistics {
			private string time;
			private PNS timer;
			internal int scalings;
			internal int augmentations;
			internal int extractMins;
			internal Statistics() {
				timer = new PNS();
			}
			public virtual void Reset() {
				scalings = 0;
				augmentations = 0;
				extractMins = 0;
				time = "0";
				timer.P();
				timer.V();
			}
			public virtual void Stop() {
				time = timer.ToString();
			}
			public override string ToString() {
				return "\nMinCostFlow-Statistics:\n   Time: " + time + "\n   Scalings: " + scalings + "\n   Augmentations : " + augmentations + "\n   ExtractMins: " + extractMins;
			}
		}
	}
}
