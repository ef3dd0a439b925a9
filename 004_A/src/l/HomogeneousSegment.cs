/*
 * A line segment between two HomogeneousPoint ends, with tests for whether it holds a point,
 * whether it meets another segment, and where. The constructor stores deltaX and deltaY, each
 * formed from one end's coordinate and the other end's w, and sorts the ends into lower and upper
 * using the comparer from the shared Fuc geometry. Contains needs geometry.YS to report 0 and the
 * point to fall between lower and upper. Intersects and Intersection use the side values from
 * geometry.eF: a fully collinear pair falls back to end containment, and a crossing pair goes to
 * LineIntersection.
 */
using System;
using System.Collections;

namespace l
{
	internal sealed class HomogeneousSegment
	{
		private readonly Fuc geometry;
		private readonly HomogeneousPoint source;
		private readonly HomogeneousPoint target;
		/// <summary>
		/// lower and upper follow the geometry comparer, so the range test in Contains works
		/// whichever way the segment was given.
		/// </summary>
		private readonly HomogeneousPoint lower;
		private readonly HomogeneousPoint upper;
		private readonly FuF deltaX;
		private readonly FuF deltaY;
		public HomogeneousSegment(HomogeneousPoint source, HomogeneousPoint target, Fuc geometry) {
			this.source = source;
			this.target = target;
			// Each coordinate is paired with the other point's w, the same cross form that
			// HomogeneousPoint.Equals uses, so ends given at different scales still combine.
			this.deltaX = this.target.X.jq(this.source.W).jk(this.source.X.jq(this.target.W));
			this.deltaY = this.target.Y.jq(this.source.W).jk(this.source.Y.jq(this.target.W));
			this.geometry = geometry;
			if (this.geometry.at().Compare(this.source, this.target) < 0) {
				this.lower = this.source;
				this.upper = this.target;
				return;
			}
			this.lower = this.target;
			this.upper = this.source;
		}
		public HomogeneousPoint Source {
			get { return this.source; }
		}
		public HomogeneousPoint Target {
			get { return this.target; }
		}
		public FuF DeltaX {
			get { return this.deltaX; }
		}
		public FuF DeltaY {
			get { return this.deltaY; }
		}
		/// <summary>
		/// True when both deltas have sign 0, that is, both ends are the same point.
		/// </summary>
		public bool IsDegenerate {
			get { return this.deltaX.eU() == 0 && this.deltaY.eU() == 0; }
		}
		public bool Contains(HomogeneousPoint point) {
			if (this.IsDegenerate) {
				return Fcr.T<object, object>(this.source, point, 496, 384);
			}
			HomogeneousPoint start = this.Source;
			HomogeneousPoint end = this.Target;
			if (this.geometry.YS(start, end, point) != 0) {
				return false;
			}
			IComparer comparer = this.geometry.at();
			return comparer.Compare(this.lower, point) <= 0 && comparer.Compare(point, this.upper) <= 0;
		}
		public bool Intersects(HomogeneousSegment other) {
			if (this.IsDegenerate) {
				return other.Contains(this.source);
			}
			if (other.IsDegenerate) {
				return this.Contains(other.Source);
			}
			int sourceSide = this.geometry.eF(this, other.Source);
			int targetSide = this.geometry.eF(this, other.Target);
			int otherSourceSide = this.geometry.eF(other, this.Source);
			int otherTargetSide = this.geometry.eF(other, this.Target);
			// Both ends of other give side 0, so the segments share a line; they meet only if one
			// of the four ends lies on the other segment.
			if (sourceSide == 0 && targetSide == 0) {
				if (other.Contains(this.Source)) {
					return true;
				}
				if (other.Contains(this.Target)) {
					return true;
				}
				if (this.Contains(other.Source)) {
					return true;
				}
				return this.Contains(other.Target);
			}
			// Both ends of other are on the same nonzero side, so this line is never crossed.
			if (sourceSide == targetSide) {
				return false;
			}
			return otherSourceSide != otherTargetSide;
		}
		/// <summary>
		/// Follows the same case split as Intersects but returns the meeting point, or null if
		/// there is none. A collinear overlap returns the first end found inside the other segment,
		/// in the order start, end, otherStart, otherEnd.
		/// </summary>
		public HomogeneousPoint Intersection(HomogeneousSegment other) {
			HomogeneousPoint start = this.source;
			HomogeneousPoint end = this.target;
			HomogeneousPoint otherStart = other.Source;
			HomogeneousPoint otherEnd = other.Target;
			if (this.IsDegenerate) {
				if (other.Contains(start)) {
					return start;
				}
				return null;
			}
			else if (other.IsDegenerate) {
				if (this.Contains(otherStart)) {
					return otherStart;
				}
				return null;
			}
			else
			{
				int sourceSide = this.geometry.eF(this, other.Source);
				int targetSide = this.geometry.eF(this, other.Target);
				int otherSourceSide = this.geometry.eF(other, this.Source);
				int otherTargetSide = this.geometry.eF(other, this.Target);
				if (sourceSide == 0 && targetSide == 0) {
					if (other.Contains(start)) {
						return start;
					}
					if (other.Contains(end)) {
						return end;
					}
					if (this.Contains(otherStart)) {
						return otherStart;
					}
					if (this.Contains(otherEnd)) {
						return otherEnd;
					}
					return null;
				}
				if (sourceSide != targetSide && otherSourceSide != otherTargetSide) {
					return this.LineIntersection(other);
				}
				return null;
			}
		}
		public HomogeneousPoint LineIntersection(HomogeneousSegment other) {
			HomogeneousPoint start = this.source;
			HomogeneousPoint end = this.target;
			HomogeneousPoint otherStart = other.Source;
			HomogeneousPoint otherEnd = other.Target;
			// A denominator of sign 0 means the deltas give parallel directions, so there is no
			// single point and null is returned.
			FuF denominator = this.deltaY.jq(other.DeltaX).jk(other.DeltaY.jq(this.deltaX));
			if (denominator.eU() != 0) {
				FuF cross = end.X.jq(start.Y).jk(start.X.jq(end.Y));
				FuF otherCross = otherEnd.X.jq(otherStart.Y).jk(otherStart.X.jq(otherEnd.Y));
				FuF x = otherCross.jq(this.deltaX).jk(cross.jq(other.DeltaX));
				FuF y = otherCross.jq(this.deltaY).jk(cross.jq(other.DeltaY));
				// The denominator becomes w; the HomogeneousPoint constructor applies eV to all
				// three coordinates when w.eU() is not positive.
				return new HomogeneousPoint(x, y, denominator);
			}
			return null;
		}
		public override bool Equals(object other) {
			if (other == this) {
				return true;
			}
			if (!(other is HomogeneousSegment)) {
				return false;
			}
			HomogeneousSegment segment = (HomogeneousSegment)other;
			// The ends are compared source to source and target to target, so a reversed segment
			// is not equal.
			return Fcr.T<object, object>(segment.Source, this.source, 59, 75) && Fcr.T<object, object>(segment.Target, this.target, 556, 604);
		}
		public override int GetHashCode() {
			return 31 * Fxc.M<object>(this.source, 343, 367) + this.target.GetHashCode();
		}
		public override string ToString() {
			return "[S: " + this.source + " - T:" + this.target + ']';
		}
	}
}
