/*
 * Keeps a label shape in two forms: the original, and a working shape that the constructor derives
 * from it by lqa with the inverse of the given Direction. The getters, moves and snap helpers all
 * act on the working shape. ZD passes the original and the direction to DV on the working shape,
 * and LabelDistanceCalculator.P calls ZD before it returns the original through Zq. The snap
 * helpers pick one of four points of the working shape by a unit CoordinateVector, measure the gap
 * to a target point, then shift along that vector by the gap.
 */
using System;
using CoordinateVector = A.LabelDistanceCalculator.CoordinateVector;

namespace A {
	public partial class LabelCandidate {
		/// <summary>
		/// Original modification matrix.
		/// </summary>
		private Pm.lVZ m_originalMatrix;
		private LabelDistanceCalculator.Direction qd;
		private Pm.lVZ m_labelPositionModificationMatrix;

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected LabelCandidate() {
		}

		/// <summary>
		/// Constructor using all necessary values.
		/// </summary>
		internal LabelCandidate(LabelDistanceCalculator.Direction Q, Pm.lVZ N) {
			if (N == null) {
				throw new ArgumentNullException("originalShape was null");
			}
			if (Q == null) {
				throw new ArgumentNullException("modificationMatrix was null");
			}
			this.m_originalMatrix = N;
			this.qd = Q;
			// The inverse (Q.om()) is used here, while ZD later passes Q itself to DV.
			this.m_labelPositionModificationMatrix = N.lqa(Q.om());
		}

		internal virtual void Xw (double Q, double P) {
			m_labelPositionModificationMatrix.Dj(Q, P);
		}


		internal virtual N lwh (int Q) {
			return m_labelPositionModificationMatrix.lql(Q);
		}


		internal virtual double oV () {
			return m_labelPositionModificationMatrix.l;
		}


		/// <summary>
		/// Returns the maximum vertical extension of the label candidate.
		/// </summary>
		internal virtual double oE () {
			return m_labelPositionModificationMatrix.h;
		}


		/// <summary>
		/// This returns the horizontal center of the label candidate.
		/// </summary>
		internal virtual double oo () {
			return (m_labelPositionModificationMatrix.T
					+ m_labelPositionModificationMatrix.a) * 0.5;
		}


		/// <summary>
		/// This returns the vertical center of the label candidate.
		/// </summary>
		internal virtual double oZ () {
			return (m_labelPositionModificationMatrix.h
					+ m_labelPositionModificationMatrix.b) * 0.5;
		}

		internal virtual double ZS () {
			return m_labelPositionModificationMatrix.T;
		}

		internal virtual double Zl () {
			return m_labelPositionModificationMatrix.a;
		}

		internal virtual double Za () {
			return m_labelPositionModificationMatrix.b;
		}

		internal virtual double Zb () {
			return m_labelPositionModificationMatrix.q;
		}

		internal virtual double ZT () {
			return m_labelPositionModificationMatrix.D;
		}

		internal virtual void Zh () {
			m_labelPositionModificationMatrix.Vo();
		}


		/// <summary>
		/// lwD and lwN add the margin to T and h, while lwC and lwX subtract it from a and b, so a
		/// positive Q widens the box on all four sides.
		/// </summary>
		internal virtual double lwD (double Q) {
			return ZS() + Q;
		}


		internal virtual double lwN (double Q) {
			return oE() + Q;
		}


		internal virtual double lwC (double Q) {
			return Zl() - Q;
		}


		internal virtual double lwX (double Q) {
			return Za() - Q;
		}


		/// <summary>
		/// Merges the other candidate's working shape into this one through lqS, then runs ZD on
		/// this candidate first and on the other second.
		/// </summary>
		internal virtual void lwq (LabelCandidate Q) {
			m_labelPositionModificationMatrix.lqS(Q.m_labelPositionModificationMatrix);
			ZD();
			Q.ZD();
		}


		/// <summary>
		/// lwG and lwr shift along the first axis by Q and lwi by −Q; lwf and lww shift along the
		/// second axis by Q and lwP by −Q; all of them end in Xf.
		/// </summary>
		internal virtual void lwG (double Q) {
			lwr(Q);
		}


		internal virtual void lwP (double Q) {
			lww(-Q);
		}


		internal virtual void lww (double Q) {
			Xf(0.0d, Q);
		}


		internal virtual void lwf (double Q) {
			lww(Q);
		}


		internal virtual void lwi (double Q) {
			lwr(-Q);
		}


		internal virtual void lwr (double Q) {
			Xf(Q, 0.0d);
		}


		internal virtual void Xf (double Q, double P) {
			m_labelPositionModificationMatrix.DY(Q, P);
		}


		internal virtual Pm.lVZ Zq () {
			return m_originalMatrix;
		}


		internal virtual void ZD () {
			m_labelPositionModificationMatrix.DV(m_originalMatrix, qd);
		}


		/// <summary>
		/// Xi, Xr and XK snap toward T, l and h, and Xu snaps toward S; the lw* forms pass a zero
		/// offset.
		/// </summary>
		internal virtual CoordinateVector Xi (N Q, double P) {
			return aS(CoordinateVector.T, Q, P, false);
		}


		internal virtual CoordinateVector Xr (N Q, double P) {
			return aS(CoordinateVector.l, Q, P, false);
		}

		internal virtual CoordinateVector XK (N Q, double P) {
			return aS(CoordinateVector.h, Q, P, false);
		}


		internal virtual CoordinateVector Xu (N Q, double P) {
			return Tl(Q, P, false);
		}
		internal virtual CoordinateVector lwK (N Q) {
			return aS(CoordinateVector.T, Q, 0.0, false);
		}
		internal virtual CoordinateVector lwu (N Q) {
			return aS(CoordinateVector.l, Q, 0.0, false);
		}

		internal virtual CoordinateVector lwj (N Q) {
			return aS(CoordinateVector.h, Q, 0.0, false);
		}


		internal virtual CoordinateVector lwm (N Q) {
			return Tl(Q, 0.0, false);
		}


		/// <summary>
		/// Tl is the only method that can pass K as true, and with K true a negative gap gives the
		/// zero vector q, so no move is made.
		/// </summary>
		internal virtual CoordinateVector Tl (N Q, double P, bool K) {
			return aS(CoordinateVector.S, Q, P, K);
		}


		/// <summary>
		/// The move uses the vector that al returns, so the returned vector is also the shift that
		/// was applied.
		/// </summary>
		private CoordinateVector aS (CoordinateVector Q, N P, double X, bool K) {
			CoordinateVector M = al(Q, P, X, K);
			Xf(M.lwh(0), M.lwh(1));
			return M;
		}


		/// <summary>
		/// Example: with direction l (1, 0), a gap of 7 and an X of 2, M is 5 and the result is (5,
		/// 0); with K true and a gap of 1, M is −1 and q is returned.
		/// </summary>
		private CoordinateVector al (CoordinateVector Q, N P, double X, bool K) {
			double M = XP(Q, P) - X;
			if (K) {
				if (M < 0.0d) {
					return CoordinateVector.q;
				}
			}
			return  (Q.lwT(M));
		}


		/// <summary>
		/// The component sum sets the operand order: l and T sum to 1, so lSb is called on the
		/// candidate's point, while S and h sum to −1, so it is called on P.
		/// </summary>
		internal virtual double XP (CoordinateVector Q, N P) {
			double X;
			if (Q.om() >= 0.0d) {
				X = lwh(Q).lSb(P);
			} else {
				X = P.lSb(lwh(Q));
			}
			return X;
		}


		internal virtual double XP (int Q, N P) {
			return XP(CoordinateVector.lwq(Q), P);
		}


		/// <summary>
		/// laX.D tests S, l and T in that order and maps them to points 0, 1 and 2; any other
		/// vector, h included, falls through to 3.
		/// </summary>
		internal virtual N lwh (CoordinateVector Q) {
			if (laX.D(Q, CoordinateVector.S, 193, 210)) {
				return lwh(0);
			} else if (laX.D(Q, CoordinateVector.l, 822, 805)) {
				return lwh(1);
			} else if (laX.D(Q, CoordinateVector.T, 194, 209)) {
				return lwh(2);
			}
			return lwh(3);
		}

		internal virtual N lwY (N Q) {
			return Xj(CoordinateVector.l, Q);
		}

		internal virtual N lwV (N Q) {
			return Xj(CoordinateVector.T, Q);
		}

		internal virtual N lwE (N Q) {
			return Xj(CoordinateVector.h, Q);
		}

		internal virtual N lwo (N Q) {
			return Xj(CoordinateVector.S, Q);
		}

		/// <summary>
		/// Xj changes and returns the caller's point P, with the candidate's point as the argument;
		/// Xm swaps those roles and changes the candidate's point. Both use the same sign rule as
		/// XP.
		/// </summary>
		private N Xj (CoordinateVector Q, N P) {
			N X = lwh(Q);
			if (Q.om() >= 0.0d) {
				P.ZK(X);
			} else {
				P.Zu(X);
			}
			return P;
		}

		internal virtual void lwZ (N Q) {
			Xm(CoordinateVector.l, Q);
		}


		internal virtual void lfS (N Q) {
			Xm(CoordinateVector.T, Q);
		}


		internal virtual void lfl (N Q) {
			Xm(CoordinateVector.h, Q);
		}


		internal virtual void lfa (N Q) {
			Xm(CoordinateVector.S, Q);
		}

		private void Xm (CoordinateVector Q, N P) {
			N X = lwh(Q);
			if (Q.om() >= 0.0d) {
				X.ZK(P);
			} else {
				X.Zu(P);
			}
		}


		internal virtual void lwq (lP Q) {
			b it = Q.uo();
			while (it.y) {
				LabelCandidate m_ldist = (LabelCandidate) it.jl();
				lwq(m_ldist);
			}
		}
		/// <summary>
		/// Shifts by target minus current: with Zb() at 3 and ZT() at 4, XY(10, 10) shifts by (7,
		/// 6).
		/// </summary>
		internal virtual void XY (double Q, double P) {
			Xf(Q - Zb(), P - ZT());
		}
		internal virtual void lfb (N Q) {
			lwZ(Q);
			lfl(Q);
		}

		internal virtual void lfT (N Q) {
			lfS(Q);
			lfa(Q);
		}
		/// <summary>
		/// ZC is h minus b and ZG is T minus a.
		/// </summary>
		internal virtual double ZC () {
			return oE() - Za();
		}


		internal virtual LabelDistanceCalculator.Direction ZX () {
			return qd;
		}


		internal virtual double ZG () {
			return ZS() - Zl();
		}
	}
}
