/*
 * Represents a segment between two homogeneous points and tests containment and intersection with
 * exact arithmetic. The constructor caches the endpoint differences and the endpoints ordered by
 * the kernel's point comparer. Contains, Intersects and Intersection build on kernel orientation
 * and side tests. LineIntersection turns two segments' supporting lines into one homogeneous
 * point, with no division.
 */
using System;
using System.Collections;

namespace y.algo
{
	/// <summary>
	/// A segment between two exact points.
	/// </summary>
	internal class Segment
	{
		private readonly GeometryKernel kernel;

		private readonly HomogeneousPoint source;

		private readonly HomogeneousPoint target;

		/// <summary>
		/// Endpoints ordered by the kernel's point comparer, so Contains can test a collinear point
		/// with two comparisons.
		/// </summary>
		private readonly HomogeneousPoint min;

		private readonly HomogeneousPoint max;

		private readonly ExactNumber deltaX;

		private readonly ExactNumber deltaY;

		public Segment(HomogeneousPoint source, HomogeneousPoint target, GeometryKernel kernel)
		{
			this.source = source;
			this.target = target;
			// Cross-multiplying by the other point's W gives the X difference scaled by
			// source.W*target.W, with no division; for source (1,0,1) and target (4,0,2),
			// 4*1-1*2=2, which is (2-1)*1*2.
			deltaX = this.target.GetX().Multiply(this.source.GetW()).Subtract(this.source.GetX().Multiply(this.target.GetW()));
			deltaY = this.target.GetY().Multiply(this.source.GetW()).Subtract(this.source.GetY().Multiply(this.target.GetW()));
			this.kernel = kernel;
			// Endpoints that compare equal fall through, so target becomes min.
			if (this.kernel.PointComparer().Compare(this.source, this.target) < 0)
			{
				min = this.source;
				max = this.target;
				return;
			}
			min = this.target;
			max = this.source;
		}

		public virtual HomogeneousPoint Source
		{
			get
			{
				return source;
			}
		}

		public virtual HomogeneousPoint Target
		{
			get
			{
				return target;
			}
		}

		public virtual ExactNumber DeltaX
		{
			get
			{
				return deltaX;
			}
		}

		public virtual ExactNumber DeltaY
		{
			get
			{
				return deltaY;
			}
		}

		/// <summary>
		/// Whether source and target coincide.
		/// </summary>
		public virtual bool IsDegenerate
		{
			get
			{
				return deltaX.Signum() == 0 && deltaY.Signum() == 0;
			}
		}

		public virtual bool Contains(HomogeneousPoint point)
		{
			if (IsDegenerate)
			{
				return source.Equals(point);
			}
			HomogeneousPoint start = Source;
			HomogeneousPoint end = Target;
			// A point must lie on the supporting line before the range check, since the min/max
			// test alone only bounds it in the comparer's order.
			if (kernel.Orientation(start, end, point) != 0)
			{
				return false;
			}
			IComparer comparer = kernel.PointComparer();
			if (comparer.Compare(min, point) > 0)
			{
				return false;
			}
			return comparer.Compare(point, max) <= 0;
		}

		public virtual bool Intersects(Segment other)
		{
			if (IsDegenerate)
			{
				return other.Contains(source);
			}
			if (other.IsDegenerate)
			{
				return Contains(other.Source);
			}
			// The sides of both segments' endpoints relative to the other are computed before
			// branching, though the collinear branch uses only the first two.
			int sideOfOtherSource = kernel.SideOf(this, other.Source);
			int sideOfOtherTarget = kernel.SideOf(this, other.Target);
			int sideOfSource = kernel.SideOf(other, Source);
			int sideOfTarget = kernel.SideOf(other, Target);
			// Both of other's endpoints lie on this segment's line, so the segments meet only if
			// some endpoint of one lies within the other.
			if (sideOfOtherSource == 0 && sideOfOtherTarget == 0)
			{
				if (other.Contains(Source))
				{
					return true;
				}
				if (other.Contains(Target))
				{
					return true;
				}
				if (Contains(other.Source))
				{
					return true;
				}
				return Contains(other.Target);
			}
			// Both of other's endpoints lie strictly on the same side, so other cannot reach this
			// line.
			if (sideOfOtherSource == sideOfOtherTarget)
			{
				return false;
			}
			return sideOfSource != sideOfTarget;
		}

		/// <summary>
		/// Returns a common point of both segments or null if there is none.
		/// </summary>
		public virtual HomogeneousPoint Intersection(Segment other)
		{
			HomogeneousPoint start = source;
			HomogeneousPoint end = target;
			HomogeneousPoint otherStart = other.Source;
			HomogeneousPoint otherEnd = other.Target;
			if (IsDegenerate)
			{
				if (other.Contains(start))
				{
					return start;
				}
				return null;
			}
			if (other.IsDegenerate)
			{
				if (Contains(otherStart))
				{
					return otherStart;
				}
				return null;
			}
			int sideOfOtherSource = kernel.SideOf(this, other.Source);
			int sideOfOtherTarget = kernel.SideOf(this, other.Target);
			int sideOfSource = kernel.SideOf(other, Source);
			int sideOfTarget = kernel.SideOf(other, Target);
			// For collinear overlaps only one shared endpoint is returned, not the whole overlap.
			if (sideOfOtherSource == 0 && sideOfOtherTarget == 0)
			{
				if (other.Contains(start))
				{
					return start;
				}
				if (other.Contains(end))
				{
					return end;
				}
				if (Contains(otherStart))
				{
					return otherStart;
				}
				if (Contains(otherEnd))
				{
					return otherEnd;
				}
				return null;
			}
			if (sideOfOtherSource == sideOfOtherTarget)
			{
				return null;
			}
			if (sideOfSource == sideOfTarget)
			{
				return null;
			}
			return LineIntersection(other);
		}

		/// <summary>
		/// Returns the intersection of the supporting lines or null for parallel lines.
		/// </summary>
		public virtual HomogeneousPoint LineIntersection(Segment other)
		{
			HomogeneousPoint start = source;
			HomogeneousPoint end = target;
			HomogeneousPoint otherStart = other.Source;
			HomogeneousPoint otherEnd = other.Target;
			// Zero exactly when the scaled direction vectors are parallel; for (0,0,1)-(2,2,1)
			// against (0,2,1)-(2,0,1) it is 2*2-(-2)*2=8.
			ExactNumber denominator = deltaY.Multiply(other.DeltaX).Subtract(other.DeltaY.Multiply(deltaX));
			if (denominator.Signum() == 0)
			{
				return null;
			}
			// With W, the line is deltaY*X - deltaX*Y + cross*W = 0; in the example cross is 0 and
			// otherCross is 4.
			ExactNumber cross = end.GetX().Multiply(start.GetY()).Subtract(start.GetX().Multiply(end.GetY()));
			ExactNumber otherCross = otherEnd.GetX().Multiply(otherStart.GetY()).Subtract(otherStart.GetX().Multiply(otherEnd.GetY()));
			ExactNumber x = otherCross.Multiply(deltaX).Subtract(cross.Multiply(other.DeltaX));
			ExactNumber y = otherCross.Multiply(deltaY).Subtract(cross.Multiply(other.DeltaY));
			// Solved by Cramer's rule and left unnormalized; the example gives (8,8,8), which is
			// the point (1,1).
			return new HomogeneousPoint(x, y, denominator);
		}

		public override bool Equals(object o)
		{
			if (o == this)
			{
				return true;
			}
			if (!(o is Segment))
			{
				return false;
			}
			Segment other = (Segment) o;
			// Source and target are compared in order, so a reversed segment is unequal, which
			// matches GetHashCode.
			if (!other.Source.Equals(source))
			{
				return false;
			}
			return other.Target.Equals(target);
		}

		public override int GetHashCode()
		{
			return 31 * source.GetHashCode() + target.GetHashCode();
		}

		public override string ToString()
		{
			return "[S: " + source + " - T:" + target + ']';
		}
	}
}
