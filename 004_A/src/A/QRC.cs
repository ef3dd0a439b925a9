/*
 * Adds a port cost to edge routing, one edge at a time. NE loads the edge's candidates from
 * BE.Q(edge) and switches itself off when the penalty RS is not positive or neither end has
 * candidates. Otherwise it marks on EE the cells lying under fixed port positions. RE settles
 * atSource, and TE and LE then charge portPenalty at source and target crossings, lowered to the
 * cheapest matching candidate's BE. HE and PE turn fixed port coordinates into single-point
 * intervals and start entries, and QE writes the chosen ports into each routed path. The cost
 * methods read fields that NE sets, so NE must run before them.
 */
using System;

namespace A {
	
	internal class QRC : RO, WG {
		/// <summary>
		/// Candidates of the edge being routed. NE reloads it and ME clears it.
		/// </summary>
		private ZRC portCandidates;
		private bool hasSourceCandidates;
		private bool hasTargetCandidates;
		private DBE targetCandidates;
		private double portPenalty;
		/// <summary>
		/// Set by RE for the entry being expanded and read by TE. It is stored in a field because
		/// TE's signature carries no such flag.
		/// </summary>
		private bool atSource;
		/// <summary>
		/// False when the penalty is not positive or neither end has candidates. Every cost method
		/// checks it first, because the candidate fields may then be stale or null.
		/// </summary>
		private bool enabled;
		public QRC() {
		}
		protected internal override void SE(AW setup) {
			base.SE(setup);
			// ME removes the entry that is registered here under ERC.bya.
			setup.K.LC(ERC.bya, TJC.L());
		}
		protected internal override void ME() {
			BE.K.TC(ERC.bya);
			base.ME();
			portCandidates = null;
			targetCandidates = null;
		}
		protected internal override void NE(IW context) {
			base.NE(context);
			ABE edge = context.BE;
			FZE graph = BE.K;
			portPenalty = context.EE.U.RS;
			// A zero or negative penalty disables this edge before any candidate lookup, so no
			// cells are marked and no cost is charged.
			if (portPenalty <= 0d) {
				enabled = false;
				return;
			}
			portCandidates = BE.Q(edge);
			// P() rebuilds the candidate lists from the collected ones plus what the node sets
			// return now, so each edge sees the current node sets.
			portCandidates.P();
			DBE sourceList = portCandidates.L(true);
			hasSourceCandidates = sourceList != null && !sourceList.G;
			DBE targetList = portCandidates.L(false);
			hasTargetCandidates = targetList != null && !targetList.G;
			enabled = hasSourceCandidates || hasTargetCandidates;
			if (!enabled) {
				return;
			}
			// Fixed source positions mark cells through EE.CE and fixed target positions through
			// EE.RE.
			DBE fixedSource = portCandidates.P(true);
			if (fixedSource.Count > 0) {
				MarkPortCells(graph, edge, fixedSource, true);
			}
			targetCandidates = portCandidates.P(false);
			if (targetCandidates.Count > 0) {
				MarkPortCells(graph, edge, targetCandidates, false);
				// Registration happens only when there are fixed target candidates, which is the
				// same condition under which AE and IE call LE on context.U.
				context.U.PE(this);
			}
		}
		private void MarkPortCells(FZE graph, ABE edge, DBE list, bool source) {
			// O is the source node and G the target node, matching how ZRC builds its position
			// maps.
			KSE node = source ? edge.O : edge.G;
			FQE bounds = graph.IC(node);
			HG cursor = list.HE();
			while (cursor.I) {
				RY position = portCandidates.S((EHE)cursor.Z(), source);
				// Positions for which AY.TE returns true against the node's bounds are skipped.
				// Only the others mark the cells that a zero-size AY at that point touches.
				if (AY.TE(bounds.R, bounds.K, bounds.F, bounds.V, position.T, position.R)) {
					continue;
				}
				DBE cells = BE.V.FV.U(new AY(position.T, position.R, 0d, 0d));
				HG cellCursor = cells.HE();
				while (cellCursor.I) {
					PW cell = (PW)cellCursor.Z();
					if (!source) {
						EE.RE(cell);
					} else {
						EE.CE(cell);
					}
				}
			}
		}
		protected internal override void AE(IW context) {
			base.AE(context);
			if (enabled && targetCandidates.Count > 0) {
				context.U.LE(this);
			}
		}
		protected internal override void IE(IW context) {
			base.IE(context);
			if (enabled && targetCandidates.Count > 0) {
				context.U.LE(this);
			}
		}
		internal override void RE(KO entry, PW cell, CW[] intervals, SG[] sides, double[] costs, double[] maxCosts) {
			if (!enabled) {
				// Both penalties are still recorded as 0 so the cost names appear, and base.RE is
				// not run.
				JE("source port penalty", 0d, false);
				JE("target port penalty", 0d, false);
				return;
			}
			atSource = hasSourceCandidates;
			KO current = entry;
			// atSource stays true only while every cell on the chain entry, entry.G and so on
			// passes EE.PE. One cell that fails clears it for the whole call.
			while (atSource && current != null) {
				atSource = EE.PE(current.O);
				current = current.G;
			}
			base.RE(entry, cell, intervals, sides, costs, maxCosts);
		}
		/// <summary>
		/// Source cost starts at portPenalty and drops to the lowest BE among candidates matching
		/// this step. With a penalty of 5 and candidates at 2 and 7 it is 2, and with no match it
		/// stays 5.
		/// </summary>
		protected override double TE(KO entry, PW cell, CW interval, SG side, double maxCost) {
			PW entryCell = entry.O;
			double sourceCost = 0d;
			if (atSource) {
				sourceCost = portPenalty;
				DBE matching = portCandidates.S(entryCell, cell, interval, true);
				HG cursor = matching.HE();
				while (cursor.I) {
					EHE candidate = (EHE)cursor.Z();
					sourceCost = System.Math.Min(sourceCost, candidate.BE);
				}
			}
			DE("source port penalty", sourceCost, false);
			// When the source cost alone exceeds maxCost, the target lookup is skipped and that
			// cost is returned.
			if (sourceCost > maxCost) {
				return sourceCost;
			}
			double targetCost = 0d;
			// The target cost applies only on the step that enters an EE.FE cell from a cell that
			// is not one.
			if (hasTargetCandidates && !EE.FE(entryCell) && EE.FE(cell)) {
				targetCost = portPenalty;
				DBE matching = portCandidates.S(entryCell, cell, interval, false);
				HG cursor = matching.HE();
				while (cursor.I) {
					EHE candidate = (EHE)cursor.Z();
					targetCost = System.Math.Min(targetCost, candidate.BE);
				}
			}
			DE("target port penalty", targetCost, false);
			return sourceCost + targetCost;
		}
		public virtual void HE(KO entry, PW cell, CW interval, DBE result, IW context) {
			// For steps into an EE.FE cell, each fixed target candidate matching the step gives a
			// zero-length interval at its coordinate. R picks the position's R value, otherwise T,
			// and only coordinates that interval.I accepts are added.
			if (targetCandidates.Count > 0 && context.FE(cell)) {
				DBE matching = portCandidates.S(targetCandidates, entry.O, cell, false);
				HG cursor = matching.HE();
				while (cursor.I) {
					EHE candidate = (EHE)cursor.Z();
					RY position = portCandidates.S(candidate, false);
					double coordinate = interval.R ? position.R : position.T;
					if (interval.I.K(coordinate)) {
						result.M((object)new CW(coordinate, coordinate, interval.Z, interval.R));
					}
				}
			}
		}
		protected internal override double LE(KO entry) {
			if (!enabled) {
				return 0d;
			}
			KO previous = entry.G;
			double cost = 0d;
			// A cost is owed only when the previous cell passes EE.PE, meaning the entry leaves a
			// source-marked cell. A first entry with no predecessor costs 0.
			if (previous == null || !hasSourceCandidates || !EE.PE(previous.O)) {
				return cost;
			}
			cost = portPenalty;
			// entry.W is the interval used for the step from previous.O to entry.O.
			DBE matching = portCandidates.S(previous.O, entry.O, entry.W, true);
			HG cursor = matching.HE();
			while (cursor.I) {
				EHE candidate = (EHE)cursor.Z();
				cost = System.Math.Min(cost, candidate.BE);
			}
			return cost;
		}
		protected internal override void PE(DBE result) {
			if (!enabled) {
				return;
			}
			DBE sourceList = portCandidates.P(true);
			// Only fixed source candidates can seed starts, so with none this adds nothing.
			if (sourceList.G) {
				return;
			}
			IW context = EE;
			int count = context.SE();
			for (int i = 0; i < count; i++) {
				PW cell = context.NE(i);
				KO start = new KO(cell);
				OG partition = BE.V.FV;
				HG neighbors = partition.H(cell).HE();
				while (neighbors.I) {
					PW neighbor = (PW)neighbors.Z();
					// Neighbours that pass EE.PE are skipped, so starts are placed only on steps
					// that leave these cells.
					if (context.PE(neighbor)) {
						continue;
					}
					CW interval = VW.S(cell, neighbor);
					DBE matching = portCandidates.S(sourceList, cell, neighbor, true);
					HG cursor = matching.HE();
					while (cursor.I) {
						EHE candidate = (EHE)cursor.Z();
						RY position = portCandidates.S(candidate, true);
						double coordinate = interval.R ? position.R : position.T;
						// Each accepted port coordinate becomes an entry on the neighbour whose
						// predecessor is the shared start KO on the cell, and whose W is the
						// single-point interval.
						if (interval.I.K(coordinate)) {
							AQE direction = VW.S(start, neighbor);
							CW point = new CW(coordinate, coordinate, interval.Z, interval.R);
							KO entry = new KO(neighbor);
							entry.BE = direction;
							entry.W = point;
							entry.G = start;
							result.M((object)entry);
						}
					}
				}
			}
		}
		protected internal override void QE(ZW result) {
			base.QE(result);
			YBE edges = EE.G;
			while (edges.O) {
				ABE edge = edges.PE;
				LW path = result.I(edge);
				if (path != null) {
					ZRC edgeCandidates = BE.Q(edge);
					// L passes the candidates matching the path's first and last steps to the end
					// nodes' ERC sets, before the ports are assigned.
					edgeCandidates.L(path, true);
					edgeCandidates.L(path, false);
					AssignPort(path, edgeCandidates, true);
					AssignPort(path, edgeCandidates, false);
				}
				// Advancing the cursor last keeps the edges without a path in the loop as well.
				edges.G();
			}
		}
		private void AssignPort(LW path, ZRC edgeCandidates, bool source) {
			// Only fixed candidates carry a position. The first one that matches the path's end
			// step is taken, and non-fixed matches set nothing.
			DBE matching = edgeCandidates.P(path, source);
			if (matching.Count > 0) {
				DBE fixedMatching = edgeCandidates.S(matching);
				EHE candidate = fixedMatching.Count > 0 ? (EHE)fixedMatching.NS(0) : null;
				if (candidate != null) {
					RY position = edgeCandidates.S(candidate, source);
					NG pathInfo = EE.IE.F(path);
					if (source) {
						// PE holds the source position and LE the target position on the path's
						// NG.
						pathInfo.PE = position;
					} else {
						pathInfo.LE = position;
					}
				}
			}
		}
	}
}
