/*
 * Wraps a shape with a working copy made through the inverse of a frame matrix, so layout code can
 * move and measure in that frame. RV writes the copy back onto the wrapped shape through the
 * matrix itself. Getters and offset helpers read the copy, and moves reach it through S. The
 * docking methods measure the gap between one side and a YU and move the copy by it, or pass
 * values between that side and the YU, with the sign of the side vector deciding which way round.
 */
using System;

namespace b {
	public partial class YGn {
		/// <summary>
		/// The wrapped shape, returned by RQ and written to by RV.
		/// </summary>
		private bp.zl ceh;

		private YGC.Fbk V;

		/// <summary>
		/// Working copy built through V.A(); every getter and move acts on it, not on ceh.
		/// </summary>
		private bp.zl h;

		protected YGn() {
		}

		/// <summary>
		/// Both arguments are required; the shape is checked first.
		/// </summary>
		internal YGn(YGC.Fbk modificationMatrix, bp.zl originalShape) {
			if (originalShape == null) {
				throw new ArgumentNullException("originalShape was null");
			}

			if (modificationMatrix == null) {
				throw new ArgumentNullException("modificationMatrix was null");
			}
			ceh = originalShape;
			V = modificationMatrix;
			h = originalShape.HL(modificationMatrix.A());
		}

		internal virtual void m(double ri, double re) {
			h.t(ri, re);
		}

		internal virtual void H(double a, double b, double c, double d) {
			h.d(a, b, c, d);
		}

		internal virtual void B(double a, double b, double c, double d) {
			h.p(a, b, c, d);
		}

		internal virtual YU Ob(int a) {
			return h.Q(a);
		}

		internal virtual double H() {
			return h.h;
		}

		internal virtual double Y() {
			return (h.B + h.b_) * .5;
		}

		internal virtual double Ri() {
			return h.B;
		}

		internal virtual double Rg() {
			return h.b_;
		}

		internal virtual double Rw() {
			return h.F;
		}

		internal virtual double RB() {
			return h.g;
		}

		internal virtual double RH() {
			return h.s;
		}

		internal virtual void Rd() {
			h.Y();
		}

		/// <summary>
		/// l and H add ri beyond Ri() and t(); fJ and fi subtract it from Rg() and Rw().
		/// </summary>
		internal virtual double l(double ri) {
			return Ri() + ri;
		}

		internal virtual double H(double ri) {
			return t() + ri;
		}

		internal virtual double fJ(double ri) {
			return Rg() - ri;
		}

		internal virtual double fi(double ri) {
			return Rw() - ri;
		}

		/// <summary>
		/// Applies h.u with the other copy, then writes both copies back so both wrapped shapes see
		/// the result.
		/// </summary>
		internal virtual void OL(YGn a) {
			h.u(a.h);
			RV();
			a.RV();
		}

		internal virtual void fX(double d) {
			fH(d);
		}

		/// <summary>
		/// fr and fN move by the negated amount on the second and first axis; fe, fl, fH and fX
		/// move by the positive amount.
		/// </summary>
		internal virtual void fr(double d) {
			fe(-d);
		}

		internal virtual void fe(double d) {
			S(0, d);
		}

		internal virtual void fl(double ri) {
			fe(ri);
		}

		internal virtual void fN(double ri) {
			fH(-ri);
		}

		internal virtual void fH(double ri) {
			S(ri, 0);
		}

		internal virtual void S(double ri, double re) {
			h.S(ri, re);
		}

		internal virtual bp.zl RQ() {
			return ceh;
		}

		/// <summary>
		/// Must be called after changes to h before ceh reflects them.
		/// </summary>
		internal virtual void RV() {
			h.N(ceh, V);
		}

		/// <summary>
		/// N, B, Q and g dock the E, M, x and t sides with an offset; fB, ft, fK and fz do the same
		/// with zero offset. None of them pass force.
		/// </summary>
		internal virtual YGC.FbV N(YU node, double offset) {
			return X(YGC.FbV.E, node, offset, false);
		}

		internal virtual YGC.FbV B(YU node, double offset) {
			return X(YGC.FbV.M, node, offset, false);
		}

		internal virtual YGC.FbV Q(YU node, double offset) {
			return X(YGC.FbV.x, node, offset, false);
		}

		internal virtual YGC.FbV g(YU node, double offset) {
			return o(node, offset, false);
		}

		internal virtual YGC.FbV fB(YU node) {
			return X(YGC.FbV.E, node, 0, false);
		}

		internal virtual YGC.FbV ft(YU node) {
			return X(YGC.FbV.M, node, 0, false);
		}

		internal virtual YGC.FbV fK(YU node) {
			return X(YGC.FbV.x, node, 0, false);
		}

		internal virtual YGC.FbV fz(YU node) {
			return o(node, 0, false);
		}

		internal virtual YGC.FbV o(YU node, double offset, bool force) {
			return X(YGC.FbV.t, node, offset, force);
		}

		/// <summary>
		/// Computes the correction vector, moves the copy by it and returns it.
		/// </summary>
		private YGC.FbV X(YGC.FbV dir, YU dock, double offset, bool force) {
			YGC.FbV d = S(dir, dock, offset, force);
			S(d.l(0), d.l(1));
			return d;
		}

		/// <returns>a vector to correct the original position</returns>
		private YGC.FbV S(YGC.FbV dir, YU dock, double offset, bool force) {
			// Gap from Pv minus offset, scaled along dir; with force a negative gap gives the zero
			// vector and no move. Example: gap 12 and offset 2 along E (0,1) give (0,10).
			double result = Pv(dir, dock) - offset;
			if (force) {
				if (result < 0) {
					return YGC.FbV.j;
				}
			}
			return dir.Oy(result);
		}

		internal virtual double Pv(YGC.FbV side, YU dock) {
			// For t and x, whose vectors sum below zero, Yf is called on the dock with the side;
			// for M and E it is called on the side with the dock.
			double d = side.Y() < 0 ? dock.Yf(Ob(side)) : Ob(side).Yf(dock);
			return d;
		}

		internal virtual double Pv(int sideIdx, YU dock) {
			return Pv(YGC.FbV.Y(sideIdx), dock);
		}

		/// <summary>
		/// FbV does not override Equals, so only the shared instances match; any other vector, x
		/// included, gives side 3.
		/// </summary>
		internal virtual YU Ob(YGC.FbV a) {
			if (a.Equals(YGC.FbV.t)) {
				return Ob(0);
			} else if (a.Equals(YGC.FbV.M)) {
				return Ob(1);
			} else if (a.Equals(YGC.FbV.E)) {
				return Ob(2);
			}
			return Ob(3);
		}

		internal virtual YU qJ(YU node) {
			return F(YGC.FbV.M, node);
		}

		internal virtual YU qi(YU node) {
			return F(YGC.FbV.E, node);
		}

		internal virtual YU qX(YU node) {
			return F(YGC.FbV.x, node);
		}

		internal virtual YU qr(YU node) {
			return F(YGC.FbV.t, node);
		}

		/// <summary>
		/// Calls node.v with the side for t and x, node.Q for the others, and returns node.
		/// </summary>
		private YU F(YGC.FbV side, YU node) {
			YU get = Ob(side);
			if (side.Y() < 0) {
				node.v(get);
			} else {
				node.Q(get);
			}
			return node;
		}

		internal virtual void qe(YU dock) {
			Lm(YGC.FbV.M, dock);
		}

		internal virtual void ql(YU dock) {
			Lm(YGC.FbV.E, dock);
		}

		internal virtual void qN(YU dock) {
			Lm(YGC.FbV.x, dock);
		}

		internal virtual void qH(YU dock) {
			Lm(YGC.FbV.t, dock);
		}

		/// <summary>
		/// Opposite direction to F: the side's YU gets the dock, by Q for M and E and by v for t
		/// and x.
		/// </summary>
		private void Lm(YGC.FbV dir, YU dock) {
			YU pors = Ob(dir);
			if (dir.Y() >= 0) {
				pors.Q(dock);
			} else {
				pors.v(dock);
			}
		}

		internal virtual void OL(RG map) {
			for (Rk it = ((RE) map).y(); it.H;) {
				YGn el = (YGn) it.M();
				OL(el);
			}
		}

		internal virtual Yn Rt() {
			return h.P;
		}

		/// <summary>
		/// Moves so RB() becomes o and RH() becomes b; with RB() at 3 and o at 10 the first shift
		/// is 7.
		/// </summary>
		internal virtual void LS(double o, double b) {
			S(o - RB(), b - RH());
		}

		/// <summary>
		/// Gives the dock to both the M and x sides; qt does the same for E and t.
		/// </summary>
		internal virtual void qB(YU dock) {
			qe(dock);
			qN(dock);
		}

		internal virtual void qt(YU dock) {
			ql(dock);
			qH(dock);
		}

		/// <summary>
		/// RS spans Rw() to t(); RK spans Rg() to Ri().
		/// </summary>
		internal virtual double RS() {
			return t() - Rw();
		}

		internal virtual YGC.Fbk RY() {
			return V;
		}

		internal virtual double RK() {
			return Ri() - Rg();
		}
	}
}
