/*
 * Computes a minimum-cost flow by successive shortest paths. V routes supply v from Y to ccw along
 * cheapest residual paths found by D, a Dijkstra search over costs reduced by potentials in ccr.
 * Arrays indexed by edge.x hold cost J, residual forward capacity ccu and flow T. Arrays indexed
 * by node.a hold distance w, potential ccr and predecessor ccv. W, m and U zero entries of S,
 * which V copies into ccu on its next run.
 */
namespace M {
	using System;
	using zaldaNia.jalsaTro.Algorithms;

	/// <summary>
	/// The actual processing singleton to compute coordinate assignment.
	/// A faster node-position calculation is tried first; if it fails, the
	/// slower, but safer method is used.
	/// </summary>
	internal sealed partial class BGj : BGp {
		protected BGz[] P;

		/// <summary>
		/// The graph on which the algorithm operates.
		/// </summary>
		private Graph x;

		private int[] S;

		private int[] J;

		private int[] w;

		private int[] ccr;

		private int[] T;

		private int M;

		private int ccs;

		/// <summary>
		/// Priority queue for the shortest path computation.
		/// </summary>
		private BKC Q;

		/// <summary>
		/// List in which the nodes are stored in the order they are settled.
		/// </summary>
		private rv u;

		private Bz[] cct;

		private Bz[] A;

		private int[] ccu;

		internal object[] ccv;

		internal int v;

		internal rF Y;

		internal rF ccw;

		internal ra ccx;

		internal BKd[] ccy;

		public int s(Graph graph, rF source, rF target, ra firstMap, ra secondMap, int count, rv firstList, rv secondList, ra thirdMap, ra fourthMap) {
			try {
				return G(graph, source, target, firstMap, secondMap, count, firstList, secondList, thirdMap, fourthMap);
			} catch (BGj.a) {
				BKq fallback = new BKq();
				return fallback.s(graph, source, target, firstMap, secondMap, count, firstList, secondList, thirdMap, fourthMap);
			}
		}

		/// <summary>
		/// Follows the A chain from the segment's first edge, and then from A of its second edge.
		/// At each edge it clears S for the P-mapped partner, and it stops at the first edge whose
		/// T is not 1.
		/// </summary>
		protected void W(BGz segment) {
			Bz current = segment.Y[0];
			while (T[current.x] == 1) {
				S[P[current.x].a(current).x] = 0;
				current = A[current.x];
			}
			current = A[segment.Y[1].x];
			while (T[current.x] == 1) {
				S[P[current.x].a(current).x] = 0;
				current = A[current.x];
			}
		}

		/// <summary>
		/// Handles the first edge as W does, then walks the cct chain from that edge, testing T on
		/// the P-mapped partner rather than on the chain edge itself.
		/// </summary>
		protected void m(BGz segment) {
			Bz current = segment.Y[0];
			while (T[current.x] == 1) {
				S[P[current.x].a(current).x] = 0;
				current = A[current.x];
			}
			current = cct[segment.Y[0].x];
			while (T[P[current.x].a(current).x] == 1) {
				S[P[current.x].a(current).x] = 0;
				current = cct[current.x];
			}
		}

		protected void U(BGz segment) {
			Bz current = segment.Y[1];
			while (T[current.x] == 1) {
				S[P[current.x].a(current).x] = 0;
				current = A[current.x];
			}
			current = cct[segment.Y[1].x];
			while (T[P[current.x].a(current).x] == 1) {
				S[P[current.x].a(current).x] = 0;
				current = cct[current.x];
			}
		}

		/// <summary>
		/// Sends flow along shortest paths until the supply is used up and
		/// returns the total cost.
		/// </summary>
		protected int V() {
			// Resets state before each solve: costs come from ccx, forward capacity from S, and
			// flow and potentials start at 0.
			int remaining = v;
			rB edgeCursor = x.Me();
			while (edgeCursor.I) {
				Bz edge = edgeCursor.x;
				int index = edge.x;
				J[index] = ccx.r(edge);
				ccu[index] = S[index];
				T[index] = 0;
				edgeCursor.X();
			}
			for (int i = 0; i < ccs; i++) {
				ccr[i] = 0;
			}
			while (remaining >= 1) {
				D(Y, ccw, J, ccu, T, ccv);
				// This first walk finds the bottleneck. A node that is not the predecessor edge's
				// m end was reached backwards, so its capacity is the undoable flow T; otherwise
				// it is ccu. For example, remaining 5 with path capacities 3 and 2 gives amount 2,
				// which leaves remaining at 3.
				int amount = remaining;
				rF node = ccw;
				while (node != Y) {
					object predecessor = ccv[node.a];
					// An unreached ccw keeps a null entry, which fails this test and throws BGj.a,
					// the type s catches.
					if (!(predecessor is Bz)) {
						throw new BGj.a();
					}
					Bz pathEdge = (Bz)predecessor;
					int pathIndex = pathEdge.x;
					int capacity;
					if (node != pathEdge.m) {
						capacity = T[pathIndex];
						node = pathEdge.m;
					} else {
						capacity = ccu[pathIndex];
						node = pathEdge.R;
					}
					if (capacity < amount) {
						amount = capacity;
					}
				}
				// Augments the path: a forward step raises T and lowers ccu by amount, and a
				// backward step does the opposite.
				node = ccw;
				while (node != Y) {
					Bz pathEdge = (Bz)ccv[node.a];
					int pathIndex = pathEdge.x;
					if (node != pathEdge.m) {
						T[pathIndex] -= amount;
						ccu[pathIndex] += amount;
						node = pathEdge.m;
					} else {
						T[pathIndex] += amount;
						ccu[pathIndex] -= amount;
						node = pathEdge.R;
					}
				}
				remaining -= amount;
			}
			int cost = 0;
			rB costCursor = x.Me();
			while (costCursor.I) {
				Bz edge = costCursor.x;
				int index = edge.x;
				cost += T[index] * J[index];
				costCursor.X();
			}
			return cost;
		}

		/// <summary>
		/// Runs from the list at node.l (next via p), using each edge forward to edge.m when at
		/// least one unit of forward capacity remains. Then runs from node.m (next via u), using
		/// each edge backward to edge.R at negated cost when backward capacity allows.
		/// </summary>
		private void D(rF source, rF target, int[] costs, int[] forwardCapacities, int[] backwardCapacities, object[] predecessors) {
			Q.G();
			for (int h = 0; h < ccs; h++) {
				w[h] = int.MaxValue;
				predecessors[h] = null;
			}
			u.Clear();
			w[source.a] = 0;
			Q.e(0, ccy[source.a]);
			while (!Q.a()) {
				BKd entry = Q.h();
				Q.j(entry);
				rF node = entry.Y;
				int key = entry.B;
				u.Add(node);
				// Stops once target is settled, so u holds only the nodes settled so far.
				if (target == node) {
					break;
				}
				int reduced = w[key] + ccr[key];
				Bz edge = node.l;
				while (edge != null) {
					int edgeIndex = edge.x;
					if (forwardCapacities[edgeIndex] >= 1) {
						rF neighbor = edge.m;
						int neighborIndex = neighbor.a;
						int distance = reduced - ccr[neighborIndex] + costs[edgeIndex];
						if (distance < w[neighborIndex]) {
							// A finite w means e already ran for this node, so its key is lowered
							// with JA instead.
							if (w[neighborIndex] != int.MaxValue) {
								Q.JA(ccy[neighborIndex], distance);
							} else {
								Q.e(distance, ccy[neighborIndex]);
							}
							w[neighborIndex] = distance;
							predecessors[neighborIndex] = edge;
						}
					}
					edge = edge.p;
				}
				edge = node.m;
				while (edge != null) {
					int edgeIndex = edge.x;
					if (backwardCapacities[edgeIndex] >= 1) {
						rF neighbor = edge.R;
						int neighborIndex = neighbor.a;
						int distance = reduced - ccr[neighborIndex] - costs[edgeIndex];
						if (distance < w[neighborIndex]) {
							if (w[neighborIndex] != int.MaxValue) {
								Q.JA(ccy[neighborIndex], distance);
							} else {
								Q.e(distance, ccy[neighborIndex]);
							}
							w[neighborIndex] = distance;
							predecessors[neighborIndex] = edge;
						}
					}
					edge = edge.u;
				}
			}
			int t = w[target.a];
			// Shifts each settled node's potential by w minus the target distance. For example, t
			// 7 and w 4 lower ccr by 3, and t 0 changes nothing.
			if (t != 0) {
				for (int y = 0; y < u.get_Count(); y++) {
					int index = ((rF)u.B(y)).a;
					ccr[index] += w[index] - t;
				}
			}
		}

		[Serializable]
		internal sealed class a : System.Exception {
			internal a() : base("Unknown predecessor type !") {
			}
		}
	}
}
