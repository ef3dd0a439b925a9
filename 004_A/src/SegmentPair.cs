/*
 * Represents a directed segment between two HomogeneousPoints, with exact x and y numerators built
 * from its endpoints in the constructor. The containment, intersection test and intersection point
 * all call back into an IPointGeometry for orientation and ordering. ComputeIntersection combines
 * the numerators of both segments to build the meeting point. A segment whose two numerators both
 * have GetCount 0 is treated as a single point.
 */
using System;

using System.Collections.Generic;

internal class SegmentPair
{
    public SegmentPair(HomogeneousPoint source, HomogeneousPoint target, IPointGeometry geometry)
    {
        this.source = source;
        this.target = target;
        // Each numerator pairs one endpoint's coordinate with the other endpoint's w through
        // Subtract, in the same crossed pattern the comparers use.
        this.xNumerator = this.target.GetXExact().Subtract(this.source.GetWExact()).Intersect(this.source.GetXExact().Subtract(this.target.GetWExact()));
        this.yNumerator = this.target.GetYExact().Subtract(this.source.GetWExact()).Intersect(this.source.GetYExact().Subtract(this.target.GetWExact()));
        this.geometry = geometry;
        // minPoint and maxPoint are the endpoints ordered by GetLexicographicComparer, used for range tests along
        // a collinear line.
        if (this.geometry.GetLexicographicComparer().Compare(this.source, this.target) < 0)
        {
            this.minPoint = this.source;
            this.maxPoint = this.target;
        }
        else
        {
            this.minPoint = this.target;
            this.maxPoint = this.source;
        }
    }

    public virtual HomogeneousPoint Source()
    {
        return this.source;
    }

    public virtual HomogeneousPoint Target()
    {
        return this.target;
    }

    public virtual IChainable XNumerator()
    {
        return this.xNumerator;
    }

    public virtual IChainable YNumerator()
    {
        return this.yNumerator;
    }

    public virtual bool IsDegenerate()
    {
        return this.xNumerator.GetCount() == 0 && this.yNumerator.GetCount() == 0;
    }

    public virtual bool ContainsPoint(HomogeneousPoint point)
    {
        // A degenerate segment contains only points equal to its source.
        if (this.IsDegenerate())
        {
            return this.source.Equals(point);
        }
        HomogeneousPoint start = this.Source();
        HomogeneousPoint end = this.Target();
        if (this.geometry.CompareTriple(start, end, point) != 0)
        {
            return false;
        }
        // The range check is lexicographic rather than by x alone, so vertical segments, whose
        // endpoints tie in x, are still bounded through y.
        IComparer<object> comparer = this.geometry.GetLexicographicComparer();
        return comparer.Compare(this.minPoint, point) <= 0 && comparer.Compare(point, this.maxPoint) <= 0;
    }

    public virtual bool IntersectsWith(SegmentPair other)
    {
        if (this.IsDegenerate())
        {
            // Degenerate segments reduce to a point-on-segment test in either direction.
            return other.ContainsPoint(this.source);
        }
        if (other.IsDegenerate())
        {
            return this.ContainsPoint(other.Source());
        }
        int num = this.geometry.CompareSegment(this, other.Source());
        int num2 = this.geometry.CompareSegment(this, other.Target());
        int num3 = this.geometry.CompareSegment(other, this.Source());
        int num4 = this.geometry.CompareSegment(other, this.Target());
        // Both ends of the other segment lie on this segment's line, so the segments are collinear
        // and meet only if one contains an endpoint of the other.
        if (num == 0 && num2 == 0)
        {
            return other.ContainsPoint(this.Source()) || other.ContainsPoint(this.Target()) || this.ContainsPoint(other.Source()) || this.ContainsPoint(other.Target());
        }
        // Touching counts as intersecting, because 0 differs from 1 or -1. With w 1, this
        // (0,0)-(2,0) and other (1,0)-(1,1) give num=0, num2=1, num3=1 and num4=-1, so the
        // T-junction returns true.
        return num != num2 && (num3 != num4);
    }

    public virtual HomogeneousPoint IntersectionWith(SegmentPair other)
    {
        HomogeneousPoint ownSource = this.source;
        HomogeneousPoint ownTarget = this.target;
        HomogeneousPoint otherSource = other.Source();
        HomogeneousPoint otherTarget = other.Target();
        if (this.IsDegenerate())
        {
            if (!other.ContainsPoint(ownSource))
            {
                return null;
            }
            return ownSource;
        }
        else
        {
            if (other.IsDegenerate())
            {
                if (!this.ContainsPoint(otherSource))
                {
                    return null;
                }
                return otherSource;
            }
            else
            {
                int num = this.geometry.CompareSegment(this, other.Source());
                int num2 = this.geometry.CompareSegment(this, other.Target());
                int num3 = this.geometry.CompareSegment(other, this.Source());
                int num4 = this.geometry.CompareSegment(other, this.Target());
                // In the collinear overlap case, the first contained endpoint is returned, checked
                // in the order own source, own target, other source, other target. An overlap
                // yields one endpoint, not the shared piece.
                if (num == 0 && num2 == 0)
                {
                    if (other.ContainsPoint(ownSource))
                    {
                        return ownSource;
                    }
                    if (other.ContainsPoint(ownTarget))
                    {
                        return ownTarget;
                    }
                    if (this.ContainsPoint(otherSource))
                    {
                        return otherSource;
                    }
                    if (this.ContainsPoint(otherTarget))
                    {
                        return otherTarget;
                    }
                    return null;
                }
                else
                {
                    if (num != num2 && num3 != num4)
                    {
                        // The crossing is computed only after the four orientations confirm it, so
                        // ComputeIntersection does not have to check that the meeting point lies
                        // within both segments.
                        return this.ComputeIntersection(other);
                    }
                    return null;
                }
            }
        }
    }

    /// <summary>
    /// Builds w from both segments' numerators and returns null when its GetCount is 0. x and y
    /// combine each segment's cross term with the other segment's numerators, and the
    /// HomogeneousPoint constructor then applies its Negate step to w.
    /// </summary>
    public virtual HomogeneousPoint ComputeIntersection(SegmentPair other)
    {
        HomogeneousPoint ownSource = this.source;
        HomogeneousPoint ownTarget = this.target;
        HomogeneousPoint otherSource = other.Source();
        HomogeneousPoint otherTarget = other.Target();
        IChainable w = this.yNumerator.Subtract(other.XNumerator()).Intersect(other.YNumerator().Subtract(this.xNumerator));
        if (w.GetCount() == 0)
        {
            return null;
        }
        IChainable ownCross = ownTarget.GetXExact().Subtract(ownSource.GetYExact()).Intersect(ownSource.GetXExact().Subtract(ownTarget.GetYExact()));
        IChainable otherCross = otherTarget.GetXExact().Subtract(otherSource.GetYExact()).Intersect(otherSource.GetXExact().Subtract(otherTarget.GetYExact()));
        IChainable x = otherCross.Subtract(this.xNumerator).Intersect(ownCross.Subtract(other.XNumerator()));
        IChainable y = otherCross.Subtract(this.yNumerator).Intersect(ownCross.Subtract(other.YNumerator()));
        return new HomogeneousPoint(x, y, w);
    }

    public override bool Equals(object other)
    {
        if (other == this)
        {
            return true;
        }
        if (!(other is SegmentPair))
        {
            return false;
        }
        SegmentPair segment = (SegmentPair)other;
        // Direction matters: a segment and its reverse are not Equals, since source must match
        // source and target must match target.
        return segment.Source().Equals(this.source) && segment.Target().Equals(this.target);
    }

    public override int GetHashCode()
    {
        // Uses the endpoint hashes in the same source-then-target order as Equals, so equal
        // segments hash alike whenever equal points do.
        return 31*this.source.GetHashCode() + this.target.GetHashCode();
    }

    public override string ToString()
    {
        return "[S: " + this.source + " - T:" + this.target + "]";
    }

    private readonly IPointGeometry geometry;

    private readonly HomogeneousPoint source;

    private readonly HomogeneousPoint target;

    private readonly HomogeneousPoint minPoint;

    private readonly HomogeneousPoint maxPoint;

    private readonly IChainable xNumerator;

    private readonly IChainable yNumerator;
}
