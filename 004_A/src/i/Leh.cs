/*
 * Pairs an original shape with an orientation matrix and a transformed shape in the matrix's
 * working space. Queries, moves and side operations here act only on the transformed shape, and xL
 * writes it back into the original through the matrix. Every move reduces to r(dx, dy): gA fills
 * dx and gB fills dy. The Shift helpers use IL to measure from a side picked by a unit direction
 * to a point, then move by that amount less an offset along that direction.
 */
namespace i {

    public partial class Leh {
        private kU.YEi shape;
        private LeS.YnX matrix;
        private kU.YEi transformedShape;

        protected Leh() {
        }

        /// <summary>
        /// transformedShape is the shape turned through the inverse of the matrix. shape itself
        /// changes only when xL writes the copy back into it through the matrix.
        /// </summary>
        internal Leh(LeS.YnX a, kU.YEi b) {
            if (b == null) {
                throw new System.ArgumentNullException("originalShape was null");
            }
            if (a == null) {
                throw new System.ArgumentNullException("modificationMatrix was null");
            }
            this.shape = b;
            this.matrix = a;
            transformedShape = b.y(a.N());
        }

        internal virtual void f(double first, double second) {
            this.transformedShape.f(first, second);
        }

        internal virtual void J(double first, double second, double third, double fourth) {
            this.transformedShape.w(first, second, third, fourth);
        }

        internal virtual void q(double first, double second, double third, double fourth) {
            transformedShape.s(first, second, third, fourth);
        }

        internal virtual Lw OP(int index) {
            return transformedShape.B(index);
        }

        internal virtual double B() {
            return transformedShape.d_;
        }

        internal virtual double m() {
            return transformedShape.M;
        }

        /// <summary>
        /// Midpoint of the two values xS and xx report; for example, 8 and 2 give 5.
        /// </summary>
        internal virtual double o() {
            return (transformedShape.f_ + transformedShape.e)*0.5;
        }

        internal virtual double xS() {
            return transformedShape.f_;
        }

        internal virtual double xx() {
            return transformedShape.e;
        }

        internal virtual double xR() {
            return transformedShape.e_;
        }

        internal virtual double xE() {
            return transformedShape.g;
        }

        internal virtual double xu() {
            return transformedShape.n;
        }

        internal virtual void xv() {
            transformedShape.l();
        }

        /// <summary>
        /// B and l add the margin to xS and d; K and X subtract it from xx and xR.
        /// </summary>
        internal virtual double B(double margin) {
            return this.xS() + margin;
        }

        internal virtual double l(double margin) {
            return d() + margin;
        }

        internal virtual double K(double margin) {
            return xx() - margin;
        }

        internal virtual double X(double margin) {
            return xR() - margin;
        }

        /// <summary>
        /// Merges other's shape into this transformed copy, then writes both copies back into their
        /// originals through xL, so the original shapes show the merged and moved state.
        /// </summary>
        internal virtual void Ok(Leh other) {
            transformedShape.U(other.transformedShape);
            this.xL();
            other.xL();
        }

        /// <summary>
        /// y is the same as gA, and w moves by -distance along the second coordinate.
        /// </summary>
        internal virtual void y(double distance) {
            this.gA(distance);
        }

        internal virtual void w(double distance) {
            this.gB(-distance);
        }

        /// <summary>
        /// gg is the same as gB, and gn is gA with the sign flipped.
        /// </summary>
        internal virtual void gB(double distance) {
            r(0, distance);
        }

        internal virtual void gg(double distance) {
            this.gB(distance);
        }

        internal virtual void gn(double distance) {
            this.gA(-distance);
        }

        internal virtual void gA(double distance) {
            r(distance, 0);
        }

        /// <summary>
        /// Every move in this class ends here, passing dx and dy to the transformed shape's B.
        /// </summary>
        internal virtual void r(double dx, double dy) {
            transformedShape.B(dx, dy);
        }

        /// <summary>
        /// Returns the original shape, which shows moves only after xL.
        /// </summary>
        internal virtual kU.YEi xB() {
            return shape;
        }

        /// <summary>
        /// Writes the transformed shape back into the original through the matrix; S and Ok call
        /// this before the original is read.
        /// </summary>
        internal virtual void xL() {
            transformedShape.J(shape, matrix);
        }

        /// <summary>
        /// B, J, d and A shift toward Q, cgi, x and P by the measured distance minus distance. gs,
        /// gM, gl and gQ below do the same with offset 0. All of them pass cutAngle false.
        /// </summary>
        internal virtual LeS.Ynn B(Lw point, double distance) {
            return Shift(LeS.Ynn.Q, point, distance, false);
        }

        internal virtual LeS.Ynn J(Lw point, double distance) {
            return Shift(LeS.Ynn.cgi, point, distance, false);
        }

        internal virtual LeS.Ynn d(Lw point, double distance) {
            return Shift(LeS.Ynn.x, point, distance, false);
        }

        internal virtual LeS.Ynn A(Lw point, double distance) {
            return t(point, distance, false);
        }

        internal virtual LeS.Ynn gs(Lw point) {
            return Shift(LeS.Ynn.Q, point, 0, false);
        }

        internal virtual LeS.Ynn gM(Lw point) {
            return Shift(LeS.Ynn.cgi, point, 0, false);
        }

        internal virtual LeS.Ynn gl(Lw point) {
            return Shift(LeS.Ynn.x, point, 0, false);
        }

        internal virtual LeS.Ynn gQ(Lw point) {
            return t(point, 0, false);
        }

        /// <summary>
        /// Only t lets the caller set cutAngle, and only for direction P.
        /// </summary>
        internal virtual LeS.Ynn t(Lw dir, double angle, bool cutAngle) {
            return Shift(LeS.Ynn.P, dir, angle, cutAngle);
        }

        private LeS.Ynn Shift(LeS.Ynn dir, Lw point, double angle, bool cutAngle) {
            LeS.Ynn best = ComputeShift(dir, point, angle, cutAngle);
            this.r(best.E(0), best.E(1));
            return best;
        }

        /// <summary>
        /// diff is IL minus angle, and the move vector is dir scaled by diff. Example: Q with IL 10
        /// and angle 3 gives (0,7); P gives (0,-7).
        /// </summary>
        private LeS.Ynn ComputeShift(LeS.Ynn dir, Lw point, double angle, bool cutAngle) {
            double diff = IL(dir, point) - angle;
            if (cutAngle) {
                // With cutAngle set, a negative diff yields the zero vector O, so Shift does not
                // move the shape.
                if(diff < 0) return LeS.Ynn.O;
            }
            return dir.Oh(diff);
        }

        /// <summary>
        /// Operand order depends on the sign of the direction's sum: P and x call point.wx(side),
        /// while cgi and Q call side.wx(point).
        /// </summary>
        internal virtual double IL(LeS.Ynn dir, Lw point) {
            if (dir.l() < 0) {
                return point.wx(OP(dir));
            } else {
                return OP(dir).wx(point);
            }
        }

        internal virtual double IL(int dir, Lw point) {
            return IL(LeS.Ynn.r(dir), point);
        }

        /// <summary>
        /// Maps P, cgi and Q to indices 0, 1 and 2. Any other vector, including the zero O, falls
        /// through to index 3.
        /// </summary>
        internal virtual Lw OP(LeS.Ynn dir) {
            if (object.Equals(dir, LeS.Ynn.P)) {
                return OP(0);
            } else {
                if (object.Equals(dir, LeS.Ynn.cgi)) {
                    return OP(1);
                } else {
                    if (object.Equals(dir, LeS.Ynn.Q)) {
                        return OP(2);
                    }
                }
            }
            return OP(3);
        }

        internal virtual Lw gK(Lw simpleAdjPoint) {
            return ApplySideTo(LeS.Ynn.cgi, simpleAdjPoint);
        }

        internal virtual Lw gV(Lw simpleAdjPoint) {
            return ApplySideTo(LeS.Ynn.Q, simpleAdjPoint);
        }

        internal virtual Lw gP(Lw simpleAdjPoint) {
            return ApplySideTo(LeS.Ynn.x, simpleAdjPoint);
        }

        internal virtual Lw gJ(Lw simpleAdjPoint) {
            return ApplySideTo(LeS.Ynn.P, simpleAdjPoint);
        }

        /// <summary>
        /// Modifies and returns the caller's point, applying u for P and x, or g for cgi and Q,
        /// with the shape's side as argument.
        /// </summary>
        private Lw ApplySideTo(LeS.Ynn dir, Lw simpleAdjPoint) {
            Lw adjPoint = OP(dir);
            if (dir.l() < 0)
                simpleAdjPoint.u(adjPoint);
            else
                simpleAdjPoint.g(adjPoint);
            return simpleAdjPoint;
        }

        internal virtual void gF(Lw point) {
            ApplyToSide(LeS.Ynn.cgi, point);
        }

        internal virtual void gX(Lw point) {
            ApplyToSide(LeS.Ynn.Q, point);
        }

        internal virtual void go(Lw point) {
            ApplyToSide(LeS.Ynn.x, point);
        }

        internal virtual void gy(Lw point) {
            ApplyToSide(LeS.Ynn.P, point);
        }

        /// <summary>
        /// Reverses ApplySideTo's roles: the shape's side point is modified, and the given point is
        /// the argument.
        /// </summary>
        private void ApplyToSide(LeS.Ynn dir, Lw point) {
            Lw p = OP(dir);
            if (dir.l() < 0) {
                p.u(point);
            } else {
                p.g(point);
            }
        }

        /// <summary>
        /// Each Ok call merges one shape of the set into this copy and writes this copy and that
        /// shape's copy back into their originals through xL.
        /// </summary>
        internal virtual void Ok(BN set) {
            BB portIter = ((BO)set).V();
            while (portIter.l) {
                Leh port = (Leh) portIter.u();
                Ok(port);
            }
        }

        internal virtual La xg() {
            return transformedShape.c_;
        }

        /// <summary>
        /// Moves so that xE and xu become x and y; for example, xE 3 and xu 4 with H(10,10) moves
        /// by (7,6).
        /// </summary>
        internal virtual void H(double x, double y) {
            this.r(x - xE(), y - xu());
        }

        /// <summary>
        /// ge applies the cgi and x sides to p, and gh applies the Q and P sides.
        /// </summary>
        internal virtual void ge(Lw p) {
            gF(p);
            go(p);
        }

        internal virtual void gh(Lw p) {
            gX(p);
            gy(p);
        }

        /// <summary>
        /// xm is d minus xR, and xj is xS minus xx.
        /// </summary>
        internal virtual double xm() {
            return d() - xR();
        }

        internal virtual LeS.YnX xn() {
            return matrix;
        }

        internal virtual double xj() {
            return xS() - xx();
        }
    }
}
