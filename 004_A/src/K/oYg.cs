namespace K {
    using System;
    using System.Collections;
    
    /// <summary>
    /// Segment between two homogeneous nodes; caches the cross-multiplied deltas so repeated
    /// predicates avoid recomputing them.
    /// </summary>
    sealed internal class oYg {
        
        // the computer used for the geometric predicates
        private readonly oYf computer;
        
        // the first node of the segment
        private readonly oYJ source;
        
        // the second node of the segment
        private readonly oYJ target;

        // the lower vertex
        private readonly oYJ lower;
        
        // the upper vertex.
        private readonly oYJ upper;
        
        // the x delta of the segment.
        private readonly oYk deltaX;
        
        // the y delta of the segment.
        private readonly oYk deltaY;
        
        //--------------------------------------------------------------------------
        // Constructors
        //--------------------------------------------------------------------------
        
        // Constructs a segment for the given nodes
        // @param source the first node of the segment
        // @param target the second node of the segment
        // @param computer the computer used for the geometric predicates
        public oYg(oYJ source, oYJ target, oYf computer) {
            this.source = source;
            this.target = target;
            // Deltas are scaled by both weights: x_t*w_s - x_s*w_t, so no division is needed and
            // the value stays exact.
            this.deltaX = target.f().fU(source.a()).SZ(source.f().fU(target.a()));
            this.deltaY = target.e().fU(source.a()).SZ(source.e().fU(target.a()));
            this.computer = computer;
            // lower/upper follow the point comparer, not source/target order, so the range check
            // in fX works for either direction.
            if (computer.at().Compare(source, target) < 0) {
                lower = source; upper = target;
            } else {
                lower = target; upper = source;
            }
        }
        //--------------------------------------------------------------------------
        // Properties
        //--------------------------------------------------------------------------
        
        // @returns the first node of this segment
        public oYJ d() {
            return source;
        }
        
        // @returns the second node of this segment
        public oYJ b() {
            return target;
        }
        
        // @returns the x delta of this segment
        public oYk c() {
            return deltaX;
        }
        
        // @returns the y delta of this segment
        public oYk e() {
            return deltaY;
        }
        
        // Tells whether or not this segment is degenerated to a point.
        // @return <code>true</code> if this segment consists of two equal nodes;
        // <code>false</code>, otherwise.
        public bool a() {
            // Both deltas zero means source and target coincide even if their homogeneous triples
            // differ by a factor.
            return deltaX.bV() == 0 && deltaY.bV() == 0;
        }
        
        //--------------------------------------------------------------------------
        // Other methods
        //--------------------------------------------------------------------------
        
        // Tells whether or not the given node is located 'on' this segment
        // @param
        //            p the node to perform the test for.
        // @return <code>true</code> if this node is on this segment;
        // <code>false</code>, otherwise.
        public bool fX(oYJ p) {
            if (a()) { // this is a point
                return source.Equals(p);
            } else {
                oYJ s = d(), t = b();
                // Collinearity alone is not enough; the comparer range check below restricts p to
                // the span between the endpoints.
                if (computer.wj(s, t, p) == 0) { // p collinear with s-t
                    System.Collections.IComparer comparer = computer.at();
                    return comparer.Compare(lower, p) <= 0 && comparer.Compare(p, upper) <= 0;
                }
            }
            return false;
        }
        
        // Tells whether or not the given segment intersects this segment.
        // @param
        //            other the segment to be tested related to intersection.
        // @return <code>true</code> if other and this segment intersects;
        // <code>false</code>, otherwise.
        public bool fX(oYg other) {
            if (this.a()) { // this is a node
                return other.fX(source);
            } else if (other.a()) { // other is a node
                return fX(other.d());
            }
            // Each value is -1, 0 or 1 from the orientation test of one segment's endpoint against
            // the other segment's line.
            int f1 = computer.rh(this, other.d()), f2 = computer.rh(this, other.b()), f3 = computer.rh(other, d()), f4 = computer.rh(other, b());
            // Handle intersection between two non-trivial segments consisting of two nodes
            if (f1 != 0 || f2 != 0) {
                return f1 != f2 && f3 != f4;
            }
            // both segments are collinear
            return other.fX(d()) || other.fX(b()) || fX(other.d()) || fX(other.b());
        }
        
        // Computes the intersection node of the given segment with this segment.
        // @param
        //            other the segment to compute the intersection with.
        // @return the Node object of the intersection node; <b>null</b>, if the
        // given segment does not intersect with this segment at all.
        public oYJ L(oYg other) {
            oYJ s = source, t = target, u = other.d(), v = other.b();
            if (this.a()) { // this is a node
                return other.fX(s) ? s : null;
            } else if (other.a()) { // other is a node
                return fX(u) ? u : null;
            }
            int side1 = computer.rh(this, other.d()), side2 = computer.rh(this, other.b()), side3 = computer.rh(other, d()), side4 = computer.rh(other, b());
            // Handle intersection between two non-trivial segments consisting of two nodes
            if (side1 != 0 || side2 != 0) {
                // Same sides (including both zero is excluded above) means no crossing; otherwise
                // the line intersection is the crossing point.
                return (side1 == side2 || side3 == side4) ? null : T(other);
            }
            // Collinear overlap: any shared endpoint is returned, checked in this fixed order, so
            // only one point of the overlap is reported.
            if (other.fX(s)) {
                return s;
            } else if (other.fX(t)) {
                return t;
            } else if (fX(u)) {
                return u;
            } else if (fX(v)) {
                return v;
            }
            return null;
        }
        
        // Computes the intersection Node of the lines through the given segment
        // and this segment.
        // @param
        //            other the segment to intersect with
        // @return the intersection node; <b>null</b>, if the segments are parallel
        public oYJ T(oYg other) {
            oYJ s = source, t = target;
            oYJ u = other.d(), v = other.b();
            // Zero denominator means parallel or collinear lines, for which no single intersection
            // exists.
            oYk denominator = deltaY.fU(other.c()).SZ(other.e().fU(deltaX));
            bool intersects = denominator.bV() != 0;
            oYk thisCross = t.f().fU(s.e()).SZ(s.f().fU(t.e()));
            oYk otherCross = v.f().fU(u.e()).SZ(u.f().fU(v.e()));
            // Result is homogeneous (x, y, denominator); the sign of the denominator is carried in
            // the weight rather than normalised.
            oYk x = (otherCross.fU(deltaX).SZ(thisCross.fU(other.c())));
            if (intersects) {
                oYk y = (otherCross.fU(deltaY).SZ(thisCross.fU(other.e())));
                return new oYJ(x, y, denominator);
            } else {
                return null;
            }
        }
        
        /// <summary>
        /// Equality is directional: a segment and its reverse are not equal.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == this)
                return true;
            else if (obj is oYg) {
                oYg other = (oYg)obj;
                if (other.d().Equals(source) && other.b().Equals(target)) {
                    return true;
                }
            }
            return false;
        }
        
        public override int GetHashCode() {
            return 31*okC.F<object>(source, 'ƃ', 'Ƌ') + target.GetHashCode();
        }
        
        public override string ToString() {
            return oou.D(new object[] {"[S: ", source, " - T:", target, ']'}, 505, 440);
        }
    }
}
