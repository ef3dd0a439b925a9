/*
 * Wraps one layout shape: originalShape is kept as given, and a working shape is derived from it
 * through the inverse of modificationMatrix, so all positioning happens in the transformed
 * orientation. Accessors read edges, centers and sizes from the working shape, and moves shift it.
 * Move and Offset slide the shape along a compass vector by the distance LM measures to a Yd side
 * of another shape, less spacing. tg rebuilds the working shape from the original and the matrix,
 * and yL merges a descendant's working shape into this one before both are rebuilt.
 */
namespace zaldaNia.Layout
{
    using System;

    /// <summary>
    /// The protected constructor leaves all three fields null; the internal constructor is the one
    /// that sets up a usable instance.
    /// </summary>
    public class YCd {
        private qP.xI originalShape;
        private YCK.qTJ modificationMatrix;
        private qP.xI shape;

        protected YCd() {
        }

        /// <summary> general constructor (usually for permanent nodeMods)
        /// 
        /// </summary>
        internal YCd(YCK.qTJ modificationMatrix, qP.xI originalShape) {
            // Both arguments are required; the working shape comes from xB applied with the
            // inverse matrix t().
            if (originalShape == null)
                throw new System.ArgumentNullException("originalShape was null");
            if (modificationMatrix == null)
                throw new System.ArgumentNullException("modificationMatrix was null");
            this.originalShape = originalShape;
            this.modificationMatrix = modificationMatrix;
            this.shape = originalShape.xB(modificationMatrix.t());
        }

        internal virtual void t(double x, double y) {
            this.shape.t(x, y);
        }

        internal virtual void V(double x1, double y1, double x2, double y2) {
            this.shape.B(x1, y1, x2, y2);
        }

        internal virtual void B(double x1, double y1, double x2, double y2) {
            this.shape.x(x1, y1, x2, y2);
        }

        internal virtual Yd yh(int side) {
            return this.shape.z(side);
        }

        internal virtual double r() {
            return this.shape.v;
        }

        internal virtual double w() {
            return this.shape.y;
        }

        internal virtual double l() {
            return this.shape.e_;
        }

        internal virtual double j() {
            // Center x is the mean of the values z() and tv() return.
            return (this.shape.A + this.shape.d_) * 0.5;
        }

        internal virtual double q() {
            return (this.shape.e_ + this.shape.U) * 0.5;
        }

        internal virtual double z() {
            return this.shape.A;
        }

        internal virtual double tv() {
            return this.shape.d_;
        }

        internal virtual double tt() {
            return this.shape.U;
        }

        internal virtual double to() {
            return this.shape.L;
        }

        internal virtual double ty() {
            return this.shape.f_;
        }

        internal virtual void tn() {
            this.shape.j();
        }

        internal virtual double r(double margin) {
            // The margin overloads move the max-side values outward and the min-side values
            // inward, e.g. z() 30 with margin 5 gives 35, and tv() 10 gives 5.
            return z() + margin;
        }

        internal virtual double l(double margin) {
            return l() + margin;
        }

        internal virtual double j(double margin) {
            return tv() - margin;
        }

        internal virtual double q(double margin) {
            return tt() - margin;
        }

        internal virtual void yL(YCd descendant) {
            this.shape.m(descendant.shape);
            tg();
            descendant.tg();
        }

        internal virtual void z(double distance) {
            // z and tn move along +x, ty along -x, tt and to along +y, and tv along -y; all end in
            // U, which offsets the working shape.
            tn(distance);
        }

        internal virtual void tv(double distance) {
            tt(-distance);
        }

        internal virtual void tt(double distance) {
            U(0, distance);
        }

        internal virtual void to(double distance) {
            tt(distance);
        }

        internal virtual void ty(double distance) {
            tn(-distance);
        }

        internal virtual void tn(double distance) {
            U(distance, 0);
        }

        internal virtual void U(double dx, double dy) {
            this.shape.o(dx, dy);
        }

        internal virtual qP.xI tr() {
            return this.originalShape;
        }

        internal virtual void tg() {
            this.shape.l(originalShape, modificationMatrix);
        }

        internal virtual YCK.qTT o(Yd other, double spacing) {
            // o, r, j and D move this shape south, east, west and north toward other, keeping a
            // gap of spacing; tr, tg, tp and ta do the same with no gap.
            return Move(YCK.qTT.L, other, spacing, false);
        }

        internal virtual YCK.qTT r(Yd other, double spacing) {
            return Move(YCK.qTT.x, other, spacing, false);
        }

        internal virtual YCK.qTT j(Yd other, double spacing) {
            return Move(YCK.qTT.cfi, other, spacing, false);
        }

        internal virtual YCK.qTT D(Yd other, double spacing) {
            return V(other, spacing, false);
        }

        internal virtual YCK.qTT tr(Yd other) {
            return Move(YCK.qTT.L, other, 0, false);
        }

        internal virtual YCK.qTT tg(Yd other) {
            return Move(YCK.qTT.x, other, 0, false);
        }

        internal virtual YCK.qTT tp(Yd other) {
            return Move(YCK.qTT.cfi, other, 0, false);
        }

        internal virtual YCK.qTT ta(Yd other) {
            return V(other, 0, false);
        }

        internal virtual YCK.qTT V(Yd other, double spacing, bool onlyPositive) {
            // When onlyPositive is set, a move whose distance comes out negative is skipped.
            return Move(YCK.qTT.B, other, spacing, onlyPositive);
        }

        private YCK.qTT Move(YCK.qTT direction, Yd other, double spacing, bool onlyPositive) {
            YCK.qTT offset = Offset(direction, other, spacing, onlyPositive);
            U(offset.q(0), offset.q(1));
            return offset;
        }

        private YCK.qTT Offset(YCK.qTT direction, Yd other, double spacing, bool onlyPositive) {
            // The LM distance minus spacing, scaled along the direction; e.g. east with LM 50 and
            // spacing 10 yields (40,0). With onlyPositive, LM 5 and spacing 10, the result is cfj
            // and U moves by zero.
            double distance = LM(direction, other) - spacing;
            if (onlyPositive && distance < 0) {
                return YCK.qTT.cfj;
            }
            return direction.yO(distance);
        }

        internal virtual double LM(YCK.qTT direction, Yd other) {
            // For north and west, whose component sum is negative, the roles swap: other measures
            // toward this shape's side instead of the side measuring toward other.
            if (direction.r() < 0) {
                return other.El(yh(direction));
            } else {
                return yh(direction).El(other);
            }
        }

        internal virtual double LM(int direction, Yd other) {
            return LM(YCK.qTT.z(direction), other);
        }

        internal virtual Yd yh(YCK.qTT direction) {
            // Any vector other than north, east or south, including cfj, is treated as side 3.
            if (direction == YCK.qTT.B) {
                return yh(0);
            } else if (direction == YCK.qTT.x) {
                return yh(1);
            } else if (direction == YCK.qTT.L) {
                return yh(2);
            } else {
                return yh(3);
            }
        }

        internal virtual Yd tw(Yd target) {
            return MergeSideInto(YCK.qTT.x, target);
        }

        internal virtual Yd tD(Yd target) {
            return MergeSideInto(YCK.qTT.L, target);
        }

        internal virtual Yd tl(Yd target) {
            return MergeSideInto(YCK.qTT.cfi, target);
        }

        internal virtual Yd tE(Yd target) {
            return MergeSideInto(YCK.qTT.B, target);
        }

        private Yd MergeSideInto(YCK.qTT direction, Yd target) {
            Yd side = yh(direction);
            // North and west use A, east and south use y; target is changed and also returned.
            if (direction.r() < 0) {
                target.A(side);
            } else {
                target.y(side);
            }
            return target;
        }

        internal virtual void tU(Yd source) {
            MergeIntoSide(YCK.qTT.x, source);
        }

        internal virtual void tj(Yd source) {
            MergeIntoSide(YCK.qTT.L, source);
        }

        internal virtual void tx(Yd source) {
            MergeIntoSide(YCK.qTT.cfi, source);
        }

        internal virtual void ti(Yd source) {
            MergeIntoSide(YCK.qTT.B, source);
        }

        private void MergeIntoSide(YCK.qTT direction, Yd source) {
            Yd side = yh(direction);
            // Same choice of A or y as MergeSideInto, but here this shape's own side receives
            // source.
            if (direction.r() < 0) {
                side.A(source);
            } else {
                side.y(source);
            }
        }

        internal virtual void yL(tV descendants) {
            tG cursor = ((tf) descendants).O();
            while (cursor.C) {
                YCd descendant = (YCd) cursor.d();
                yL(descendant);
            }
        }

        internal virtual void c(double x, double y) {
            // Moves the shape so that to() and ty() become x and y; e.g. to() 4 with c(10, …)
            // shifts by 6 in x.
            U(x - to(), y - ty());
        }

        internal virtual void th(Yd source) {
            // Merges source into the east and west sides; tM below does the same for south and
            // north.
            tU(source);
            tx(source);
        }

        internal virtual void tM(Yd source) {
            tj(source);
            ti(source);
        }

        internal virtual double ta() {
            // Height as l() minus tt(); tD below gives the width as z() minus tv().
            return l() - tt();
        }

        internal virtual YCK.qTJ tw() {
            return modificationMatrix;
        }

        internal virtual double tD() {
            return z() - tv();
        }
    }
}
