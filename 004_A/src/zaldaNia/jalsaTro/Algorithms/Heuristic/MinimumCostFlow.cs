/*
 * Finds shortest paths over a residual network and adjusts edge costs for a min cost flow, with
 * per-edge arrays indexed by an edge's t field and per-node arrays by a node's s field.
 * ShortestPaths runs a heap search on reduced costs and then shifts the node potentials. q walks
 * ring-ordered edge lists through nextEdge and prevEdge to raise costs inside intervals. a(Graph)
 * checks that each flow lies between zero and its capacity, and a() reports the Statistics
 * counters and time.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;
using m;

namespace zaldaNia.jalsaTro.Algorithms.Heuristic {

	// A specialized min cost flow implementation with edge capacities.
	internal sealed class MinimumCostFlow : eDz {

		// Collects the running time and the counters of the computation.
		private sealed class Statistics {

			private We timer;
			
			internal int augmentations;
			internal int extractMins;
			private String time;
		
			internal Statistics() {
				this.timer = new We();
			}
		
			// clear data and restart the timer.
			public void Reset() {
				
				this.augmentations = 0;
				this.extractMins = 0;
				this.time = "0";
				
				this.timer.w();
				this.timer.r();
			}
		
			// store the time measured by the timer.
			public void UpdateTime() {
				this.time = "" + this.timer;
			}
		
			// string representation of these statistics.
			public override String ToString() {
				return "\nMinCostFlow-Statistics:\n   Time: "+
				this.time+
				"\n   Augmentations : "+this.augmentations+
				"\n   ExtractMins: "+this.extractMins;
			}
		}

		private Graph graph;

		// the flow in edges. Indexed by edge index
		private int[] flow;
		
		// edge capacities
		private int[] capacity; 
		
		// edge cost.
		private int[] cost;
	
		// distance label. Indexed by node index.
		private int[] distance;
		
		// node pi's
		private int[] potential;
	
		// the reverse edges of each edge
		private exD[] reverseEdges;
	
		// number of nodes
		private int nodeCount;
		
		private int edgeCount;
	
		private Statistics statistics;
		
		private KJ heap;
		private WR nodeData;
		// Helper list to collect the extracted nodes in order
		// to update the node pi's
		private Wz visitedNodes;
		private Wz edgeLists;
	
		/// <summary>
		/// Ring order of the edges in each list, indexed by edge index; q walks forward with
		/// nextEdge and backward with prevEdge.
		/// </summary>
		private Wv[] nextEdge;
		private Wv[] prevEdge;
		private Wv[][] intervalStarts;
		private Wv[][] intervalEnds;

		// Computes the distances from s with reduced costs and updates the node pi's.
		private void ShortestPaths(WC s, WC t, int[] edgeCost, int[] residualCapacity, int[] edgeFlow, Object[] predecessors) {
		
			heap.gz();
			// int.MaxValue marks a node never labelled; the loops below insert such a node with PJ
			// and lower the key of an already labelled one with PQ.
			for (int i = 0; i < nodeCount; i++) {
				distance[i] = int.MaxValue;
				predecessors[i] = null;
			}

			visitedNodes.Clear();
			distance[s.s] = 0; 
			heap.PJ(s, 0);
			
			while (!heap.I) {
				statistics.extractMins++;
				WC z = heap.gS();
				int l = z.s;
				visitedNodes.Add(z);
				// The search stops once t is extracted, so only nodes extracted up to and
				// including t take part in the potential update.
				if (z == t) break;

				// Reduced-cost label: with distance 3 and potential 5 here, neighbour potential 6
				// and edge cost 2, the neighbour gets 3+5-6+2=4.
				int reach = distance[l] + potential[l];

				// outgoing edges with residual capacity
				Wv e = z.E;
				while (e != null) {
					int r = e.t;
					if (residualCapacity[r] >= 1 && reverseEdges[r].o != reverseEdges[r].J) {
						WC target = e.M;
						int j = target.s;
						int curDist = reach - potential[j] + edgeCost[r];
						if (curDist < distance[j]) {
							if (distance[j] != int.MaxValue) {
								// A negative label is logged and kept out of the heap, though the
								// next lines still store it in distance and predecessors.
								if (curDist >= 0)
									heap.PQ(target, curDist);
								else
									WJ.w("decrease: Out edges smaller 0: " + nodeData.U(z) + " -> " + nodeData.U(target) + " : " + curDist);
							} else {
								if (curDist >= 0)
									heap.PJ(target, curDist);
								else
									WJ.w("insert: Out edges smaller 0: " + nodeData.U(z) + " -> " + nodeData.U(target) + " : " + curDist);
							}
							distance[j] = curDist;
							predecessors[j] = e;
						}
					}
					e = e.S;
				}

				// incoming edges with flow
				Wv inEdge = z.m;
				// An incoming edge that carries flow is followed backwards, so its cost is
				// subtracted instead of added.
				while (inEdge != null) {
					int r = inEdge.t;
					if (edgeFlow[r] >= 1 && reverseEdges[r].d().K <= 1) {
						WC source = inEdge.c;
						int j = source.s;
						int curDist = reach - potential[j] - edgeCost[r];
						if (curDist < 0)
							WJ.w("In edges smaller 0: " + curDist);
						if (curDist < distance[j]) {
							if (distance[j] != int.MaxValue) {
								heap.PQ(source, curDist);
							} else {
								heap.PJ(source, curDist);
							}
							distance[j] = curDist;
							predecessors[j] = inEdge;
						}
					}
					inEdge = inEdge.U;
				}
			}

			int targetDistance = distance[t.s];
			// Each extracted node n gets potential[n] += distance[n] - targetDistance; with
			// targetDistance 7 a node at distance 4 loses 3, and a zero target distance leaves all
			// potentials unchanged.
			if (targetDistance == 0) return;
			for (int k = 0; k < visitedNodes.get_Count(); k++) {
				int n = ((WC)visitedNodes.I(k)).s;
				potential[n] += distance[n] - targetDistance;
			}
		}
		
		// Raises the cost of the edges inside the intervals found along each edge list.
		public void q() {
			
			for (int x = 0; x < edgeLists.get_Count(); x++) {
				Wz list = (Wz)edgeLists.I(x);
				
				if (list.get_Count() == 0) continue;
				
				exD first = (exD)list.I(0);
				
				Wv edge = first.d().M;
				Wv start = null;
				Wv lastWithFlow = null;
				int steps = 0;
				// Walks forward until a reverse edge with flow follows an edge with flow; the cap
				// of list count plus three steps ends the walk on a ring with no such pair, and
				// that list is skipped.
				do {
					if (flow[edge.t] > 0) lastWithFlow = edge;
					if (lastWithFlow != null && flow[Reverse(edge).t] > 0) start = Reverse(edge);
					edge = nextEdge[edge.t];
					steps++;
				} while (start == null && steps < list.get_Count() + 3);

				if (start == null) continue;
				
				int level = 0;
				intervalStarts[0][0] = start;
				intervalEnds[0][0] = start;
				int side = 0;
				// Walks backward round the ring; each crossing edge with flow switches side, and
				// level rises on every switch from side 1 back to side 0, so a fifth level throws.
				edge = prevEdge[start.t];
				while (edge != start) {
					Wv onSide;
					Wv crossing;
					if (side != 0) {
						crossing = edge;
						onSide = Reverse(edge);
					} else {
						onSide = edge;
						crossing = Reverse(edge);
					}
					if (flow[onSide.t] > 0) {
						intervalEnds[side][level] = onSide;
					}
					if (flow[crossing.t] > 0) {
						level += side;
						if (level > 3) throw new Exception("Too many intervals !!!!");
						side = 1 - side;
						intervalStarts[side][level] = crossing;
						intervalEnds[side][level] = crossing;
					}
					edge = prevEdge[edge.t];
				}

				// Only a list whose walk reaches level 3 gets its costs raised.
				if (level != 3) continue;

				// Sets cost 10000 on the reverse of each edge inside an interval, walking side 0
				// backward and side 1 forward.
				for (int n = 0; n < 4; n++) {
					Wv o = intervalStarts[0][n];
					while (o != intervalEnds[0][n]) {
						cost[Reverse(o).t] = 10000;
						o = prevEdge[o.t];
					}
					Wv p = intervalEnds[1][n];
					while (p != intervalStarts[1][n]) {
						cost[Reverse(p).t] = 10000;
						p = nextEdge[p.t];
					}
				}
			}
		}
		
		// Returns the reverse edge of the specified edge.
		private Wv Reverse(Wv edge) {
			// Returns whichever member of the stored pair is not the given edge.
			Wv[] pair = reverseEdges[edge.t].a();
			if ((pair[0] != edge)) return pair[0];
			else return pair[1];
		}
		
		public void a(Graph checkedGraph) {
			
            WJ.w("");
            WJ.w("Check invariant");
			
			Wm edges = checkedGraph.VA();
			while(edges.Q) {
				Wv edge = edges.M;
                String name = nodeData.U(edge.c) + " -> " + nodeData.U(edge.M);
				int index = edge.t;
				if (flow[index] < 0) {
	                WJ.w("Negative flow");
					throw new Exception("Negative flow: "+name);
				}
				if (flow[index] > capacity[index]) {
					WJ.w("Flow > capacity");
					throw new Exception("flow > capacity: "+name);
				}
				edges.L();
			} 
		}

		public MinimumCostFlow() {
			statistics = new Statistics();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public String a() {
            return "" + statistics;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(WR data) {
            this.nodeData = data;
        }
    };
};
