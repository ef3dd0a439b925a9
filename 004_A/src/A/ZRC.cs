/*
 * Holds one edge's port candidates, with index 0 for the source end and 1 for the target end in
 * every array. The constructor gathers each end's candidates from a graph provider, an RHE
 * constraint and the end node's ERC set. P() then splits them into all candidates and fixed ones
 * (H set), and CreatePositionMaps gives each fixed candidate an absolute position. Lookups match
 * candidates to a step between two cells through Matches and, for fixed ones, to the step's
 * interval. L and S with a path pass the matched candidates to the node's ERC set.
 */
using System;

namespace A {
	
	internal class ZRC {
		private FZE graph;
		private ABE edge;
		/// <summary>
		/// Raw per-end lists kept so that P() can rebuild candidates and fixedCandidates from them
		/// at any time.
		/// </summary>
		private DBE[] collectedCandidates;
		private DBE[] candidates;
		private DBE[] fixedCandidates;
		private ERC[] nodeCandidates;
		private VAC sourcePositions;
		private VAC targetPositions;
		internal ZRC(ABE edge) {
			graph = (FZE)edge.H;
			this.edge = edge;
			candidates = new DBE[2];
			collectedCandidates = new DBE[2];
			fixedCandidates = new DBE[2];
			nodeCandidates = new ERC[2];
			CollectCandidates(true);
			CollectCandidates(false);
			// P() must run before CreatePositionMaps, which reads the fixedCandidates it fills.
			P();
			CreatePositionMaps();
		}
		private void CollectCandidates(bool source) {
			int index = source ? 0 : 1;
			DBE collected = null;
			// The provider key differs per end, EHE.V for the source and EHE.I for the target.
			object key = source ? (object)EHE.V : (object)EHE.I;
			OBE provider = graph.RE(key);
			if (provider != null) {
				DES list = PAC.S(provider.Q(edge));
				if (list != null) {
					collected = new IES(list);
				}
			}
			RHE constraint = source ? RHE.CE(graph, edge) : RHE.NE(graph, edge);
			if (constraint != null) {
				EHE candidate = CreateCandidate(constraint, source);
				// A constraint adds one candidate, creating the list if the provider gave none.
				if (collected == null) {
					collected = new IES(1);
				}
				collected.M((object)candidate);
			}
			KSE node = source ? edge.O : edge.G;
			ERC nodeSet = ERC.S(node);
			nodeCandidates[index] = nodeSet;
			bool empty = collected == null || collected.G;
			DBE result;
			// With nothing collected, the end falls back to the node set's P() list, or to null
			// when the node has no set.
			if (empty) {
				result = nodeSet != null ? nodeSet.P() : null;
			} else {
				if (nodeSet != null) {
					collected.ZE(nodeSet.S());
				}
				result = collected;
			}
			collectedCandidates[index] = result;
		}
		private EHE CreateCandidate(RHE constraint, bool source) {
			// A W constraint uses direction 0xFF, otherwise J is taken as a signed byte. When D is
			// set, the candidate also gets the edge's end point from DN or JN.
			int direction = constraint.W ? 0xFF : (sbyte)constraint.J;
			if (constraint.D) {
				RY point = source ? graph.DN(edge) : graph.JN(edge);
				return EHE.NE(point.T, point.R, (MME)direction);
			}
			return EHE.NE((MME)direction);
		}
		public virtual void P() {
			// A null collected list leaves both lists as the shared PAC.cdw instead of null, so
			// callers can iterate without a null check.
			if (collectedCandidates[0] == null) {
				candidates[0] = PAC.cdw;
				fixedCandidates[0] = PAC.cdw;
			} else {
				// The copy is extended with the node set's current S() on each call, so what the
				// ERC set reports is read again every time.
				candidates[0] = new IES((DES)collectedCandidates[0]);
				if (nodeCandidates[0] != null) {
					candidates[0].ZE(nodeCandidates[0].S());
				}
				fixedCandidates[0] = S(candidates[0]);
			}
			if (collectedCandidates[1] == null) {
				candidates[1] = PAC.cdw;
				fixedCandidates[1] = PAC.cdw;
			} else {
				candidates[1] = new IES((DES)collectedCandidates[1]);
				if (nodeCandidates[1] != null) {
					candidates[1].ZE(nodeCandidates[1].S());
				}
				fixedCandidates[1] = S(candidates[1]);
			}
		}
		public virtual DBE S(DBE list) {
			if (list == null) {
				return PAC.cdw;
			}
			DBE result = new IES(list.Count);
			HG cursor = list.HE();
			while (cursor.I) {
				EHE candidate = (EHE)cursor.Z();
				if (candidate.H) {
					result.M((object)candidate);
				}
			}
			return result;
		}
		/// <summary>
		/// For the target end the cells are swapped, so Matches always receives the cell at the
		/// candidate's own node end first. The result list is created only on the first match.
		/// </summary>
		public virtual DBE S(DBE list, PW first, PW second, bool source) {
			if (list == null || list.G) {
				return PAC.cdw;
			}
			DBE result = null;
			HG cursor = list.HE();
			while (cursor.I) {
				EHE candidate = (EHE)cursor.Z();
				PW from = source ? first : second;
				PW to = source ? second : first;
				if (Matches(from, to, candidate)) {
					if (result == null) {
						result = new IES(5);
					}
					result.M((object)candidate);
				}
			}
			if (result == null) {
				return PAC.cdw;
			}
			return result;
		}
		public virtual DBE P(LW path, bool source) {
			// A path needs at least two entries. The source uses entries 0 and 1, the target
			// count-2 and count-1, and with two entries both read 0 and 1.
			int count = path.Z();
			KO first = path.F(source ? 0 : count - 2);
			KO second = path.F(source ? 1 : count - 1);
			return S(first.O, second.O, second.W, source);
		}
		public virtual DBE S(PW first, PW second, CW interval, bool source) {
			int index = source ? 0 : 1;
			if (candidates[index] == null) {
				return PAC.cdw;
			}
			// An empty list is returned as it is, and a null one as PAC.cdw.
			if (candidates[index].G) {
				return candidates[index];
			}
			DBE matching = S(candidates[index], first, second, source);
			if (matching.G) {
				return PAC.cdw;
			}
			DBE result = new IES(matching.Count);
			XG range = interval.I;
			HG cursor = matching.HE();
			while (cursor.I) {
				EHE candidate = (EHE)cursor.Z();
				if (candidate.H) {
					RY position = S(candidate, source);
					double coordinate = interval.R ? position.R : position.T;
					// A fixed candidate is kept only if the range has F of 0 and L equal to its
					// coordinate. At coordinate 12, a range with F 0 and L 12 passes and any other
					// range drops it. Non-fixed candidates are always kept.
					if (range.F == 0d && range.L == coordinate) {
						result.M((object)candidate);
					}
				} else {
					result.M((object)candidate);
				}
			}
			return PAC.S(result);
		}
		private void CreatePositionMaps() {
			DBE sourceList = fixedCandidates[0];
			DBE targetList = fixedCandidates[1];
			// Only fixed candidates are entered, so position lookups are meant for them.
			if (sourceList != null) {
				sourcePositions = new VAC(sourceList.Count);
				HG cursor = sourceList.HE();
				while (cursor.I) {
					EHE candidate = (EHE)cursor.Z();
					RY position = GetPosition(candidate, edge.O);
					sourcePositions.D(candidate, position);
				}
			}
			if (targetList != null) {
				targetPositions = new VAC(targetList.Count);
				HG cursor = targetList.HE();
				while (cursor.I) {
					EHE candidate = (EHE)cursor.Z();
					RY position = GetPosition(candidate, edge.G);
					targetPositions.D(candidate, position);
				}
			}
		}
		public virtual DBE L(bool source) {
			return candidates[source ? 0 : 1];
		}
		public virtual DBE P(bool source) {
			return fixedCandidates[source ? 0 : 1];
		}
		public virtual RY S(EHE candidate, bool source) {
			if (source) {
				if (sourcePositions != null) {
					return (RY)sourcePositions.M(candidate);
				}
				return null;
			}
			if (targetPositions != null) {
				return (RY)targetPositions.M(candidate);
			}
			return null;
		}
		public virtual void L(LW path, bool source) {
			int index = source ? 0 : 1;
			ERC nodeSet = nodeCandidates[index];
			if (nodeSet != null) {
				DBE matching = P(path, source);
				HG cursor = matching.HE();
				while (cursor.I) {
					EHE candidate = (EHE)cursor.Z();
					// Each candidate matching the path's end step is passed to the node set's S.
					// The S(path, source) overload below passes them to its P instead.
					nodeSet.S(candidate);
				}
			}
		}
		public virtual void S(LW path, bool source) {
			ERC nodeSet = nodeCandidates[source ? 0 : 1];
			if (nodeSet != null) {
				DBE matching = P(path, source);
				HG cursor = matching.HE();
				while (cursor.I) {
					EHE candidate = (EHE)cursor.Z();
					nodeSet.P(candidate);
				}
			}
		}
		private static bool Matches(PW from, PW to, EHE candidate) {
			// Each of the four directions compares one pair of cell members. Any other J,
			// including 0xFF, matches every step.
			if (candidate.J == MME.S) {
				return from.BE == to.SE;
			}
			if (candidate.J == MME.T) {
				return from.SE == to.BE;
			}
			if (candidate.J == MME.P) {
				return from.EE == to.W;
			}
			if (candidate.J == MME.L) {
				return from.W == to.EE;
			}
			return true;
		}
		private static RY GetPosition(EHE candidate, KSE node) {
			FZE nodeGraph = (FZE)node.H;
			RY center = nodeGraph.WC(node);
			// The offsets U and O are relative to the node center. A center (100, 50) with U -10
			// and O 20 gives (90, 70).
			double x = center.T + candidate.U;
			double y = center.R + candidate.O;
			return new RY(x, y);
		}
	}
}
