/*
 * Assigns one coordinate per node across ordered layers, with minimum gaps between neighbours in a
 * layer. WV drives the process: AX sets grid spacing and creates the neighbour maps, and UH fills
 * them and packs each layer left to right. Sweeps then move blocks of touching nodes (NX, FX)
 * toward their edge neighbours, and GX balances single nodes, while MX falls. SX finally lines up
 * chains found by YX. Each move is clamped by PX or ZX so that gaps from TH are kept, and may be
 * snapped to a grid in IX.
 */
using System;

namespace A {
	public class QTU : DM {
		internal const bool T = false;
		/// <summary>
		/// Tolerance used in BX when testing whether nodes touch and in GX as the smallest shift
		/// that counts as a move.
		/// </summary>
		internal const double U = 1e-05;
		private bool snapToGrid;
		double gridSpacing;
		double coarseGridSpacing;
		/// <summary>
		/// Maps each node to the next node in its layer; KO holds the reverse, and UH fills both.
		/// </summary>
		protected BB AO;
		protected BB KO;
		internal YMU V = new YMU(T);
		internal YMU R = new YMU(T);
		internal YMU G = new YMU(T);
		internal YMU F = new YMU(T);
		internal YMU H = new YMU(T);
		internal YMU P = new YMU(T);
		internal YMU I = new YMU(T);
		internal YMU M = new YMU(T);
		internal YMU L = new YMU(T);
		internal YMU Z = new YMU(T);
		internal YMU TU = new YMU(T);
		internal YMU UU = new YMU(T);
		/// <summary>
		/// Edge weights from LX: inner applies when both end nodes have a WE entry, outer when
		/// exactly one does.
		/// </summary>
		private double innerSegmentWeight = 10d;
		private double outerSegmentWeight = 2d;
		/// <summary>
		/// With a value of 1 the sweep loop in WV runs at most once.
		/// </summary>
		private int maxIterations = 1;

		public QTU() : base() {
		}

		protected virtual void AX() {
			V.W();
			// The grid step is the larger of AV and JV, never below 1; the coarse step is LWO.T of
			// CV over that step, times the step, so it is a multiple of the fine step.
			gridSpacing = Math.Max(this.AV, JV);
			if (gridSpacing < 1d) {
				gridSpacing = 1d;
			}
			coarseGridSpacing = LWO.T(CV / gridSpacing) * gridSpacing;
			AO = YSO.T(new object[XU.TE]);
			KO = YSO.T(new object[XU.TE]);
			V.W();
		}

		protected override void WV(XP[] layers, OB context) {
			R.W();
			// AX must run before UH, because UH writes into AO and KO and reads the grid steps.
			this.AX();
			this.UH(layers);
			double cost = this.MX();
			double previousCost = double.PositiveInfinity;
			int iteration = 0;
			A.IX batch = A.IX.UU(XU);
			// Stops after maxIterations passes, or as soon as a pass fails to lower the cost.
			while (iteration < maxIterations && cost < previousCost) {
				batch.M();
				iteration++;
				previousCost = cost;
				// Three sweeps: layers 1 onward with direction -1, then from the second last layer
				// back to 0 with direction 1, then the inner layers with direction 0.
				for (int i = 1; i < layers.Length; i++) {
					MH segments = NX(layers[i], -1);
					FX(segments, -1);
				}
				for (int i = layers.Length - 2; i >= 0; i--) {
					MH segments = NX(layers[i], 1);
					FX(segments, 1);
				}
				for (int i = 1; i < layers.Length - 1; i++) {
					MH segments = NX(layers[i], 0);
					FX(segments, 0);
				}
				GX();
				cost = this.MX();
			}
			batch.M();
			MH chains = YX();
			SX(chains);
			R.W();
		}

		protected virtual void KX() {
			XU.UO(KO);
			XU.UO(AO);
		}

		protected virtual bool SX(MH chains) {
			G.W();
			bool changed = false;
			double[] range = new double[2];
			double[] nodeRange = new double[2];
			double[] intersection = new double[2];
			bool changedInPass;
			// Every chain is repeated in a new pass while VX reports a move of more than 5 in the
			// current pass.
			do {
				changedInPass = false;
				for (MV cursor = chains.XU(); cursor.M; cursor.L()) {
					XP chain = (XP)cursor.EU;
					FP first = chain.ME();
					range[0] = this.ZX(first, true);
					range[1] = this.ZX(first, false);
					IB start = chain.DU;
					// Intersects the allowed ranges from ZX along the chain. When the intersection
					// becomes empty, the run before this cell is aligned, and a new run starts
					// from this node's own range.
					for (IB cell = chain.DU.Q(); cell != null; cell = cell.Q()) {
						FP node = (FP)cell.D;
						nodeRange[0] = this.ZX(node, true);
						nodeRange[1] = this.ZX(node, false);
						intersection[0] = Math.Max(range[0], nodeRange[0]);
						intersection[1] = Math.Min(range[1], nodeRange[1]);
						if (!(intersection[1] < intersection[0])) {
							range[0] = intersection[0];
							range[1] = intersection[1];
						} else {
							IB previous = cell.W();
							if (previous != null && previous != start) {
								changedInPass |= VX(start, previous, range);
								changed |= changedInPass;
							}
							start = cell;
							range[0] = nodeRange[0];
							range[1] = nodeRange[1];
						}
					}
					// Aligns the last open run, which reaches the chain's end.
					changedInPass |= VX(start, chain.CU, range);
					changed |= changedInPass;
				}
			} while (changedInPass);
			G.W();
			return changed;
		}

		protected virtual MH YX() {
			F.W();
			BB chainOf = YSO.T(new object[XU.TE]);
			MH chains = new MH();
			for (GB cursor = XU.VE(); cursor.M; cursor.L()) {
				FP node = cursor.JU;
				// Skips nodes that are already in a chain or that fail RX.
				if (chainOf.R(node) != null || !this.RX(node)) {
					continue;
				}
				// Walks back through BU while KU is 1, so that the chain starts at its first
				// eligible node; the chain then grows forward through PU while SU is 1.
				while (node.KU == 1 && this.RX(node.BU().JU)) {
					node = node.BU().JU;
				}
				XP chain = new XP();
				chain.G(node);
				chainOf.P(node, chain);
				while (node.SU == 1) {
					node = node.PU().JU;
					if (!this.RX(node)) {
						break;
					}
					chain.G(node);
					chainOf.P(node, chain);
				}
				// Single-node chains are dropped.
				if (chain.Count > 1) {
					chains.G(chain);
				}
			}
			F.W();
			return chains;
		}

		protected virtual bool VX(IB first, IB last, double[] range) {
			H.W();
			bool changed = false;
			// A run of one cell is left where it is and reports no change.
			if (first == last) {
				H.W();
				return false;
			}
			FP firstNode = (FP)first.D;
			FP lastNode = (FP)last.D;
			// The target is the middle of the range, for example 50 for [40, 60].
			double position = (range[0] + range[1]) / 2d;
			// An open lower end (the MinValue sentinel from ZX) is replaced by the smallest
			// coordinate among the end nodes and their single BU or PU neighbours, capped at the
			// upper end. The target then moves to that bound. Because the upper check runs second,
			// it decides the target when both ends are open. The range array is changed in place.
			if (range[0] <= double.MinValue) {
				range[0] = Math.Min(XU.BO(firstNode), XU.BO(lastNode));
				double lower = range[0];
				if (firstNode.KU == 1) {
					lower = Math.Min(lower, XU.BO(firstNode.BU().JU));
				}
				if (lastNode.SU == 1) {
					lower = Math.Min(lower, XU.BO(lastNode.PU().JU));
				}
				range[0] = lower;
				if (range[0] > range[1]) {
					range[0] = range[1];
				}
				position = range[0];
			}
			if (range[1] >= double.MaxValue) {
				range[1] = Math.Max(XU.BO(firstNode), XU.BO(lastNode));
				double upper = range[1];
				if (firstNode.KU == 1) {
					upper = Math.Max(upper, XU.BO(firstNode.BU().JU));
				}
				if (lastNode.SU == 1) {
					upper = Math.Max(upper, XU.BO(lastNode.PU().JU));
				}
				range[1] = upper;
				if (range[1] < range[0]) {
					range[1] = range[0];
				}
				position = range[1];
			}
			IB cell = first;
			do {
				FP node = (FP)cell.D;
				// Reports a change only if some node moves by more than 5.
				if (!changed && Math.Abs(XU.BO(node) - position) > 5d) {
					changed = true;
				}
				XU.QQ(node, position, XU.PO(node));
				cell = cell.Q();
			} while (cell != last.Q());
			H.W();
			return changed;
		}

		protected virtual bool RX(FP node) {
			// Eligible when KU is 1 and SU is below 2, or SU is 1 and KU is below 2; for example
			// KU 1 with SU 0 gives true, and KU 2 with SU 1 gives false.
			if (node.KU == 1) {
				return node.SU < 2;
			}
			if (node.SU == 1) {
				return node.KU < 2;
			}
			return false;
		}

		protected virtual void GX() {
			P.W();
			XP queue = new XP(XU.VE());
			// Marks which nodes have left the queue, so that a moved node puts back only
			// neighbours that are not already waiting. The step cap of TE squared bounds the loop.
			bool[] dequeued = new bool[XU.TE];
			int steps = 0;
			while (!queue.L && steps < XU.TE * XU.TE) {
				steps++;
				FP node = queue.ZE();
				dequeued[node.I] = true;
				double shift = this.HX(node, node.FU());
				shift = PX(node, shift);
				if (Math.Abs(shift) > U) {
					this.IX(node, shift);
					for (GB neighbors = node.HU(); neighbors.M; neighbors.L()) {
						if (dequeued[neighbors.JU.I]) {
							dequeued[neighbors.JU.I] = false;
							queue.S(neighbors.JU);
						}
					}
				}
			}
			P.W();
		}

		protected virtual void FX(MH segments, int direction) {
			I.W();
			for (MV cursor = segments.XU(); cursor.M; cursor.L()) {
				XP segment = (XP)cursor.EU;
				double shift = this.HX(segment.XU(), direction);
				// A leftward shift is clamped against the left neighbour of the segment's first
				// node, and a rightward shift against the right neighbour of its last node.
				if (shift < 0d) {
					shift = PX(segment.ME(), shift);
				} else {
					shift = PX((FP)segment.OU, shift);
				}
				this.IX(segment.XU(), shift);
			}
			I.W();
		}

		protected virtual MH NX(XP layer, int direction) {
			M.W();
			MH segments = new MH();
			// Starts with one segment per node, in layer order.
			for (GB cursor = layer.IE(); cursor.M; cursor.L()) {
				XP segment = new XP();
				segment.G(cursor.JU);
				segments.G(segment);
			}
			bool merged;
			do {
				merged = false;
				IB cell = segments.DU;
				while (cell != null) {
					XP left = (XP)cell.D;
					cell = cell.Q();
					if (cell == null) {
						continue;
					}
					XP right = (XP)cell.D;
					// Merges adjacent segments that touch and whose left segment wants to move at
					// least as far right as the right one, because otherwise they would collide.
					// Merging is repeated until a pass merges nothing.
					if (!this.BX((FP)left.OU, right.ME())) {
						continue;
					}
					double leftShift = this.HX(left.XU(), direction);
					double rightShift = this.HX(right.XU(), direction);
					if (!(leftShift >= rightShift)) {
						continue;
					}
					merged = true;
					left.F(right.XU());
					IB removed = cell;
					segments.FU(removed);
					cell = cell.Q();
				}
			} while (merged);
			M.W();
			return segments;
		}

		protected virtual NCU XX {
			set {
				XU = value;
			}
		}

		/// <summary>
		/// Weighted mean offset from the node to the far ends of its edges. For example, neighbours
		/// at 10 (weight 1) and 30 (weight 2) with the node at 20 give (-10 + 40) / 3 = 10. A zero
		/// sum returns 0, which also covers the case of no edges.
		/// </summary>
		protected virtual double HX(FP node, EB edges) {
			double weightedSum = 0d;
			double totalWeight = 0d;
			edges.TU();
			while (edges.M) {
				HH edge = edges.WU;
				double weight = LX(edge);
				totalWeight += weight;
				weightedSum += weight * (XU.BO(edge.Z(node)) - XU.BO(node));
				edges.L();
			}
			if (weightedSum == 0d) {
				return 0d;
			}
			return weightedSum / totalWeight;
		}

		protected virtual bool BX(FP node, FP other) {
			if (AO.R(node) == other) {
				// The nodes count as touching when the gap, less U, is under the required
				// separation from TH.
				return YV(other) - VV(node) - U < TH(node, false);
			}
			if (KO.R(node) == other) {
				return YV(node) - VV(other) - U < TH(node, true);
			}
			return false;
		}

		protected virtual double PX(FP node, double shift) {
			Z.W();
			if (shift != 0d) {
				if (shift < 0d) {
					FP left = (FP)KO.R(node);
					if (left != null) {
						// Limits the shift so that YV(node) + shift stays at least VV(left) + TH.
						// With VV(left) 50, YV(node) 70 and TH 10, the shift cannot go below -10.
						shift = Math.Max(shift, VV(left) - YV(node) + TH(node, true));
					}
				} else {
					FP right = (FP)AO.R(node);
					if (right != null) {
						shift = Math.Min(shift, YV(right) - VV(node) - TH(node, false));
					}
				}
			}
			Z.W();
			return shift;
		}

		/// <summary>
		/// Averages the per-node shifts over the segment; direction picks NU, FU or XU as the edge
		/// set.
		/// </summary>
		protected virtual double HX(MV nodes, int direction) {
			L.W();
			int count = 0;
			double sum = 0d;
			nodes.TU();
			while (nodes.M) {
				count++;
				FP node = (FP)nodes.EU;
				if (direction == -1) {
					sum += this.HX(node, node.NU());
				} else if (direction == 0) {
					sum += this.HX(node, node.FU());
				} else {
					sum += this.HX(node, node.XU());
				}
				nodes.L();
			}
			L.W();
			return sum / count;
		}

		protected virtual void IX(FP node, double shift) {
			double position = XU.BO(node) + shift;
			// Nodes with a WE entry snap to the fine grid and all others to the coarse grid.
			if (snapToGrid) {
				if (WE.R(node) != null) {
					position = LWO.T((position + gridSpacing / 2d) / gridSpacing) * gridSpacing;
				} else {
					position = LWO.T((position + coarseGridSpacing / 2d) / coarseGridSpacing) * coarseGridSpacing;
				}
			}
			XU.QQ(node, position, XU.PO(node));
		}

		protected virtual void IX(MV nodes, double shift) {
			nodes.TU();
			while (nodes.M) {
				FP node = (FP)nodes.EU;
				this.IX(node, shift);
				nodes.L();
			}
		}

		protected virtual double MX() {
			TU.W();
			double cost = 0d;
			for (GB nodes = XU.VE(); nodes.M; nodes.L()) {
				for (EB edges = nodes.JU.FU(); edges.M; edges.L()) {
					HH edge = edges.WU;
					// The cost is the sum over each node's FU edges of weight times the absolute
					// coordinate difference between the edge ends.
					cost += LX(edge) * Math.Abs(XU.BO(edge.M) - XU.BO(edge.L));
				}
			}
			TU.W();
			return cost;
		}

		protected virtual double LX(HH edge) {
			if (WE.R(edge.M) == null) {
				if (WE.R(edge.L) != null) {
					return outerSegmentWeight * 1d;
				}
				return 1d;
			}
			if (WE.R(edge.L) != null) {
				return innerSegmentWeight * 1d;
			}
			return outerSegmentWeight * 1d;
		}

		/// <summary>
		/// Gives the lowest or highest coordinate the node may take, beside its layer neighbours.
		/// The MinValue and MaxValue sentinels, which VX checks for, mean there is no neighbour on
		/// that side.
		/// </summary>
		protected virtual double ZX(FP node, bool lower) {
			if (lower) {
				FP left = (FP)KO.R(node);
				if (left != null) {
					return VV(left) + TH(node, true) + this.IV(node);
				}
				return double.MinValue;
			}
			FP right = (FP)AO.R(node);
			if (right != null) {
				return YV(right) - TH(node, false) - this.MV(node);
			}
			return double.MaxValue;
		}

		protected virtual double TH(FP node, bool left) {
			FP neighbor;
			if (left) {
				if (KO.R(node) == null) {
					return 0d;
				}
				neighbor = (FP)KO.R(node);
			} else {
				if (AO.R(node) == null) {
					return 0d;
				}
				neighbor = (FP)AO.R(node);
			}
			HH edge = (HH)WE.R(node);
			HH neighborEdge = (HH)WE.R(neighbor);
			// The gap is 0 without a neighbour and CV if either node lacks a WE edge. It is AV
			// when the two edges share the end L of this node's edge, and JV otherwise.
			if (edge == null || neighborEdge == null) {
				return CV;
			}
			if (edge.L == neighborEdge.M || edge.L == neighborEdge.L) {
				return this.AV;
			}
			return JV;
		}

		protected virtual void UH(XP[] layers) {
			UU.W();
			SV(XU, layers);
			for (int i = 0; i < layers.Length; i++) {
				double position = 0d;
				FP previous = null;
				for (GB cursor = layers[i].IE(); cursor.M; cursor.L()) {
					FP node = cursor.JU;
					// Links consecutive nodes in both directions.
					if (previous != null) {
						AO.P(previous, node);
						KO.P(node, previous);
					}
					previous = node;
					// Packs left to right. For example, a first node with J of 20, and XV and TH
					// of 0, is centred at 10, and the next node starts from 20 plus HV.
					position += XU.YO(node).J / 2d + XV(node) + TH(node, true);
					if (snapToGrid) {
						if (WE.R(node) != null) {
							position = LWO.T((position + gridSpacing / 2d) / gridSpacing) * gridSpacing;
						} else {
							position = LWO.T((position + coarseGridSpacing / 2d) / coarseGridSpacing) * coarseGridSpacing;
						}
					}
					XU.QQ(node, position, XU.PO(node));
					position += XU.YO(node).J / 2d + HV(node);
				}
			}
			UU.W();
		}
	} // end of class QTU
} // end of namespace A
