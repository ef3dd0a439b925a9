/*
 * Q computes its result with f. If f throws UnknownPredecessorException, Q runs YRw's Q with the
 * same arguments and returns that result instead. Any other exception propagates to the caller.
 * The arrays, queue and flags held as fields are per-search working state, which f uses.
 */
using System;
using r;

namespace zaldaNia.Layout.Orthogonal {

	internal sealed partial class ShortestPathSearch : YKa {

		protected EdgeGroup[] groups;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private int[] distances;
		private int[] bends;
		private int[] heapPositions;
		private int[] marks;
		private int[] predecessors;
		private int currentCost;
		private int nodeCount;
		private YRi queue;
		private tB nodeFlags;
		private Yz[] inEdges;
		private Yz[] outEdges;
		private int[] edgeIndices;
		internal object[] entries;
		internal int entryCount;
		internal tK source;
		internal tK target;
		internal tL edgeCosts;
		internal YRC[] records;

		public int Q(zaldaNia.jalsaTro.Algorithms.Graph graph, tK source, tK target, tL lowerBounds, tL upperBounds, int supply, tB nodeMarks, tB edgeMarks, tL costs, tL flow) {
			try {
				return f(graph, source, target, lowerBounds, upperBounds, supply, nodeMarks, edgeMarks, costs, flow);
			} catch (UnknownPredecessorException) {
				// The retry receives the same maps, including costs and flow; Q itself does not
				// clear flow before the retry.
				YRw fallback = new YRw();
				return fallback.Q(graph, source, target, lowerBounds, upperBounds, supply, nodeMarks, edgeMarks, costs, flow);
			}
		}

		/// <summary>
		/// Carries a fixed message and no data; it exists only to trigger the fallback in Q.
		/// </summary>
		[Serializable]
		internal sealed class UnknownPredecessorException : Exception {
			internal UnknownPredecessorException() : base("Unknown predecessor type !") {
			}
		}
	}
}
