/*
 * Orders nodes or edges within one layer, using the rule chosen by the mode fixed at construction.
 * SEQUENCE compares nodes by their nodeIndices entry at U. Every other mode compares edges and
 * takes the graph from the first edge's H. These modes chain keys from endpoint indices, from S
 * values of JN and DN, and from integer gap weights built by compareGap and compareGap2. Equals
 * and GetHashCode use the nodeIndices array reference and the mode.
 */
using System;
using IComparer = System.Collections.IComparer;

namespace A {
	/// <summary>
	/// Comparator that allows to compare nodes or edges.
	/// </summary>
	internal class WithinLayerSorter : IComparer {

		/// <summary>
		/// Each constant selects one branch of Compare; any other mode value makes Compare throw.
		/// </summary>
		public const sbyte WEIGHTED_GAP = 0;

		public const sbyte GAP_WEIGHTED = 1;

		public const sbyte SEQUENCE = (sbyte) 2;

		public const sbyte SPACING = (sbyte) 3;

		public const sbyte ONE_DEGREE_NODES = (sbyte) 4;

		public const sbyte POSITION_ORDER = (sbyte) 5;

		public const sbyte POSITION_ORDER_STRICT = (sbyte) 6;

		/// <summary>
		/// Maps nodes to their indices.
		/// </summary>
		protected int[] nodeIndices;

		/// <summary>
		/// The mode this comparator should work in.
		/// </summary>
		protected sbyte mode;

		/// <summary>
		/// Creates a new instance of WithinLayerSorter.
		/// </summary>
		/// <param name="nodeIndices"> specifies the node indices to be kept in mind for
		///            sorting. </param>
		/// <param name="sortingMode"> the mode this comparator works in. </param>
		public WithinLayerSorter(int[] nodeIndices, sbyte sortingMode) {
			this.nodeIndices = nodeIndices;
			this.mode = sortingMode;
		}

		public virtual int Compare(object o1, object o2) {
			switch (mode) {
			case WithinLayerSorter.SEQUENCE:
				return TLE.I(nodeIndices[((KSE)o1).U], nodeIndices[((KSE)o2).U]);
			case WithinLayerSorter.POSITION_ORDER: {
				ABE edge = (ABE)o1;
				ABE edgeB = (ABE)o2;
				FZE graph = (FZE)edge.H;
				// Edges are grouped by the index of their G end, with ties broken by the S of JN
				// and then of DN; the strict mode below groups by the O end and swaps the two
				// tie-breakers.
				int compare = TLE.I(nodeIndices[edge.G.U], nodeIndices[edgeB.G.U]);
				if (compare != 0) {
					return compare;
				}
				compare = TLE.I(graph.JN(edge).S, graph.JN(edgeB).S);
				if (compare != 0) {
					return compare;
				}
				return TLE.I(graph.DN(edge).S, graph.DN(edgeB).S);
			}
			case WithinLayerSorter.POSITION_ORDER_STRICT: {
				ABE edge = (ABE)o1;
				ABE edgeB = (ABE)o2;
				FZE graph = (FZE)edge.H;
				int compare = TLE.I(nodeIndices[edge.O.U], nodeIndices[edgeB.O.U]);
				if (compare != 0) {
					return compare;
				}
				compare = TLE.I(graph.DN(edge).S, graph.DN(edgeB).S);
				if (compare != 0) {
					return compare;
				}
				return TLE.I(graph.JN(edge).S, graph.JN(edgeB).S);
			}
			case WithinLayerSorter.WEIGHTED_GAP: {
				ABE edge = (ABE)o1;
				ABE edgeB = (ABE)o2;
				FZE graph = (FZE)edge.H;
				int compare = TLE.I(nodeIndices[edge.G.U], nodeIndices[edgeB.G.U]);
				if (compare != 0) {
					return compare;
				}
				// For edges with the same G end, the NE gap weight decides before the O end's
				// index and then the CE gap; GAP_WEIGHTED uses the same four keys starting from
				// the O side.
				compare = TLE.I(compareGap2(RHE.NE(graph, edge), graph.JN(edge)),
					compareGap2(RHE.NE(graph, edgeB), graph.JN(edgeB)));
				if (compare != 0) {
					return compare;
				}
				compare = TLE.I(nodeIndices[edge.O.U], nodeIndices[edgeB.O.U]);
				if (compare != 0) {
					return compare;
				}
				return TLE.I(compareGap(RHE.CE(graph, edge), graph.DN(edge)),
					compareGap(RHE.CE(graph, edgeB), graph.DN(edgeB)));
			}
			case WithinLayerSorter.ONE_DEGREE_NODES: {
				ABE edge = (ABE)o1;
				ABE edgeB = (ABE)o2;
				FZE graph = (FZE)edge.H;
				// Only the NE gap weight counts, so edges with equal weights compare as 0 whatever
				// their endpoints.
				return TLE.I(compareGap2(RHE.NE(graph, edge), graph.JN(edge)),
					compareGap2(RHE.NE(graph, edgeB), graph.JN(edgeB)));
			}
			case WithinLayerSorter.GAP_WEIGHTED: {
				ABE a = (ABE)o1;
				ABE b = (ABE)o2;
				FZE graph = (FZE)a.H;
				int comp = TLE.I(nodeIndices[a.O.U], nodeIndices[b.O.U]);
				if (comp != 0) {
					return comp;
				}
				comp = TLE.I(compareGap(RHE.CE(graph, a), graph.DN(a)),
					compareGap(RHE.CE(graph, b), graph.DN(b)));
				if (comp != 0) {
					return comp;
				}
				comp = TLE.I(nodeIndices[a.G.U], nodeIndices[b.G.U]);
				if (comp != 0) {
					return comp;
				}
				return TLE.I(compareGap2(RHE.NE(graph, a), graph.JN(a)),
					compareGap2(RHE.NE(graph, b), graph.JN(b)));
			}
			case WithinLayerSorter.SPACING: {
				ABE aNode = (ABE)o1;
				ABE bNode = (ABE)o2;
				FZE graph = (FZE)aNode.H;
				// Only the CE gap weight counts here.
				int aGap = compareGap(RHE.CE(graph, aNode), graph.DN(aNode));
				int bGap = compareGap(RHE.CE(graph, bNode), graph.DN(bNode));
				return TLE.I(aGap, bGap);
			}
			default:
				throw new InvalidOperationException("Unknown mode " + mode);
			}
		}

		/// <summary>
		/// Provides an intermediate weight for a gap.
		/// </summary>
		public static int compareGap(RHE gap, RY edge) {
			if (gap == null) {
				return 0;
			}
			// Primary and secondary stay 0 unless gap.D is set, so a gap with none of D, O, G or H
			// set weighs 0.
			int primary = gap.D ? MAC.S(edge.S) : 0;
			int secondary = gap.D ? MAC.S(edge.P) : 0;
			// Flags are tested in the order O, G, H, so O wins when several are set. The bands sit
			// 10000 apart and stay separate only while the MAC.S results stay below 10000 in size.
			// Example: with secondary 3, O gives 9997 and G gives -9997; with primary 3, H gives
			// -20003.
			if (gap.O) {
				return 10000 - secondary;
			} else if (gap.G) {
				return -10000 + secondary;
			} else if (gap.H) {
				return -20000 - primary;
			} else {
				return primary;
			}
		}

		/// <summary>
		/// Provides an intermediate weight for a gap.
		/// </summary>
		public static int compareGap2(RHE gap, RY edge) {
			if (gap == null) {
				return 0;
			}
			int primary = gap.D ? MAC.S(edge.S) : 0;
			int secondary = gap.D ? MAC.S(edge.P) : 0;
			// Unlike compareGap, secondary here raises the O weight and lowers the G weight, so
			// secondary 3 gives 10003 and -10003; the third band tests U instead of H.
			if (gap.O) {
				return 10000 + secondary;
			} else if (gap.G) {
				return -10000 - secondary;
			} else if (gap.U) {
				return -20000 - primary;
			} else {
				return primary;
			}
		}

		public override bool Equals(object o) {
			if (o is WithinLayerSorter) {
				if (this == o) {
					return true;
				} else if (nodeIndices != ((WithinLayerSorter)o).nodeIndices) {
					return false;
				} else {
					return mode == ((WithinLayerSorter)o).mode;
				}
			} else {
				return false;
			}
		}

		public override int GetHashCode() {
			const int prime = 31;
			int result = (nodeIndices == null) ? 0 : nodeIndices.GetHashCode();
			// Uses the array's reference hash, which matches the reference test in Equals.
			result = prime * result + mode;
			return result;
		}
	}
}
