/*
 * Penalizes routes that move in directions the edge's monotonicity setting forbids. NE builds the
 * allowed set from that setting and the relative YC and OC positions of source and target, then
 * derives port directions from the edge's constraints. TE charges a step whose directions include
 * a forbidden one. KE estimates the penalty still ahead from the directions left to reach the
 * target cell. RE records 0 and skips all checks when disabled.
 */
using System;
namespace A {
	///<summary>
	/// Enables that a path is monotonic.
	///</summary>
	///<remarks>
	/// It is checked in which direction an edge has been routed.
	/// If a re-reversal occures the cost value is increased.
	///</remarks>
	internal class YTC : RO {
		private const bool EmphasizeMonotonic = true;
		private const bool StrictMonotonic = false;
		private double penalty;
		private ABE? edge;
		private sbyte monotonicity;
		private bool enabled;
		private PW? targetCell;
		private QVC? allowedDirections;
		private DBE? sourceDirections;
		private DBE? targetDirections;
		public YTC() : base() {
		}
		protected internal override void ME() {
			this.ClearState();
			base.ME();
		}
		private void ClearState() {
			this.targetCell = null;
			this.allowedDirections = null;
			this.sourceDirections = null;
			this.targetDirections = null;
		}
		protected internal override void NE(IW controller) {
			base.NE(controller);
			this.edge = EE.BE;
			CG settings = EE.EE;
			this.monotonicity = (sbyte)settings.H;
			this.penalty = settings.U.LS;
			// Disabled when the penalty or the setting is zero or edge.BE holds; ClearState then
			// drops state left by an earlier edge.
			this.enabled = (this.penalty>0)&&(this.monotonicity!=0)&&!edge.BE;
			if (this.enabled) {
				this.targetCell = controller.VE;
				// Must run before GetPortDirections, which looks up each port direction in
				// allowedDirections.
				this.allowedDirections = this.CreateAllowedDirections();
				this.sourceDirections = this.GetPortDirections(true);
				this.targetDirections = this.GetPortDirections(false);
				return;
			}
			this.ClearState();
		}
		protected override double TE(KO path, PW cell, CW interval, SG step, double cost) {
			bool atStart = path.VE==null;
			sbyte kind = (sbyte)step.SE;
			bool straight = kind==4 || kind==2;
			double d = 0;
			if (atStart || straight) {
				AQE[] directions = step.EE();
				// At the start every direction of the step is checked, otherwise index 0 is
				// skipped; a forbidden direction charges only when sourceDirections.G holds or
				// path.KE() is true.
				int first = atStart ? 0 : 1;
				if (this.ContainsForbiddenDirection(directions, first)
					&& (this.sourceDirections.G || !YTC.IsUnrestricted(path))) {
					d = this.penalty;
				}
			} else if (step.SE==YG.T && interval.U(path.W)) {
				d += this.penalty;
			} else {
				AQE[] directions = step.EE();
				if (this.ContainsForbiddenDirection(directions, 1)
					&& (this.sourceDirections.G || !YTC.IsUnrestricted(path))) {
					d = this.penalty;
				}
			}
			this.DE("monotonic edge route penalty", d, false);
			return d;
		}
		internal override void RE(KO path, PW cell, CW[] intervals, SG[] steps, double[] costs, double[] otherCosts) {
			if (!this.enabled) {
				this.JE("monotonic edge route penalty", 0.0, false);
				return;
			}
			base.RE(path, cell, intervals, steps, costs, otherCosts);
		}
		protected internal override double KE(KO path) {
			if (!this.enabled) {
				return 0d;
			}
			double d = 0d;
			IES remaining = this.GetRemainingDirections(path, this.targetCell);
			IES forbidden = new IES(2);
			HG iterator = remaining.HE();
			while (iterator.I) {
				AQE direction = (AQE)iterator.Z();
				if (!this.allowedDirections.Contains(direction)) {
					forbidden.M(direction);
				}
			}
			// With penalty 3: two forbidden directions give 3; one forbidden direction missing
			// from targetDirections gives 6 when targetDirections.G is false and 3 otherwise; one
			// that targetDirections contains gives 3 only if other directions remain, else 0; any
			// other count gives 3 unless targetDirections.G holds.
			switch (forbidden.Count) {
			case 2:
				d = this.penalty;
				break;
			case 1:
				bool notAtTarget = !this.targetDirections.Contains(forbidden.NS(0));
				if (remaining.Count>1 || notAtTarget) {
					if (notAtTarget && !this.targetDirections.G) {
						d = 2*this.penalty;
					} else {
						d = this.penalty;
					}
				}
				break;
			default:
				if (!this.targetDirections.G) {
					d = this.penalty;
				}
				break;
			}
			this.DE("HEUR monotonic penalty", d, true);
			return d;
		}
		private IES GetRemainingDirections(KO path, PW target) {
			IES directions = new IES(2);
			// Compares the interval's Z with one pair of the target's bounds and its K and F ends
			// with the other pair, swapping pairs when path.BE.I holds; e.g. Z 5 below target.BE
			// 10 adds L. path.BE itself is added if missing.
			if (!path.BE.I) {
				double position = path.W.Z;
				if (position<target.BE) {
					directions.M(AQE.L);
				} else if (position>target.SE) {
					directions.M(AQE.S);
				}
				if (path.W.K>target.EE) {
					directions.M(AQE.T);
				} else if (path.W.F<target.W) {
					directions.M(AQE.P);
				}
			} else {
				double position = path.W.Z;
				if (position<target.W) {
					directions.M(AQE.P);
				} else if (position>target.EE) {
					directions.M(AQE.T);
				}
				if (path.W.K>target.SE) {
					directions.M(AQE.S);
				} else if (path.W.F<target.BE) {
					directions.M(AQE.L);
				}
			}
			if (!directions.Contains(path.BE)) {
				directions.M(path.BE);
			}
			return directions;
		}
		private DBE GetPortDirections(bool source) {
			ZRC edgeData = BE.Q(edge);
			DBE constraints = edgeData.L(source);
			// PAC.cdw is returned when there are no constraints, when any constraint has side 0,
			// or when any mapped direction is already allowed; target sides are reversed through
			// V.
			if (constraints==null || constraints.G) {
				return PAC.cdw;
			}
			IAC seen = new IAC();
			IES result = new IES(2);
			HG iterator = constraints.HE();
			while (iterator.I) {
				EHE constraint = (EHE)iterator.Z();
				sbyte side = (sbyte)constraint.G().J;
				if (side==0) {
					return PAC.cdw;
				}
				AQE direction = source ? YTC.ToDirection(side) : YTC.ToDirection(side).V;
				if (this.allowedDirections.Contains(direction)) {
					return PAC.cdw;
				}
				if (seen.M(direction)) {
					result.M(direction);
				}
			}
			return result;
		}
		private static AQE ToDirection(sbyte side) {
			switch (side) {
			case 4:
				return AQE.P;
			case 1:
				return AQE.S;
			case 8:
				return AQE.T;
			case 2:
				return AQE.L;
			default:
				throw new ArgumentException(side+"not allowed");
			}
		}
		private static bool IsUnrestricted(KO path) {
			return !path.KE();
		}
		private QVC CreateAllowedDirections() {
			FZE layout = BE.K;
			QVC directions = new IAC();
			// Values 2 and 3 keep only one of P and T, chosen by YC; values 1 and 3 keep only one
			// of L and S, chosen by OC. With setting 3, source YC 0 below target 100 and source OC
			// 50 above 20, the set is P and S.
			if (this.monotonicity==2 || this.monotonicity==3) {
				if (layout.YC(edge.O)<layout.YC(edge.G)) {
					directions.M(AQE.P);
				} else {
					directions.M(AQE.T);
				}
			} else {
				directions.M(AQE.T);
				directions.M(AQE.P);
			}
			if (this.monotonicity==1 || this.monotonicity==3) {
				if (layout.OC(edge.O)<layout.OC(edge.G)) {
					directions.M(AQE.L);
				} else {
					directions.M(AQE.S);
				}
			} else {
				directions.M(AQE.L);
				directions.M(AQE.S);
			}
			return directions;
		}
		private bool ContainsForbiddenDirection(AQE[] directions, int start) {
			for (int i = start; i<directions.Length; i++) {
				if (!this.allowedDirections.Contains(directions[i])) {
					return true;
				}
			}
			return false;
		}
	}
}
