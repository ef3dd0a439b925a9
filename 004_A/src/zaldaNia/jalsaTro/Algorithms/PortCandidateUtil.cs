using p;

namespace zaldaNia.jalsaTro.Algorithms {
	/// <summary>
	/// Helper methods for port candidates of edges.
	/// </summary>
	internal sealed class PortCandidateUtil {
		private PortCandidateUtil() {
		}

		/// <summary>
		/// Returns a copy of the port candidates registered for the source or
		/// target of the given edge, or <c>null</c> if there are none.
		/// </summary>
		public static nP GetPortCandidates(Graph graph, LZ edge, bool source) {
			object key;
			if (source) {
				key = yT.kt;
			} else {
				key = yT.ku;
			}
			Lc provider = graph.nh(key);
			nP candidates = null;
			if (provider != null) {
				candidates = (nP)provider.n(edge);
				if (candidates != null) {
					candidates = new nx(candidates);
				}
			}
			return candidates;
		}

		/// <summary>
		/// Packs four flags into a bit mask whose bit order differs from the array order: flag 1
		/// maps to 4 and flag 2 maps to 2. FromDirections uses the same mapping, so the two stay
		/// inverse.
		/// </summary>
		private static int ToDirections(bool[] flags) {
			int directions = 0;
			if (flags[0]) {
				directions |= 1;
			}
			if (flags[1]) {
				directions |= 4;
			}
			if (flags[2]) {
				directions |= 2;
			}
			if (flags[3]) {
				directions |= 8;
			}
			return directions;
		}

		private static bool[] FromDirections(int directions) {
			bool[] flags = new bool[4];
			if ((directions & 1) != 0) {
				flags[0] = true;
			}
			if ((directions & 4) != 0) {
				flags[1] = true;
			}
			if ((directions & 2) != 0) {
				flags[2] = true;
			}
			if ((directions & 8) != 0) {
				flags[3] = true;
			}
			return flags;
		}

		private static int CountSet(bool[] flags) {
			int count = 0;
			for (int i = 0; i < flags.Length; i++) {
				if (flags[i]) {
					count++;
				}
			}
			return count;
		}

		private static bool HaveCommonDirection(yT first, yT second) {
			if (first.p(yL.F) && second.p(yL.F)) {
				return true;
			}
			if (first.p(yL.j) && second.p(yL.j)) {
				return true;
			}
			if (first.p(yL.W) && second.p(yL.W)) {
				return true;
			}
			// The last direction is compared like the others, so two candidates agree whenever
			// they share any one of the four directions.
			if (first.p(yL.Q)) {
				return second.p(yL.Q);
			}
			return false;
		}

		private static yT CreateCandidate(yT candidate, int directions) {
			// Keeps the candidate's fixed offsets when it has them and replaces only its
			// directions.
			if (candidate.g) {
				return yT.b(candidate.Q, candidate.N, (yL)directions, candidate.w);
			}
			return yT.S((yL)directions, candidate.w);
		}

		/// <summary>
		/// Adds a candidate for the port constraint of the source or target of
		/// the given edge to the given collection, which is created if needed.
		/// </summary>
		public static nP AddConstraintCandidate(aq graph, LZ edge, nP candidates, bool source) {
			Dn constraint;
			if (source) {
				constraint = Dn.W(graph, edge);
			} else {
				constraint = Dn.l(graph, edge);
			}
			if (constraint == null) {
				return candidates;
			}
			yT candidate = yT.V(constraint);
			// For this kind of constraint, the candidate is rebuilt from the edge's current end
			// point, taken from the source or target end.
			if (constraint.h) {
				Ly point;
				if (source) {
					point = graph.ny(edge).K;
				} else {
					point = graph.ny(edge).n;
				}
				candidate = yT.F(point.V, point.bi, candidate.V);
			}
			if (candidates == null) {
				candidates = new nx(1);
			}
			candidates.Add(candidate);
			return candidates;
		}
	}
}
