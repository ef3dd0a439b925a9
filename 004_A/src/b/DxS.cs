/*
 * Keeps a shape in two forms: the original passed in, and a working shape derived from it by sE
 * with the inverse of the matrix. Every query, move and border merge acts on the working shape. HA
 * hands the original and the matrix to the working shape's l, and Fu does so for both shapes right
 * after joining them. Moves toward a border measure the gap along one of four unit directions,
 * scale that direction by the gap less a requested distance, and translate by the result.
 */
using System;

namespace B {
	public class DxS {
		private PD.VVC original;

		private Dxa.VTl matrix;

		private PD.VVC shape;

		/// <summary>
		/// Leaves original, matrix and shape null; only the internal constructor fills them.
		/// </summary>
		protected DxS() {
		}

		/// <summary>
		/// Throws ArgumentNullException when either argument is null, passing the message string as
		/// the parameter name.
		/// </summary>
		internal DxS(Dxa.VTl modificationMatrix, PD.VVC originalShape) : base() {
			if (originalShape == null) {
				throw new ArgumentNullException("originalShape was null");
			}
			if (modificationMatrix == null) {
				throw new ArgumentNullException("modificationMatrix was null");
			}
			original = originalShape;
			matrix = modificationMatrix;
			shape = originalShape.sE(modificationMatrix.E());
		}

		internal virtual void d(double x, double y) {
			shape.t(x, y);
		}

		internal virtual void i(double x, double y, double width, double height) {
			shape.i(x, y, width, height);
		}

		internal virtual void j(double x, double y, double width, double height) {
			shape.j(x, y, width, height);
		}

		internal virtual DL FI(int side) {
			return shape.st(side);
		}

		internal virtual Db f() {
			return shape.G;
		}

		internal virtual double P() {
			return shape.d;
		}

		internal virtual double S() {
			return shape.C;
		}

		internal virtual double E() {
			return this.shape.e_;
		}

		/// <summary>
		/// Midpoint of Y and T, e.g. 20 for Y 30 and T 10; U below does the same for e_ and d_.
		/// </summary>
		internal virtual double Y() {
			return (this.shape.Y + this.shape.T) * 0.5;
		}

		internal virtual double U() {
			return (this.shape.e_ + this.shape.d_) * 0.5;
		}

		internal virtual double Hc() {
			return this.shape.Y;
		}

		internal virtual double HH() {
			return this.shape.T;
		}

		internal virtual double Hf() {
			return this.shape.d_;
		}

		internal virtual double HP() {
			return this.shape.N;
		}

		internal virtual double HS() {
			return this.shape.k;
		}

		internal virtual void HJ() {
			shape.S();
		}

		/// <summary>
		/// X and S add the offset to the Y and e_ values, while U and l subtract it from T and d_.
		/// </summary>
		internal virtual double X(double offset) {
			return Hc() + offset;
		}

		internal virtual double S(double offset) {
			return E() + offset;
		}

		internal virtual double U(double offset) {
			return this.HH() - offset;
		}

		internal virtual double l(double offset) {
			return this.Hf() - offset;
		}

		/// <summary>
		/// Both write-backs through HA happen only after U has joined other's working shape into
		/// this one.
		/// </summary>
		internal virtual void Fu(DxS other) {
			shape.U(other.shape);
			HA();
			other.HA();
		}

		/// <summary>
		/// Vn and j move along the first coordinate, and VV and Vb along the second; Vd and VX
		/// negate the distance, so VX(5) moves by (0, -5).
		/// </summary>
		internal virtual void j(double distance) {
			Vn(distance);
		}

		internal virtual void VX(double distance) {
			VV(-distance);
		}

		internal virtual void VV(double distance) {
			S(0.0, distance);
		}

		internal virtual void Vb(double distance) {
			VV(distance);
		}

		internal virtual void Vd(double distance) {
			Vn(-distance);
		}

		internal virtual void Vn(double distance) {
			S(distance, 0.0);
		}

		internal virtual void S(double dx, double dy) {
			shape.P(dx, dy);
		}

		internal virtual PD.VVC HT() {
			return original;
		}

		internal virtual void HA() {
			shape.l(original, matrix);
		}

		/// <summary>
		/// These move toward border along o, ces, s and q; the V-prefixed forms below pass distance
		/// 0, so the whole measured gap is used.
		/// </summary>
		internal virtual Dxa.VTj Y(DL border, double distance) {
			return MoveTowards(Dxa.VTj.o, border, distance, false);
		}

		internal virtual Dxa.VTj l(DL border, double distance) {
			return MoveTowards(Dxa.VTj.ces, border, distance, false);
		}

		internal virtual Dxa.VTj j(DL border, double distance) {
			return MoveTowards(Dxa.VTj.s, border, distance, false);
		}

		internal virtual Dxa.VTj g(DL border, double distance) {
			return h(border, distance, false);
		}

		internal virtual Dxa.VTj Vq(DL border) {
			return MoveTowards(Dxa.VTj.o, border, 0.0, false);
		}

		internal virtual Dxa.VTj VC(DL border) {
			return MoveTowards(Dxa.VTj.ces, border, 0.0, false);
		}

		internal virtual Dxa.VTj Vk(DL border) {
			return MoveTowards(Dxa.VTj.s, border, 0.0, false);
		}

		internal virtual Dxa.VTj VF(DL border) {
			return h(border, 0.0, false);
		}

		internal virtual Dxa.VTj h(DL border, double distance, bool onlyForward) {
			return MoveTowards(Dxa.VTj.q, border, distance, onlyForward);
		}

		/// <summary>
		/// Returns the applied movement, which is the shared zero vector i when onlyForward
		/// suppressed it.
		/// </summary>
		private Dxa.VTj MoveTowards(Dxa.VTj direction, DL border, double distance, bool onlyForward) {
			Dxa.VTj movement = ComputeMovement(direction, border, distance, onlyForward);
			S(movement.X(0), movement.X(1));
			return movement;
		}

		/// <summary>
		/// Example: for ces (1,0) with a gap of 30 and distance 10, length is 20 and the movement
		/// is (20,0). With a gap of 5 the length is -5, a backward move, unless onlyForward returns
		/// i.
		/// </summary>
		private Dxa.VTj ComputeMovement(Dxa.VTj direction, DL border, double distance, bool onlyForward) {
			double length = sz(direction, border) - distance;
			if (onlyForward && length < 0.0) {
				return Dxa.VTj.i;
			}
			return direction.FH(length);
		}

		/// <summary>
		/// The fA operands swap with the sign of the component sum. For q (0,-1) and s (-1,0) the
		/// border is the receiver; for ces and o the own side is.
		/// </summary>
		internal virtual double sz(Dxa.VTj direction, DL border) {
			double distance;
			if (direction.h() < 0.0) {
				distance = border.fA(FI(direction));
			}
			else {
				distance = FI(direction).fA(border);
			}
			return distance;
		}

		internal virtual double sz(int direction, DL border) {
			return sz(Dxa.VTj.S(direction), border);
		}

		/// <summary>
		/// Matches by reference, so only the shared instances hit; any other vector, not only s,
		/// yields side 3.
		/// </summary>
		internal virtual DL FI(Dxa.VTj direction) {
			if (direction == Dxa.VTj.q) {
				return FI(0);
			}
			if (direction == Dxa.VTj.ces) {
				return FI(1);
			}
			if (direction == Dxa.VTj.o) {
				return FI(2);
			}
			return FI(3);
		}

		internal virtual DL VA(DL border) {
			return MergeOwnBorder(Dxa.VTj.ces, border);
		}

		internal virtual DL VG(DL border) {
			return MergeOwnBorder(Dxa.VTj.o, border);
		}

		internal virtual DL VS(DL border) {
			return MergeOwnBorder(Dxa.VTj.s, border);
		}

		internal virtual DL VR(DL border) {
			return MergeOwnBorder(Dxa.VTj.q, border);
		}

		/// <summary>
		/// Calls T on border for q and s, and k for ces and o, passing this shape's side, then
		/// returns border. MergeIntoOwnBorder makes the same choice with the two roles swapped.
		/// </summary>
		private DL MergeOwnBorder(Dxa.VTj direction, DL border) {
			DL ownBorder = FI(direction);
			if (direction.h() < 0.0) {
				border.T(ownBorder);
			}
			else {
				border.k(ownBorder);
			}
			return border;
		}

		internal virtual void Vp(DL border) {
			MergeIntoOwnBorder(Dxa.VTj.ces, border);
		}

		internal virtual void VU(DL border) {
			MergeIntoOwnBorder(Dxa.VTj.o, border);
		}

		internal virtual void Ve(DL border) {
			MergeIntoOwnBorder(Dxa.VTj.s, border);
		}

		internal virtual void VT(DL border) {
			MergeIntoOwnBorder(Dxa.VTj.q, border);
		}

		private void MergeIntoOwnBorder(Dxa.VTj direction, DL border) {
			DL ownBorder = FI(direction);
			if (direction.h() < 0.0) {
				ownBorder.T(border);
			}
			else {
				ownBorder.k(border);
			}
		}

		internal virtual void Fu(wR shapes) {
			wq iterator = ((wi) shapes).B();
			while (iterator.M) {
				DxS other = (DxS) iterator.m();
				Fu(other);
			}
		}

		internal virtual Db HB() {
			return this.shape.b_;
		}

		/// <summary>
		/// With N 5, k 3 and target (10, 10), the move is (5, 7).
		/// </summary>
		internal virtual void i(double x, double y) {
			S(x - this.HP(), y - this.HS());
		}

		internal virtual void VO(DL border) {
			Vp(border);
			Ve(border);
		}

		internal virtual void Vm(DL border) {
			VU(border);
			VT(border);
		}

		internal virtual double Hg() {
			return E() - Hf();
		}

		internal virtual Dxa.VTl HK() {
			return matrix;
		}

		internal virtual double HI() {
			return Hc() - this.HH();
		}
	}
}
