/*
 * Holds a segment between two points. It derives deltaX and deltaY from the endpoints once and
 * also keeps the endpoints as lower and upper, in the order of the comparer from geometry.at().
 * Contains, Intersects and Intersection first handle a degenerate segment, one with both deltas at
 * RB() zero, by testing its source alone. Otherwise they use geometry.du side values of each
 * endpoint against the other segment and fall back to containment tests when both of the other's
 * endpoints give zero.
 */
namespace m {
    internal sealed class HomogeneousSegment {
        private readonly eLC geometry;
        private readonly HomogeneousPoint source;
        private readonly HomogeneousPoint target;
        private readonly HomogeneousPoint lower;
        private readonly HomogeneousPoint upper;
        private readonly eLp deltaX;
        private readonly eLp deltaY;
        public HomogeneousSegment(HomogeneousPoint source, HomogeneousPoint target, eLC geometry) {
            this.source = source;
            this.target = target;
            deltaX = this.target.X.JS(this.source.W).Jx(this.source.X.JS(this.target.W));
            deltaY = this.target.Y.JS(this.source.W).Jx(this.source.Y.JS(this.target.W));
            this.geometry = geometry;
            // A tie under the comparer makes target the lower end; Contains tests points against
            // the range lower..upper.
            if (this.geometry.at().Compare(this.source, this.target) < 0) {
                lower = this.source;
                upper = this.target;
            }
            else {
                lower = this.target;
                upper = this.source;
            }
        }
        public HomogeneousPoint Source {
            get { return source; }
        }
        public HomogeneousPoint Target {
            get { return target; }
        }
        public eLp DeltaX {
            get { return deltaX; }
        }
        public eLp DeltaY {
            get { return deltaY; }
        }
        public bool IsDegenerate {
            get { return deltaX.RB() == 0 && deltaY.RB() == 0; }
        }
        /// <summary>
        /// A point lies on the segment when geometry.ga gives zero for source, target and point,
        /// and the comparer places it between lower and upper, both ends included.
        /// </summary>
        public bool Contains(HomogeneousPoint point) {
            if (IsDegenerate) {
                return vH.l<object, object>(source, point, 902, 'ϼ');
            }
            var first = Source;
            var second = Target;
            var orientation = geometry.ga(first, second, point);
            if (orientation != 0) {
                return false;
            }
            System.Collections.IComparer comparer = geometry.at();
            if (comparer.Compare(lower, point) > 0) {
                return false;
            }
            return comparer.Compare(point, upper) <= 0;
        }
        public bool Intersects(HomogeneousSegment other) {
            if (IsDegenerate) {
                return other.Contains(source);
            } else if (other.IsDegenerate) {
                return Contains(other.Source);
            } else {
                var sideOfOtherSource = geometry.du(this, other.Source);
                var sideOfOtherTarget = geometry.du(this, other.Target);
                var sideOfSource = geometry.du(other, Source);
                var sideOfTarget = geometry.du(other, Target);
                // If both of the other's endpoints are on the same side, there is no crossing;
                // otherwise this segment's endpoints must differ. For example, sides 1 and -1 for
                // the other's ends and 0 and 1 for this one's still intersect.
                if (sideOfOtherSource != 0 || sideOfOtherTarget != 0) {
                    if (sideOfOtherSource == sideOfOtherTarget) {
                        return false;
                    }
                    return sideOfSource != sideOfTarget;
                }
                // Both sides zero means collinear. Two collinear ranges overlap exactly when one
                // contains an endpoint of the other, so these four tests cover every case.
                if (other.Contains(Source)) {
                    return true;
                }
                if (other.Contains(Target)) {
                    return true;
                }
                if (Contains(other.Source)) {
                    return true;
                }
                return Contains(other.Target);
            }
        }
        /// <summary>
        /// Same cases as Intersects, but returns a point: the degenerate source, the
        /// LineIntersection of a crossing, or for a collinear overlap the first contained endpoint
        /// in the order own source, own target, other source, other target. It returns null
        /// otherwise.
        /// </summary>
        public HomogeneousPoint Intersection(HomogeneousSegment other) {
            HomogeneousPoint ownSource = source;
            HomogeneousPoint ownTarget = target;
            HomogeneousPoint otherSource = other.Source;
            HomogeneousPoint otherTarget = other.Target;
            if (IsDegenerate) {
                return other.Contains(ownSource) ? ownSource : null;
            }
            if (other.IsDegenerate) {
                return Contains(otherSource) ? otherSource : null;
            }
            int sideOfOtherSource = geometry.du(this, other.Source);
            int sideOfOtherTarget = geometry.du(this, other.Target);
            int sideOfSource = geometry.du(other, Source);
            int sideOfTarget = geometry.du(other, Target);
            if (sideOfOtherSource != 0 || sideOfOtherTarget != 0) {
                if (sideOfOtherSource == sideOfOtherTarget || sideOfSource == sideOfTarget) {
                    return null;
                }
                return LineIntersection(other);
            }
            if (other.Contains(ownSource)) {
                return ownSource;
            }
            if (other.Contains(ownTarget)) {
                return ownTarget;
            }
            if (Contains(otherSource)) {
                return otherSource;
            }
            return Contains(otherTarget) ? otherTarget : null;
        }
        /// <summary>
        /// The determinant becomes the result's w, and the HomogeneousPoint constructor then
        /// applies its w.RB() check to x, y and w together.
        /// </summary>
        public HomogeneousPoint LineIntersection(HomogeneousSegment other) {
            HomogeneousPoint ownSource = source;
            HomogeneousPoint ownTarget = target;
            HomogeneousPoint otherSource = other.Source;
            HomogeneousPoint otherTarget = other.Target;
            eLp determinant = deltaY.JS(other.DeltaX).Jx(other.DeltaY.JS(deltaX));
            if (determinant.RB() == 0) {
                // This line and the other one are parallel
                return null;
            }
            eLp ownCross = ownTarget.X.JS(ownSource.Y).Jx(ownSource.X.JS(ownTarget.Y));
            eLp otherCross = otherTarget.X.JS(otherSource.Y).Jx(otherSource.X.JS(otherTarget.Y));
            eLp x = otherCross.JS(deltaX).Jx(ownCross.JS(other.DeltaX));
            eLp y = otherCross.JS(deltaY).Jx(ownCross.JS(other.DeltaY));
            return new HomogeneousPoint(x, y, determinant);
        }
        /// <summary>
        /// Pairs source with source and target with target, so a segment is not matched against its
        /// reversed endpoints.
        /// </summary>
        public override bool Equals(object other) {
            if (other == this) {
                return true;
            }
            if (!(other is HomogeneousSegment)) {
                return false;
            }
            HomogeneousSegment segment = (HomogeneousSegment) other;
            return vH.l<object, object>(segment.Source, source, 797, 'ͧ') && vH.l<object, object>(segment.Target, target, 556, 'ɖ');
        }
        public override int GetHashCode() {
            return (31 * eev.RcW.q<object>(source, '0', 3)) + target.GetHashCode();
        }
        public override string ToString() {
            return Jy.E(new object[] { "[S: ", source, " - T:", target, ']' }, 'Ț', 'ɰ');
        }
    }
}
