/*
 * Lays groups of graph nodes out on a line so that strongly linked groups sit close together. The
 * provider supplies the groups, and a weighted group graph is built from edges that cross groups
 * and, when the hierarchy check passes, from groups that share a parent. Each run takes a random
 * interleaving of movable and fixed groups. It then swaps neighbours while that lowers the sum of
 * weight times squared distance, and the cheapest run's slots are written to each GHE.L.
 */
namespace A {

	using System;
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
	using IComparer = System.Collections.IComparer;

	public class XHE {

		private const int OrderWeight = 10;

		private const int EdgeWeight = 1;

		/// <summary>
		/// This is the per-group record read from the group data map. L is read as the starting
		/// order of fixed groups and is overwritten with the final slot, and T marks whether the
		/// group may move.
		/// </summary>
		public class GHE {
			private int index;

			private bool movable;

			public GHE(int index, bool movable) {
				this.index = index;
				this.movable = movable;
			}

			public virtual int L {
				get {
					return this.index;
				}

				set {
					this.index = value;
				}
			}

			public virtual bool T {
				get {
					return this.movable;
				}

				set {
					this.movable = value;
				}
			}
		}

		private sealed class IndexComparer : IComparer {
			private readonly IEE data;

			public IndexComparer(IEE data) {
				this.data = data;
			}

			/// <summary>
			/// Ranks groups by GHE.L in ascending order, so fixed groups are arranged by their
			/// current slot.
			/// </summary>
			public int Compare(object o1, object o2) {
				GHE first = (GHE)data.Q(o1);
				GHE second = (GHE)data.Q(o2);
				if (first.L > second.L) {
					return 1;
				}
				if (first.L < second.L) {
					return -1;
				}
				return 0;
			}
		}

		public XHE() {
		}

		public static void L(Graph graph, OBE groupProvider) {
			L(graph, groupProvider, 5, EDE.R);
		}

		/// <summary>
		/// iterations is the number of random runs. If it is zero, bestPositions stays all zeros
		/// and every group gets L = 0. A null graph or provider leaves everything unchanged.
		/// </summary>
		public static void L(Graph graph, OBE groupProvider, int iterations, EDE mode) {
			if (graph == null) {
				return;
			}
			if (groupProvider == null) {
				return;
			}
			Graph groupGraph = new Graph();
			XBE weights = groupGraph.BC();
			IEE groupData = groupGraph.XS();
			XHE.BuildGroupGraph(groupGraph, weights, graph, groupProvider, groupData, (int)mode);
			int[] positions = new int[groupGraph.BS];
			int[] bestPositions = new int[groupGraph.BS];
			double bestCost = double.MaxValue;
			JJC random = new JJC(7L);
			IEE fixedMap = TJC.S(new bool[groupGraph.BS]);
			VSE movableList = new VSE();
			VSE fixedList = new VSE();
			REE nodes = groupGraph.IS();
			while (nodes.O) {
				KSE node = nodes.RE;
				GHE data = (GHE)groupData.Q(node);
				if (data.T) {
					movableList.M(node);
					fixedMap.U(node, false);
				} else {
					fixedList.M(node);
					fixedMap.U(node, true);
				}
				nodes.G();
			}
			KSE[] movableNodes = movableList.BC();
			KSE[] fixedNodes = fixedList.BC();
			IComparer comparer = new IndexComparer(groupData);
			TLE.Z(fixedNodes, comparer);
			KSE[] order = XHE.Interleave(movableNodes, fixedNodes, random);
			for (int run = 0; run < iterations; run++) {
				for (int i = 0; i < order.Length; i++) {
					// positions holds each group node's slot, indexed by its U. It must mirror
					// order exactly, because SwapGain reads slots from it.
					positions[order[i].U] = i;
				}
				double cost = XHE.TotalCost(groupGraph, (OBE)weights, positions);
				bool swapped;
				do {
					swapped = false;
					for (int i = 1; i < order.Length; i++) {
						// Two adjacent fixed groups are never swapped, so fixed groups keep their
						// sorted relative order while movable groups may pass them.
						if (fixedMap.M(order[i - 1]) && fixedMap.M(order[i])) {
							continue;
						}
						double gain = XHE.SwapGain(order[i - 1], order[i], positions, (OBE)weights);
						// A negative gain lowers the cost. Positions are patched in place and the
						// cost is adjusted by the gain rather than recomputed, and the pass
						// repeats until no adjacent swap helps.
						if (gain < 0) {
							positions[order[i - 1].U]++;
							positions[order[i].U]--;
							KSE tmp = order[i - 1];
							order[i - 1] = order[i];
							order[i] = tmp;
							cost += gain;
							swapped = true;
						}
					}
				} while (swapped);
				// The strict comparison keeps the earliest of equally cheap runs.
				if (bestCost > cost) {
					for (int i = 0; i < positions.Length; i++) {
						bestPositions[i] = positions[i];
					}
					bestCost = cost;
				}
				order = XHE.Interleave(movableNodes, fixedNodes, random);
			}
			REE resultNodes = groupGraph.IS();
			while (resultNodes.O) {
				KSE node = resultNodes.RE;
				GHE data = (GHE)groupData.Q(node);
				data.L = bestPositions[node.U];
				resultNodes.G();
			}
			groupGraph.EC(groupData);
			groupGraph.SC(weights);
			groupGraph.NS();
		}

		/// <summary>
		/// Merges both arrays after handing the movable array to random.Q. Each step takes a fixed
		/// node when random.L(remaining) is at least the number of movables left, and a movable
		/// node otherwise. Each array is consumed front to back, so fixed nodes keep their sorted
		/// order.
		/// </summary>
		private static KSE[] Interleave(KSE[] movableNodes, KSE[] fixedNodes, JJC random) {
			random.Q(movableNodes);
			KSE[] result = new KSE[movableNodes.Length + fixedNodes.Length];
			int movableIndex = 0;
			int fixedIndex = 0;
			for (int i = 0; i < result.Length; i++) {
				int remaining = movableNodes.Length - movableIndex + fixedNodes.Length - fixedIndex;
				if (random.L(remaining) >= movableNodes.Length - movableIndex) {
					result[i] = fixedNodes[fixedIndex++];
				} else {
					result[i] = movableNodes[movableIndex++];
				}
			}
			return result;
		}

		/// <summary>
		/// Creates one group node per distinct non-null group and maps it to the group object
		/// itself, which the caller later casts to GHE. Nodes whose group is null play no part.
		/// Mode 1 adds order weights, mode 0 adds edge weights and mode 2 adds both onto the same
		/// group edges.
		/// </summary>
		private static void BuildGroupGraph(Graph groupGraph, XBE weights, Graph graph, OBE groupProvider, IEE groupData, int mode) {
			IVC groupNodes = new VAC();
			REE nodes = graph.IS();
			while (nodes.O) {
				KSE node = nodes.RE;
				object group = groupProvider.Q(node);
				if (group != null && !groupNodes.Q(group)) {
					KSE groupNode = groupGraph.IE();
					groupNodes.D(group, groupNode);
					groupData.H(groupNode, group);
				}
				nodes.G();
			}
			// The matrix is indexed by group node U and only its [low][high] cells are used, so
			// each unordered pair of groups gets at most one edge.
			ABE[][] edgeMatrix = (ABE[][])MAC.S(typeof(ABE), groupGraph.BS, groupGraph.BS);
			if (mode == 1 || mode == 2) {
				XHE.AddOrderWeights(graph, groupGraph, groupProvider, groupNodes, weights, edgeMatrix);
			}
			if (mode == 0 || mode == 2) {
				XHE.AddEdgeWeights(graph, groupGraph, groupProvider, groupNodes, weights, edgeMatrix);
			}
		}

		private static void AddEdgeWeights(Graph graph, Graph groupGraph, OBE groupProvider, IVC groupNodes, XBE weights, ABE[][] edgeMatrix) {
			KSE[] groupNodeArray = groupGraph.VS();
			YBE edges = graph.ZS();
			while (edges.O) {
				ABE edge = edges.PE;
				object sourceGroup = groupProvider.Q(edge.O);
				object targetGroup = groupProvider.Q(edge.G);
				if (sourceGroup != null && targetGroup != null) {
					KSE source = (KSE)groupNodes.M(sourceGroup);
					KSE target = (KSE)groupNodes.M(targetGroup);
					// Edges inside a single group add nothing. For example, three original edges
					// between groups A and B give one group edge of weight 3.
					if (source != target) {
						int low = Math.Min(source.U, target.U);
						int high = Math.Max(source.U, target.U);
						if (edgeMatrix[low][high] != null) {
							ABE groupEdge = edgeMatrix[low][high];
							int weight = weights.J(groupEdge);
							weights.G(groupEdge, weight + EdgeWeight);
						} else {
							ABE groupEdge = groupGraph.ZE(groupNodeArray[low], groupNodeArray[high]);
							edgeMatrix[low][high] = groupEdge;
							weights.G(groupEdge, EdgeWeight);
						}
					}
				}
				edges.G();
			}
		}

		private static void AddOrderWeights(Graph graph, Graph groupGraph, OBE groupProvider, IVC groupNodes, XBE weights, ABE[][] edgeMatrix) {
			if (!OIC.EE(graph)) {
				return;
			}
			OIC hierarchy = new OIC(graph);
			IEE marked = groupGraph.XS();
			REE nodes = graph.IS();
			while (nodes.O) {
				KSE node = nodes.RE;
				// For each node accepted by hierarchy.D, this collects the distinct groups of its
				// children that D rejects. The marked map blocks duplicates and is cleared
				// afterwards, so the next parent starts clean.
				if (hierarchy.D(node)) {
					VSE childGroups = new VSE();
					REE children = hierarchy.M(node).OS();
					while (children.O) {
						KSE child = children.RE;
						if (!hierarchy.D(child)) {
							object group = groupProvider.Q(child);
							if (group != null) {
								KSE groupNode = (KSE)groupNodes.M(group);
								if (!marked.M(groupNode)) {
									childGroups.M(groupNode);
									marked.U(groupNode, true);
								}
							}
						}
						children.G();
					}
					KSE[] groupArray = childGroups.BC();
					// Every pair of collected groups gains OrderWeight. Groups A, B and C give
					// pairs AB, AC and BC at 10 each, which is ten times one original edge.
					for (int i = 0; i < groupArray.Length - 1; i++) {
						KSE first = groupArray[i];
						for (int j = i + 1; j < groupArray.Length; j++) {
							KSE second = groupArray[j];
							KSE low = (first.U < second.U) ? first : second;
							KSE high = (first.U < second.U) ? second : first;
							if (edgeMatrix[low.U][high.U] != null) {
								ABE groupEdge = edgeMatrix[low.U][high.U];
								int weight = weights.J(groupEdge);
								weights.G(groupEdge, weight + OrderWeight);
							} else {
								ABE groupEdge = groupGraph.ZE(low, high);
								edgeMatrix[low.U][high.U] = groupEdge;
								weights.G(groupEdge, OrderWeight);
							}
						}
					}
					REE groupCursor = childGroups.OS();
					while (groupCursor.O) {
						marked.U(groupCursor.RE, false);
						groupCursor.G();
					}
				}
				nodes.G();
			}
			hierarchy.W();
			groupGraph.EC(marked);
		}

		/// <summary>
		/// Computes the cost change if first, at slot p, and second, at p+1, trade places. The edge
		/// between the two keeps its length and is skipped. Example: first at 2 with weight 1 to
		/// slot 0 adds 9-4=5, and second at 3 with weight 10 to slot 0 adds 10*(4-9)=-50. The gain
		/// of -45 triggers the swap.
		/// </summary>
		private static double SwapGain(KSE first, KSE second, int[] positions, OBE weights) {
			int gain = 0;
			int firstPosition = positions[first.U];
			int secondPosition = positions[second.U];
			YBE firstEdges = first.ME();
			while (firstEdges.O) {
				ABE edge = firstEdges.PE;
				int otherPosition = positions[edge.W(first).U];
				if (otherPosition != secondPosition) {
					gain = (int)(gain + weights.J(edge) *
					  (XHE.SquaredDistance(firstPosition + 1, otherPosition) - XHE.SquaredDistance(firstPosition,
					    otherPosition)));
				}
				firstEdges.G();
			}
			YBE secondEdges = second.ME();
			while (secondEdges.O) {
				ABE edge = secondEdges.PE;
				int otherPosition = positions[edge.W(second).U];
				if (otherPosition != firstPosition) {
					gain = (int)(gain + weights.J(edge) *
					  (XHE.SquaredDistance(secondPosition - 1, otherPosition) - XHE.SquaredDistance(secondPosition,
					    otherPosition)));
				}
				secondEdges.G();
			}
			return gain;
		}

		/// <summary>
		/// Sums weight times squared slot distance over the edges reached through each node's JE
		/// cursor, taking edge.G as the other end. This is the quantity the swap loop lowers.
		/// </summary>
		private static double TotalCost(Graph graph, OBE weights, int[] positions) {
			double cost = 0;
			REE nodes = graph.IS();
			while (nodes.O) {
				KSE node = nodes.RE;
				int position = positions[node.U];
				YBE edges = node.JE();
				while (edges.O) {
					ABE edge = edges.PE;
					int otherPosition = positions[edge.G.U];
					cost += weights.J(edge) * XHE.SquaredDistance(position, otherPosition);
					edges.G();
				}
				nodes.G();
			}
			return cost;
		}

		private static double SquaredDistance(int first, int second) {
			return Math.Pow(Math.Abs(first - second), 2);
		}
	}
}
