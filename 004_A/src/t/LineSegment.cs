/*
 * Models a segment between two HomogeneousPoint ends and holds a YkJ geometry. The geometry's at()
 * comparer orders the ends into lower and upper, and its xU and Lf results drive the containment
 * and crossing tests. deltaX and deltaY are built once from the ends and feed both IsDegenerate
 * and GetLineIntersection. Intersects and GetIntersection share one case split: degenerate
 * segments fall back to Contains, the four Lf results settle the case where an end lies off the
 * line, and Contains checks the remaining case.
 */
using System;

namespace T {
    
    
    sealed class LineSegment {
        
        private YkJ geometry;
        
        private HomogeneousPoint source;
        
        private HomogeneousPoint target;
        
        private HomogeneousPoint lower;
        
        private HomogeneousPoint upper;
        
        private Yks deltaX;
        
        private Yks deltaY;
        
        public LineSegment(HomogeneousPoint source, HomogeneousPoint target, YkJ geometry) {
            this.source = source;
            this.target = target;
            // Each delta joins one end's coordinate with the other end's w through WC and then
            // through WI.
            this.deltaX = this.target.GetX().WC(this.source.GetW()).WI(this.source.GetX().WC(this.target.GetW()));
            this.deltaY = this.target.GetY().WC(this.source.GetW()).WI(this.source.GetY().WC(this.target.GetW()));
            this.geometry = geometry;
            // A negative Compare makes source the lower end; a tie or a positive result makes
            // target the lower end.
            if ((this.geometry.at().Compare(this.source, this.target) < 0)) {
                this.lower = this.source;
                this.upper = this.target;
            }
            else {
                this.lower = this.target;
                this.upper = this.source;
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public HomogeneousPoint GetSource() {
            HomogeneousPoint result = this.source;
            return result;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public HomogeneousPoint GetTarget() {
            HomogeneousPoint result = this.target;
            return result;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public Yks GetDeltaX() {
            Yks result = this.deltaX;
            return result;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public Yks GetDeltaY() {
            Yks result = this.deltaY;
            return result;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public bool IsDegenerate() {
            // The segment counts as degenerate only when both deltas give LS() of 0, and such
            // segments skip the Lf tests in Intersects and GetIntersection.
            if (((this.deltaX.LS() == 0) 
                        && (this.deltaY.LS() == 0))) {
                bool degenerate = true;
                return degenerate;
            }
            else {
                return false;
            }
        }
        
        public bool Contains(HomogeneousPoint point) {
            System.Collections.IComparer comparer;
            // A degenerate segment defers to OJ.Q on its source and the point. Otherwise the point
            // must give xU of 0 with the ends and lie between lower and upper under the at()
            // comparer, with both bounds inclusive.
            if (this.IsDegenerate()) {
                bool equal = OJ.Q<object, object>(this.source, point, 208, 232);
                return equal;
            }
            else if ((this.geometry.xU(this.GetSource(), this.GetTarget(), point) == 0)) {
                comparer = this.geometry.at();
                if ((comparer.Compare(this.lower, point) <= 0)) {
                    bool inRange = (comparer.Compare(point, this.upper) <= 0);
                    return inRange;
                }
                return false;
            }
            return false;
        }
        
        /// Определяет то, пересекаеться ли эта 2-х вершинная структу с
        /// 2-х вершинной структурой f.
        public bool Intersects(LineSegment other) {
            if (this.IsDegenerate()) {
                bool contained = other.Contains(this.source);
                return contained;
            }
            else if (other.IsDegenerate()) {
                bool contains = this.Contains(other.GetSource());
                return contains;
            }
            else {
                int sideOfOtherStart = this.geometry.Lf(this, other.GetSource());
                int sideOfOtherEnd = this.geometry.Lf(this, other.GetTarget());
                int sideOfStart = this.geometry.Lf(other, this.GetSource());
                int sideOfEnd = this.geometry.Lf(other, this.GetTarget());
                // When one of other's ends gives a nonzero Lf against this, equal values return
                // false; otherwise the answer is whether this segment's ends give different Lf
                // values against other. Example: values 1 and -1 for other's ends, with 0 and 1
                // for this segment's ends, return true.
                if (((sideOfOtherStart != 0) 
                            || (sideOfOtherEnd != 0))) {
                    if ((sideOfOtherStart == sideOfOtherEnd)) {
                        return false;
                    }
                    bool crossing = (sideOfStart != sideOfEnd);
                    return crossing;
                }
                // Here both of other's Lf values are 0, so the segments meet only if an end of one
                // lies on the other; the four Contains checks stop at the first true result.
                if (((other.Contains(this.GetSource()) 
                            || other.Contains(this.GetTarget())) 
                            || this.Contains(other.GetSource()))) {
                    bool overlapping = true;
                    return overlapping;
                }
                return this.Contains(other.GetTarget());
            }
        }
        
        /// Возвращает пересекающую точку этой 2-х вершинной структуры с структурой f.
        public HomogeneousPoint GetIntersection(LineSegment other) {
            // Uses the same case split as Intersects but returns a point, and returns null
            // wherever no case yields one.
            HomogeneousPoint start = this.source;
            HomogeneousPoint end = this.target;
            HomogeneousPoint otherStart = other.GetSource();
            HomogeneousPoint otherEnd = other.GetTarget();
            if (this.IsDegenerate()) {
                if (other.Contains(start)) {
                    return start;
                }
            }
            else if (other.IsDegenerate()) {
                if (this.Contains(otherStart)) {
                    return otherStart;
                }
            }
            else {
                int sideOfOtherStart = this.geometry.Lf(this, other.GetSource());
                int sideOfOtherEnd = this.geometry.Lf(this, other.GetTarget());
                int sideOfStart = this.geometry.Lf(other, this.GetSource());
                int sideOfEnd = this.geometry.Lf(other, this.GetTarget());
                if (((sideOfOtherStart != 0) 
                            || (sideOfOtherEnd != 0))) {
                    // A crossing needs differing Lf values on both segments; only then is
                    // GetLineIntersection asked for the point.
                    if (((sideOfOtherStart != sideOfOtherEnd) 
                                && (sideOfStart != sideOfEnd))) {
                        HomogeneousPoint crossing = this.GetLineIntersection(other);
                        return crossing;
                    }
                    return null;
                }
                // Returns the first end found on the other segment, checked in the order start,
                // end, other start, other end; this is one shared point, not the whole overlap.
                if (other.Contains(start)) {
                    return start;
                }
                else if (other.Contains(end)) {
                    return end;
                }
                else if (this.Contains(otherStart)) {
                    return otherStart;
                }
                else if (this.Contains(otherEnd)) {
                    return otherEnd;
                }
            }
            return null;
        }
        
        public HomogeneousPoint GetLineIntersection(LineSegment other) {
            HomogeneousPoint start = this.source;
            HomogeneousPoint end = this.target;
            HomogeneousPoint otherStart = other.GetSource();
            HomogeneousPoint otherEnd = other.GetTarget();
            // The denominator becomes the result's w. If its LS() is 0, null is returned;
            // otherwise x and y are built from each segment's end terms combined with the other
            // segment's deltas. No check against the segment ends is made here.
            Yks denominator = this.deltaY.WC(other.GetDeltaX()).WI(other.GetDeltaY().WC(this.deltaX));
            if ((denominator.LS() == 0)) {
                return null;
            }
            else {
                Yks cross = end.GetX().WC(start.GetY()).WI(start.GetX().WC(end.GetY()));
                Yks otherCross = otherEnd.GetX().WC(otherStart.GetY()).WI(otherStart.GetX().WC(otherEnd.GetY()));
                Yks x = otherCross.WC(this.deltaX).WI(cross.WC(other.GetDeltaX()));
                Yks y = otherCross.WC(this.deltaY).WI(cross.WC(other.GetDeltaY()));
                HomogeneousPoint intersection = new HomogeneousPoint(x, y, denominator);
                return intersection;
            }
        }
        
        public override bool Equals(object obj) {
            if ((obj == this)) {
                return true;
            }
            else if ((obj is LineSegment)) {
                LineSegment other = ((LineSegment)(obj));
                // Compares source with source and target with target through OJ.Q, never
                // crosswise, and any object that is not a LineSegment, null included, gives false.
                if ((OJ.Q<object, object>(other.GetSource(), this.source, 702, 646) 
                            && OJ.Q<object, object>(other.GetTarget(), this.target, 163, 155))) {
                    bool equal = true;
                    return equal;
                }
            }
            return false;
        }
        
        public override int GetHashCode() {
            // The source term is weighted by 31 before the target's hash is added, so the two ends
            // contribute differently.
            int hash = ((31 * vZ.sn.s<object>(this.source, 'ð', '´')) 
                        + this.target.GetHashCode());
            return hash;
        }
        
        public override string ToString() {
            string text = ((((("[S: " 
                        + this.source) 
                        + " - T:") 
                        + this.target) + ']'));
            return text;
        }
    }
}
