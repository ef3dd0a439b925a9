/*
 * Part of a partial class that finds a cheapest path between two nodes by alternating one
 * expansion from each end, keeping per-node and per-edge values in shared members between steps.
 * The search rejects neighbors that break ordering limits along chains of predecessor and
 * successor edges, adds optional deviation, space and penalty terms to edge costs, and can split
 * nodes into copies while searching when FD is positive. After the search, path edges between
 * copies of one node are dropped and the copies' edges are moved back onto the node they map to.
 * Other methods gather edges into a flag map and run a sequence of calls under a temporary mode
 * and mark registration, restoring both afterwards.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
namespace A {
	public partial class MRU : ZF {
		/// <summary>
		/// Returns true only when every item from info.W(atSource) has at least one of three MAU
		/// flags chosen by side, axis and direction; source and target use mirrored sets, e.g.
		/// horizontal and greater checks T, U, O at the source but Q, U, O at the target.
		/// </summary>
		private bool T(YLE info, bool atSource, bool horizontal, bool greater) {
			LBU candidates = info.W(atSource);
			// A null or empty collection puts no restriction on the bound, so the caller keeps the
			// box edge.
			if (candidates == null || candidates.L) {
				return true;
			}
			// Results are ANDed, so a single item lacking all three flags makes the answer false.
			bool result = true;
			TN cursor = candidates.HU();
			while (cursor.S) {
				JYU item = (JYU)cursor.V();
				if (atSource) {
					if (horizontal) {
						if (greater) {
							result &= item.F(MAU.T) || item.F(MAU.U) || item.F(MAU.O);
						}
						else {
							result &= item.F(MAU.Q) || item.F(MAU.U) || item.F(MAU.O);
						}
					}
					else {
						if (greater) {
							result &= item.F(MAU.O) || item.F(MAU.T) || item.F(MAU.Q);
						}
						else {
							result &= item.F(MAU.U) || item.F(MAU.T) || item.F(MAU.Q);
						}
					}
				}
				else {
					if (horizontal) {
						if (greater) {
							result &= item.F(MAU.Q) || item.F(MAU.U) || item.F(MAU.O);
						}
						else {
							result &= item.F(MAU.T) || item.F(MAU.U) || item.F(MAU.O);
						}
					}
					else {
						if (greater) {
							result &= item.F(MAU.U) || item.F(MAU.T) || item.F(MAU.Q);
						}
						else {
							result &= item.F(MAU.O) || item.F(MAU.T) || item.F(MAU.Q);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Bidirectional search from source and target; returns the path built at the cheapest
		/// meeting found, or an empty UB when the two sides never meet.
		/// </summary>
		private UB T(Graph graph, FP source, FP target, bool directed, DB costs, YLE info) {
			HH edge = info.U();
			// sourceRight and sourceBelow compare the LO and MO values of the edge's M end with
			// those of its L end, and choose which side of each box faces the other end.
			bool sourceRight = EU.LO (edge.M) > EU.LO (edge.L);
			bool sourceBelow = EU.MO (edge.M) > EU.MO (edge.L);
			// A bound keeps the end's coordinate or far edge when it faces the other end or when
			// the flag check above accepts; otherwise it opens to MinValue or MaxValue. With
			// sourceRight true, sourceMinX is always LO(M), while sourceMaxX is LO(M)+UQ(M) only
			// if T(info, true, true, true) holds.
			double sourceMinX = sourceRight || this.T(info, true, true, sourceRight) ? EU.LO (edge.M) : double.MinValue;
			double sourceMaxX = !sourceRight || this.T(info, true, true, sourceRight) ? EU.LO (edge.M) + EU.UQ (edge.M) : double.MaxValue;
			double targetMinX = !sourceRight || this.T(info, false, true, sourceRight) ? EU.LO (edge.L) : double.MinValue;
			double targetMaxX = sourceRight || this.T(info, false, true, sourceRight) ? EU.LO (edge.L) + EU.UQ (edge.L) : double.MaxValue;
			double sourceMinY = sourceBelow || this.T(info, true, false, sourceBelow) ? EU.MO (edge.M) : double.MinValue;
			double sourceMaxY = !sourceBelow || this.T(info, true, false, sourceBelow) ? EU.MO (edge.M) + EU.TQ (edge.M) : double.MaxValue;
			double targetMinY = !sourceBelow || this.T(info, false, false, sourceBelow) ? EU.MO (edge.L) : double.MinValue;
			double targetMaxY = sourceBelow || this.T(info, false, false, sourceBelow) ? EU.MO (edge.L) + EU.TQ (edge.L) : double.MaxValue;
			GKO forwardQueue;
			GKO backwardQueue;
			FP node;
			FP neighbor;
			UB path = null;
			// Per-node and per-edge stores are reset before the search: state 0, both distances
			// infinity, stored extra cost 0.
			LD.SU(0);
			ZD.SU(double.PositiveInfinity);
			TC.SU(double.PositiveInfinity);
			UC.SU(0.0d);
			double forwardDistance;
			double backwardDistance;
			// Both weights default to 1; when GW and FW are both set they share NW, e.g. NW 0.3
			// gives deviation 0.3 and space 0.7.
			double deviationWeight = 1.0d;
			double spaceWeight = 1.0d;
			if (GW && FW) {
				deviationWeight = NW;
				spaceWeight = 1.0d - deviationWeight;
			}
			bool done = false;
			bool bounded = false;
			bool forwardStep;
			double bestCost = double.PositiveInfinity;
			if (directed) {
				throw new InvalidOperationException ("No logic for directed graphs.");
			}
			BB forwardMap = YSO.O();
			forwardQueue = new GKO(graph.TE, forwardMap, forwardMap);
			BB backwardMap = YSO.O();
			backwardQueue = new GKO(graph.TE, backwardMap, backwardMap);
			// Both ends start at distance 0; the values 64 and 16 written here are the ones the
			// neighbor switch later tests to tell which side has reached a node.
			forwardQueue.Q(source, 0.0d);
			LD.L(source, 64);
			backwardQueue.Q(target, 0.0d);
			LD.L(target, 16);
			backwardDistance = 0.0d;
			forwardDistance = 0.0d;
			if (DC) {
				this.J();
			}
			// Each maxDeviation is the larger distance from the center to the two bounds on that
			// axis, and it normalizes the deviation term.
			RR center = this.T(FU);
			double maxDeviationX = System.Math.Max (System.Math.Abs (center.T - YD), System.Math.Abs (center.T - VD));
			double maxDeviationY = System.Math.Max (System.Math.Abs (center.U - RD), System.Math.Abs (center.U - GD));
			double maxDeviation = 0.0d;
			bool finished;
			// Each round does at most one forward and one backward expansion; the loop ends once
			// both queues are empty or the cost bound fired.
			for (; !done; done = finished) {
				forwardStep = false;
				while (!forwardQueue.G && !forwardStep) {
					forwardStep = true;
					forwardDistance = forwardQueue.V;
					// When the smallest forward key plus the last backward distance exceeds the
					// best meeting cost, expansion stops and bounded also skips the backward step
					// and ends the loop.
					if (forwardDistance + backwardDistance > bestCost) {
						bounded = true;
						break;
					}
					node = (FP)forwardQueue.K();
					// Nodes holding 192 are skipped as neighbors by the state != 192 test below.
					LD.L(node, 192);
					TOO nodeInfo = (TOO)FE.R(node);
					// limitX starts at the source box side facing the target; for a node whose
					// info has OU true, the walk follows predecessor edges back to the first info
					// with OU false and takes its Z or TU instead.
					double limitX = sourceRight ? sourceMaxX : sourceMinX;
					if (M() && nodeInfo != null && nodeInfo.OU()) {
						TOO chainInfo = nodeInfo;
						FP chainNode = node;
						while (chainInfo != null && chainInfo.OU()) {
							HH chainEdge = (HH)PD.R(chainNode);
							chainNode = chainEdge == null ? null : chainEdge.Z(chainNode);
							chainInfo = chainNode == null ? null : (TOO)FE.R(chainNode);
						}
						if (chainInfo != null) {
							limitX = sourceRight ? chainInfo.Z() : chainInfo.TU();
						}
					}
					double limitY = sourceBelow ? sourceMaxY : sourceMinY;
					// Same walk on the Y axis, but through infos with OU false until one with OU
					// true.
					if (I() && nodeInfo != null && !nodeInfo.OU()) {
						TOO chainInfo = nodeInfo;
						FP chainNode = node;
						while (chainInfo != null && !chainInfo.OU()) {
							HH chainEdge = (HH)PD.R(chainNode);
							chainNode = chainEdge == null ? null : chainEdge.Z(chainNode);
							chainInfo = chainNode == null ? null : (TOO)FE.R(chainNode);
						}
						if (chainInfo != null) {
							limitY = sourceBelow ? chainInfo.Z() : chainInfo.TU();
						}
					}
					// maxDeviation follows the node's OU value and keeps its previous value when
					// the node has no info.
					if (GW && nodeInfo != null) {
						bool vertical = nodeInfo.OU();
						maxDeviation = vertical ? maxDeviationY : maxDeviationX;
					}
					double nodeSpace = 0.0d;
					if (FW && nodeInfo != null) {
						nodeSpace = this.T(node);
					}
					// Edges are walked first through the YU list via EU, then, if KU is positive,
					// through the VU list via OU.
					bool outEdges = true;
					HH current = node.YU;
					while (true) {
						if (current == null) {
							if (!outEdges || node.KU <= 0) {
								break;
							}
							outEdges = false;
							current = node.VU;
						}
						neighbor = current.Z(node);
						int state = LD.H(neighbor);
						TOO neighborInfo = (TOO)FE.R(neighbor);
						// Neighbors without info always pass; otherwise M() and I() require the
						// neighbor's Z..TU interval to lie between the limit and the target bound,
						// e.g. sourceRight false, limitX 10, targetMaxX 50 accepts an OU-false
						// neighbor with Z 12 and TU 40.
						bool allowed = !P() || neighborInfo == null;
						if (!allowed && M()) {
							allowed = neighborInfo.OU() && !I() || !neighborInfo.OU() && (!sourceRight && neighborInfo.Z() >= limitX && neighborInfo.TU() <= targetMaxX || sourceRight && neighborInfo.TU() <= limitX && neighborInfo.Z() >= targetMinX);
						}
						if (!allowed && I()) {
							allowed = !neighborInfo.OU() && !M() || neighborInfo.OU() && (!sourceBelow && neighborInfo.Z() >= limitY && neighborInfo.TU() <= targetMaxY || sourceBelow && neighborInfo.TU() <= limitY && neighborInfo.Z() >= targetMinY);
						}
						if (state != 192) {
							if (allowed) {
								double cost = 0.0d;
								EOO penalty = null;
								double edgeCost = costs.F(current);
								cost = forwardDistance + edgeCost;
								// Extra cost starts from the value stored for this edge; when GW
								// applies the deviation term replaces it, then space and penalty
								// terms are added and the total is stored back.
								double extraCost = UC.F(current);
								if (GW && nodeInfo != null && neighborInfo != null) {
									bool vertical = nodeInfo.OU();
									double centerCoord = vertical ? center.U : center.T;
									double neighborCoord = vertical ? neighborInfo.L() : neighborInfo.M();
									// Example: center 100, neighbor 130, maxDeviation 50, weight 1
									// gives 30/101, about 0.297; the +1 keeps the divisor positive
									// when maxDeviation is 0.
									double deviationCost = deviationWeight * (System.Math.Abs (centerCoord - neighborCoord) / (2.0d * maxDeviation + 1.0d));
									extraCost = deviationCost;
								}
								if (FW && nodeInfo != null && neighborInfo != null) {
									bool vertical = nodeInfo.OU();
									double space = vertical ? neighborInfo.U.U - neighborInfo.car.U : neighborInfo.U.T - neighborInfo.car.T;
									// Positive when the neighbor has less room than the node:
									// nodeSpace 20, space 10, weight 1 gives 10/41, about 0.244;
									// negative when it has more.
									double spaceCost = spaceWeight * ((nodeSpace - space) / (2.0d * nodeSpace + 1.0d));
									extraCost += spaceCost;
								}
								if (DC) {
									penalty = (EOO)FE.R(neighbor);
									if (penalty != null) {
										extraCost += penalty.K();
									}
								}
								cost += extraCost;
								UC.M (current, extraCost);
								switch (state) {
								case 192 : 
								
									break;
								
								// A node not yet reached may be split by OEU first, then is queued
								// with its cost, tagged 64 and given this edge as predecessor.
								case 0 : 
								
									if (this.ZUU()) {
										this.OEU(neighbor, node, BD, source, target, costs);
									}
									forwardQueue.Q(neighbor, cost);
									ZD.M(neighbor, cost);
									LD.L(neighbor, 64);
									PD.P(neighbor, current);
									break;
								
								case 64 : 
								
									// Already queued forward: the key, distance and predecessor
									// change only when the new cost is lower.
									if (cost < forwardQueue.H(neighbor)) {
										forwardQueue.W(neighbor, cost);
										ZD.M(neighbor, cost);
										PD.P(neighbor, current);
									}
									break;
								
								// The backward side already reached this neighbor, so this is a
								// meeting; its total is forward cost plus the stored backward
								// distance, and the path is rebuilt only when that beats bestCost.
								case 16 : 
								case 144 : 
								
									bool connectable = this.T(node, nodeInfo, neighbor, neighborInfo, true, sourceRight, sourceBelow);
									if (connectable) {
										PD.P(neighbor, current);
										double totalCost = cost + TC.F(neighbor);
										if (totalCost < bestCost) {
											path = this.T(source, neighbor, target);
											bestCost = totalCost;
										}
									}
									break;
								
								}
							}
						}
						// Advances along whichever list is being walked, matching the switch from
						// YU to VU above.
						current = outEdges ? current.EU : current.OU;
					}
				}
				// Starting from bounded lets a bound found in the forward step skip the backward
				// step entirely.
				bool backwardStep = bounded;
				while (!backwardQueue.G && !backwardStep) {
					backwardStep = true;
					backwardDistance = backwardQueue.V;
					if (backwardDistance + forwardDistance > bestCost) {
						bounded = true;
						break;
					}
					node = (FP)backwardQueue.K();
					LD.L(node, 144);
					TOO nodeInfo = (TOO)FE.R(node);
					// Mirrors the forward step on the target box, walking successor edges via MD
					// instead of predecessors.
					double limitX = sourceRight ? targetMinX : targetMaxX;
					if (M() && nodeInfo != null && nodeInfo.OU()) {
						TOO chainInfo = nodeInfo;
						FP chainNode = node;
						while (chainInfo != null && chainInfo.OU()) {
							HH chainEdge = (HH)MD.R(chainNode);
							chainNode = chainEdge == null ? null : chainEdge.Z(chainNode);
							chainInfo = chainNode == null ? null : (TOO)FE.R(chainNode);
						}
						if (chainInfo != null) {
							limitX = sourceRight ? chainInfo.TU() : chainInfo.Z();
						}
					}
					double limitY = sourceBelow ? targetMinY : targetMaxY;
					if (I() && nodeInfo != null && !nodeInfo.OU()) {
						TOO chainInfo = nodeInfo;
						FP chainNode = node;
						while (chainInfo != null && !chainInfo.OU()) {
							HH chainEdge = (HH)MD.R(chainNode);
							chainNode = chainEdge == null ? null : chainEdge.Z(chainNode);
							chainInfo = chainNode == null ? null : (TOO)FE.R(chainNode);
						}
						if (chainInfo != null) {
							limitY = sourceBelow ? chainInfo.TU() : chainInfo.Z();
						}
					}
					if (GW && nodeInfo != null) {
						bool vertical = nodeInfo.OU();
						maxDeviation = vertical ? maxDeviationY : maxDeviationX;
					}
					double nodeSpace = 0.0d;
					if (FW && nodeInfo != null) {
						nodeSpace = this.T(node);
					}
					bool outEdges = true;
					HH current = node.YU;
					while (true) {
						if (current == null) {
							if (!outEdges || node.KU <= 0) {
								break;
							}
							outEdges = false;
							current = node.VU;
						}
						neighbor = current.Z(node);
						int state = LD.H(neighbor);
						TOO neighborInfo = (TOO)FE.R(neighbor);
						bool allowed = !P() || neighborInfo == null;
						if (!allowed && M()) {
							allowed = neighborInfo.OU() && !I() || !neighborInfo.OU() && (!sourceRight && neighborInfo.TU() <= limitX && neighborInfo.Z() >= sourceMinX || sourceRight && neighborInfo.Z() >= limitX && neighborInfo.TU() <= sourceMaxX);
						}
						if (!allowed && I()) {
							allowed = !neighborInfo.OU() && !M() || neighborInfo.OU() && (!sourceBelow && neighborInfo.TU() <= limitY && neighborInfo.Z() >= sourceMinY || sourceBelow && neighborInfo.Z() >= limitY && neighborInfo.TU() <= sourceMaxY);
						}
						if (state != 144) {
							if (allowed) {
								double cost = 0.0d;
								EOO penalty = null;
								double edgeCost = costs.F(current);
								cost = backwardDistance + edgeCost;
								double extraCost = UC.F(current);
								if (GW && nodeInfo != null && neighborInfo != null) {
									bool vertical = nodeInfo.OU();
									double centerCoord = vertical ? center.U : center.T;
									double neighborCoord = vertical ? neighborInfo.L() : neighborInfo.M();
									double deviationCost = deviationWeight * (System.Math.Abs (centerCoord - neighborCoord) / (2.0d * maxDeviation + 1.0d));
									extraCost = deviationCost;
								}
								if (FW && nodeInfo != null && neighborInfo != null) {
									bool vertical = nodeInfo.OU();
									double space = vertical ? neighborInfo.U.U - neighborInfo.car.U : neighborInfo.U.T - neighborInfo.car.T;
									double spaceCost = spaceWeight * ((nodeSpace - space) / (2.0d * nodeSpace + 1.0d));
									extraCost += spaceCost;
								}
								if (DC) {
									penalty = (EOO)FE.R(neighbor);
									if (penalty != null) {
										extraCost += penalty.K();
									}
								}
								cost += extraCost;
								UC.M (current, extraCost);
								switch (state) {
								case 144 : 
								
									break;
								
								// Mirror of the forward case: tag 16, backward distance and
								// successor edge.
								case 0 : 
								
									if (this.ZUU()) {
										this.OEU(neighbor, node, BD, source, target, costs);
									}
									backwardQueue.Q(neighbor, cost);
									TC.M(neighbor, cost);
									LD.L(neighbor, 16);
									MD.P(neighbor, current);
									break;
								
								case 16 : 
								
									if (cost < backwardQueue.H(neighbor)) {
										backwardQueue.W(neighbor, cost);
										TC.M(neighbor, cost);
										MD.P(neighbor, current);
									}
									break;
								
								// Reached from the forward side; the total adds the stored forward
								// distance instead.
								case 64 : 
								case 192 : 
								
									bool connectable = this.T(node, nodeInfo, neighbor, neighborInfo, false, sourceRight, sourceBelow);
									if (connectable) {
										MD.P(neighbor, current);
										double totalCost = cost + ZD.F(neighbor);
										if (totalCost < bestCost) {
											path = this.T(source, neighbor, target);
											bestCost = totalCost;
										}
									}
									break;
								
								}
							}
						}
						current = outEdges ? current.EU : current.OU;
					}
				}
				// Either queue can still hold nodes when bounded ends the loop.
				finished = forwardQueue.G && backwardQueue.G || bounded;
			}
			if (path == null) {
				path = new UB();
			}
			// When splitting is active, path edges between copies of one node are removed before
			// the copies are merged back.
			if (this.ZUU()) {
				this.EEU(path, BD);
				this.UEU(graph, BD);
			}
			return path;
		}

		/// <summary>
		/// Checks that a meeting keeps order: the first OU-false info before the forward side and
		/// the first one after the backward side must be ordered along X, and likewise for OU-true
		/// infos along Y; true when P() is false or either info is null.
		/// </summary>
		private bool T(FP node, TOO nodeInfo, FP neighbor, TOO neighborInfo, bool forward, bool sourceRight, bool sourceBelow) {
			if (!P() || neighborInfo == null || nodeInfo == null) {
				return true;
			}
			if (M()) {
				double limit = double.MaxValue;
				TOO forwardInfo = forward ? nodeInfo : neighborInfo;
				FP forwardNode = forward ? node : neighbor;
				while (forwardInfo != null && forwardInfo.OU()) {
					HH predecessorEdge = (HH)PD.R(forwardNode);
					forwardNode = predecessorEdge == null ? null : (predecessorEdge.Z (forwardNode));
					forwardInfo = forwardNode == null ? null : (TOO)FE.R(forwardNode);
				}
				if (forwardInfo != null) {
					limit = sourceRight ? forwardInfo.Z() : forwardInfo.TU();
				}
				// MaxValue means no suitable info was found behind the forward side, so this axis
				// is not checked.
				if (limit != double.MaxValue) {
					double value;
					TOO backwardInfo = forward ? neighborInfo : nodeInfo;
					FP backwardNode = forward ? neighbor : node;
					while (backwardInfo != null && backwardInfo.OU()) {
						HH successorEdge = (HH)MD.R(backwardNode);
						backwardNode = successorEdge == null ? null : (successorEdge.Z (backwardNode));
						backwardInfo = backwardNode == null ? null : (TOO)FE.R(backwardNode);
					}
					// When both walks reach the same info there is nothing to order.
					if (backwardInfo != null && backwardInfo != forwardInfo) {
						value = sourceRight ? backwardInfo.TU() : backwardInfo.Z();
						// With sourceRight true and limit 40, a value of 30 passes and 45 rejects
						// the meeting.
						bool ordered = sourceRight ? value < limit : value > limit;
						if (!ordered) {
							return false;
						}
					}
				}
			}
			if (I()) {
				double limit = double.MaxValue;
				TOO forwardInfo = forward ? nodeInfo : neighborInfo;
				FP forwardNode = forward ? node : neighbor;
				while (forwardInfo != null && !forwardInfo.OU()) {
					HH predecessorEdge = (HH)PD.R(forwardNode);
					forwardNode = predecessorEdge == null ? null : (predecessorEdge.Z (forwardNode));
					forwardInfo = forwardNode == null ? null : (TOO)FE.R(forwardNode);
				}
				if (forwardInfo != null) {
					limit = sourceBelow ? forwardInfo.Z() : forwardInfo.TU();
				}
				if (limit != double.MaxValue) {
					double value;
					TOO backwardInfo = forward ? neighborInfo : nodeInfo;
					FP backwardNode = forward ? neighbor : node;
					while (backwardInfo != null && !backwardInfo.OU()) {
						HH successorEdge = (HH)MD.R(backwardNode);
						backwardNode = successorEdge == null ? null : (successorEdge.Z (backwardNode));
						backwardInfo = backwardNode == null ? null : (TOO)FE.R(backwardNode);
					}
					if (backwardInfo != null && backwardInfo != forwardInfo) {
						value = sourceBelow ? backwardInfo.TU() : backwardInfo.Z();
						bool ordered = sourceBelow ? value < limit : value > limit;
						if (!ordered) {
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// FD also enables splitting through ZUU and is the cost given to link edges between copies
		/// in OEU.
		/// </summary>
		public virtual double AUU {
			get {
				return FD;
			}
			set {
				FD = value;
			}
		}

		public virtual bool RK {
			get {
				return XD;
			}
			set {
				XD = value;
			}
		}

		/// <summary>
		/// Zero or negative FD turns off splitting and the merge-back after the search.
		/// </summary>
		internal virtual bool ZUU() {
			return FD > 0;
		}

		/// <summary>
		/// True only when both ends map to the same non-null object.
		/// </summary>
		internal virtual bool TEU(HH edge, OB map) {
			object sourceGroup = map.R(edge.M);
			object targetGroup = map.R(edge.L);
			return sourceGroup != null && sourceGroup == targetGroup;
		}

		/// <summary>
		/// For each node mapped to a different node, moves every edge not internal to the group
		/// onto that node, hands the node to HD.T, then clears the map entries of all remaining
		/// nodes.
		/// </summary>
		internal virtual void UEU(Graph graph, BB map) {
			HH[] edges = this.LUU(2 * EU.UE);
			GB nodes = graph.VE();
			while (nodes.M) {
				FP node = nodes.JU;
				FP representative = (FP)map.R(node);
				if (representative != null && representative != node) {
					int count = 0;
					for (HH inEdge = node.VU; inEdge != null; inEdge = inEdge.OU) {
						edges[count++] = inEdge;
					}
					for (HH outEdge = node.YU; outEdge != null; outEdge = outEdge.EU) {
						edges[count++] = outEdge;
					}
					// Edges are copied into the buffer first because graph.HU changes the lists
					// being walked.
					for (int i = 0; i < count; i++) {
						HH edge = edges[i];
						if (!this.TEU(edge, map)) {
							// Only the end equal to node is replaced; the other end stays.
							if (edge.M != node) {
								graph.HU(edge, edge.M, representative);
							}
							else {
								graph.HU(edge, representative, edge.L);
							}
						}
					}
					HD.T(node);
				}
				nodes.L();
			}
			GB remaining = graph.VE();
			while (remaining.M) {
				map.P(remaining.JU, null);
				remaining.L();
			}
		}

		/// <summary>
		/// Removes path cells whose edge has both ends mapped to the same non-null node, such as
		/// link edges added by OEU.
		/// </summary>
		internal virtual void EEU(UB path, BB map) {
			IB cell = path.DU;
			while (cell != null) {
				HH edge = (HH)cell.D;
				FP sourceGroup = (FP)map.R(edge.M);
				FP targetGroup = (FP)map.R(edge.L);
				if (sourceGroup != null && sourceGroup == targetGroup) {
					path.FU(cell);
				}
				cell = cell.Q();
			}
		}

		/// <summary>
		/// Splits a node into copies by grouping its incident edges in HRU order; nodes without
		/// info or already in the map are left alone.
		/// </summary>
		internal virtual void OEU(FP node, FP predecessor, BB map, FP source, FP target, DB costs) {
			TOO info = (TOO)FE.R(node);
			if (info == null) {
				return;
			}
			if (map.R(node) != null) {
				return;
			}
			IComparer comparer = new HRU(this, node, source, info);
			HH[] edges = this.LUU(node.AU);
			int count = 0;
			for (HH inEdge = node.VU; inEdge != null; inEdge = inEdge.OU) {
				edges[count++] = inEdge;
			}
			for (HH outEdge = node.YU; outEdge != null; outEdge = outEdge.EU) {
				edges[count++] = outEdge;
			}
			RZ.V ((Array)edges, 0, count, comparer);
			FP previous = null;
			int first = 0;
			bool containsPredecessor = false;
			for (int i = 0; i < count; i++) {
				HH current = edges[i];
				FP other = current.Z (node);
				TOO otherInfo = (TOO)FE.R(other);
				TOO nextInfo = null;
				FP next = null;
				// A group closes at the last edge, when the gap from this neighbor's TU to the
				// next one's Z exceeds TU (TU 10 and Z 25 with threshold 10 splits), or when the
				// next info overlaps the node's Z..TU through its J..K range and JD.G gives an
				// owner other than RU or GU.
				bool split = i == count - 1;
				if (!split) {
					next = edges[i + 1].Z (node);
					nextInfo = (TOO)FE.R(next);
					if (nextInfo != null && otherInfo != null && nextInfo.Z() - otherInfo.TU() > TU) {
						split = true;
					}
					if (nextInfo != null && nextInfo.D && info.Z() < nextInfo.K && info.TU() > nextInfo.J) {
						FP owner = (FP)JD.G(nextInfo);
						if (owner != null && owner != RU && owner != GU) {
							split = true;
						}
					}
				}
				if (other == predecessor) {
					containsPredecessor = true;
				}
				if (split) {
					FP copy;
					// The group holding the predecessor keeps the original node, so the edge the
					// search arrived on stays attached; other groups get a fresh node with the
					// same info and reset search values, and their edges are moved onto it.
					if (containsPredecessor) {
						copy = node;
						map.P(copy, node);
					}
					else {
						copy = HD.T();
						FE.P(copy, info);
						map.P(copy, node);
						LD.L(copy, 0);
						ZD.M(copy, double.PositiveInfinity);
						TC.M(copy, double.PositiveInfinity);
						while (first <= i) {
							HH moved = edges[first++];
							if (moved.M != node) {
								YU.HU(moved, moved.M, copy);
							}
							else {
								YU.HU(moved, copy, moved.L);
							}
						}
					}
					first = i + 1;
					// Consecutive copies are joined by a new edge costing FD, which EEU later
					// strips from the path.
					if (previous != null) {
						HH link = HD.T(previous, copy);
						costs.M(link, FD);
					}
					previous = copy;
					containsPredecessor = false;
				}
			}
		}

		/// <summary>
		/// Flags the DEU edges, widens the flags to all edges of a PEU end, then runs PUU, BUU, IUU
		/// and V with mode 2 and the flags registered under KC, restoring both afterwards.
		/// </summary>
		internal virtual void QEU() {
			UB pathEdges = this.DEU();
			if (pathEdges.L) {
				return;
			}
			DB marked = EU.TO();
			EB cursor = pathEdges.NE();
			while (cursor.M) {
				HH edge = cursor.WU;
				marked.I(edge, true);
				if (ED && !AD.G(edge)) {
					this.T(edge, EU);
				}
				cursor.L();
			}
			EB allEdges = EU.RE();
			while (allEdges.M) {
				HH edge = allEdges.WU;
				// Edges flagged here that come later in the iteration are widened in turn.
				if (marked.G(edge)) {
					EB adjacent = null;
					// Only the M end is widened when PEU accepts it; the L end is tried only
					// otherwise.
					if (PEU(edge.M)) {
						adjacent = edge.M.FU();
					}
					else if (PEU(edge.L)) {
						adjacent = edge.L.FU();
					}
					if (adjacent != null) {
						while (adjacent.M) {
							marked.I(adjacent.WU, true);
							adjacent.L();
						}
					}
				}
				allEdges.L();
			}
			// The previous registration under KC and the mode are saved so nested callers see them
			// again.
			object key = KC;
			OB previousMarks = EU.JU(key);
			sbyte previousMode = OU;
			OU = 2;
			EU.WO(key, marked);
			PUU();
			BUU();
			this.IUU();
			V();
			OU = previousMode;
			EU.DO(key);
			if (previousMarks != null) {
				EU.WO(key, previousMarks);
			}
			EU.EO(marked);
		}

		/// <summary>
		/// Counts edges it flags by mode: mode 2 takes edges flagged under KC, mode 4 takes edges
		/// with either end flagged under FK without counting twice, any other mode takes every
		/// edge.
		/// </summary>
		internal virtual int WEU(DB marked) {
			int count = 0;
			OB nodeMarks = EU.JU(FK);
			OB edgeMarks = EU.JU(KC);
			EB cursor = EU.RE();
			while (cursor.M) {
				if (OU == 2) {
					if (edgeMarks.G(cursor.WU)) {
						marked.I(cursor.WU, true);
						count++;
					}
				}
				else if (OU != 4) {
					marked.I(cursor.WU, true);
					count++;
				}
				else {
					HH edge = cursor.WU;
					if (nodeMarks.G (edge.M) || nodeMarks.G (edge.L)) {
						if (!marked.G(edge)) {
							marked.I(edge, true);
							count++;
						}
					}
				}
				cursor.L();
			}
			return count;
		}
	}
}
