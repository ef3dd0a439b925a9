/*
 * Implements the IPointGeometry predicates for HomogeneousPoint values with a filtered scheme. The
 * orientation test and the three point comparers first work on the cached double approximations
 * and accept a sign only when the difference clears an error bound scaled by epsilon. They fall
 * back to the exact IChainable values only when the sign is unresolved and that bound is 1.0 or
 * more. CompareTriple is the core test: the turn, collinearity and segment tests call it, and
 * PointRegionClassifier and SegmentPair call back into it and into the shared static comparers.
 * CreatePoint turns doubles into exact points through two-decimal fractions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using static zaldaNia.Algorithms.Util.Comparers;

internal class GeometryPredicates : IPointGeometry
{
    /// <summary>
    /// Returns the one static object created when the class loads, so every caller of Instance
    /// shares it along with its static comparers.
    /// </summary>
    public static GeometryPredicates Instance()
    {
        return instance;
    }

    public virtual bool ContainsPoint(HomogeneousPoint[] polygon, HomogeneousPoint point)
    {
        // Builds a new classifier on every call, which costs a ComputeWindingSign pass and a pass
        // over all vertices. Because keepOrientation is true, SideOf is 1 for interior points when
        // WindingSign is 0 and for exterior points when it is 1.
        return new PointRegionClassifier(polygon, true, this).SideOf(point) > 0;
    }

    public virtual double GetX(HomogeneousPoint point)
    {
        // Plain double division of the cached approximations; an approximate w of 0 gives an
        // infinite or NaN result under IEEE rules.
        return point.GetXApprox() / point.GetWApprox();
    }

    public virtual double GetY(HomogeneousPoint point)
    {
        return point.GetYApprox() / point.GetWApprox();
    }

    public virtual IComparer<object> GetSegmentComparer()
    {
        return segmentComparer;
    }

    public virtual IComparer<object> GetLexicographicComparer()
    {
        return lexicographicComparer;
    }

    /// <summary>
    /// PointRegionClassifier sorts by x with this comparer and by y with GetYComparer, so swapping
    /// them changes its bounding checks.
    /// </summary>
    public virtual IComparer<object> GetXComparer()
    {
        return xCoordinateComparer;
    }

    public virtual IComparer<object> GetYComparer()
    {
        return yCoordinateComparer;
    }

    /// <summary>
    /// Gives the sign of an orientation determinant of p, q and r. For example, with approximations
    /// p=(0,0,1), q=(1,0,1) and r=(0,1,1), only qxpw and rypw are 1, so determinant = (0-1)*(0-1) -
    /// 0*0 = 1 and errorBound = 40*(0*0 + 1*1)*epsilon. Since 1 exceeds that bound, the result is
    /// 1.
    /// </summary>
    public virtual int CompareTriple(HomogeneousPoint p, HomogeneousPoint q, HomogeneousPoint r)
    {
        double px = p.GetXApprox();
        double py = p.GetYApprox();
        double pw = p.GetWApprox();
        double qx = q.GetXApprox();
        double qy = q.GetYApprox();
        double qw = q.GetWApprox();
        double rx = r.GetXApprox();
        double ry = r.GetYApprox();
        double rw = r.GetWApprox();
        // Each coordinate is multiplied by another point's w instead of dividing by its own, so
        // the test needs no division and keeps homogeneous points comparable without normalizing
        // them.
        double pyqw = py * qw;
        double qypw = qy * pw;
        double pxrw = px * rw;
        double rxpw = rx * pw;
        double pxqw = px * qw;
        double qxpw = qx * pw;
        double pyrw = py * rw;
        double rypw = ry * pw;
        // The determinant must be taken from the signed products before the following lines
        // overwrite them with their absolute values, which only feed the error bound.
        double determinant = (pxqw - qxpw) * (pyrw - rypw) - (pyqw - qypw) * (pxrw - rxpw);
        pyqw = Math.Abs(pyqw);
        qypw = Math.Abs(qypw);
        pxrw = Math.Abs(pxrw);
        rxpw = Math.Abs(rxpw);
        pxqw = Math.Abs(pxqw);
        qxpw = Math.Abs(qxpw);
        pyrw = Math.Abs(pyrw);
        rypw = Math.Abs(rypw);
        // The bound grows with the magnitudes of the products, so the same absolute difference can
        // be trusted for small coordinates and left unresolved for large ones.
        double errorBound = 40.0*((pyqw + qypw)*(pxrw + rxpw) + (pxqw + qxpw)*(pyrw + rypw))*epsilon;
        if (determinant > errorBound)
        {
            return 1;
        }
        if (determinant < -errorBound)
        {
            return -1;
        }
        // A difference inside the bound counts as zero only when the bound itself is below 1.0;
        // otherwise the sign is settled on the exact values.
        if (errorBound < 1.0)
        {
            return 0;
        }
        return ComputeExactOrientation(p, q, r);
    }

    /// <summary>
    /// Exact fallback reached only from CompareTriple when the double filter cannot decide. It
    /// pairs the same factors as the double products there (qx with pw, px with qw, and so on)
    /// through Subtract and Intersect, and returns the IndexOfItem of the two sides.
    /// </summary>
    protected virtual int ComputeExactOrientation(HomogeneousPoint p, HomogeneousPoint q, HomogeneousPoint r)
    {
        IChainable px = p.GetXExact();
        IChainable py = p.GetYExact();
        IChainable pw = p.GetWExact();
        IChainable qx = q.GetXExact();
        IChainable qy = q.GetYExact();
        IChainable qw = q.GetWExact();
        IChainable rx = r.GetXExact();
        IChainable ry = r.GetYExact();
        IChainable rw = r.GetWExact();
        IChainable deltaX = qx.Subtract(pw).Intersect(px.Subtract(qw));
        IChainable left = qy.Subtract(pw).Intersect(py.Subtract(qw)).Subtract(px.Subtract(rw).Intersect(rx.Subtract(pw)));
        return left.IndexOfItem(deltaX.Subtract(py.Subtract(rw).Intersect(ry.Subtract(pw))));
    }

    public virtual SegmentPair GetSegment(HomogeneousPoint source, HomogeneousPoint target)
    {
        return new SegmentPair(source, target, this);
    }

    public virtual HomogeneousPoint CreatePointFromYPoint(YPoint point)
    {
        return CreatePoint(point.X, point.Y);
    }

    /// <summary>
    /// Converts each coordinate to a fraction over 100 and reduces it. For x=1.5 and y=2.25,
    /// {150,100} becomes {3,2} and {225,100} becomes {9,4}, the shared divisor is
    /// GreatestCommonDivisor(2,4)=2, xScale is 1 and yScale is 2.
    /// </summary>
    public virtual HomogeneousPoint CreatePoint(double x, double y)
    {
        long[] xFraction = NormalizeFraction(ToFraction(x, 100));
        long[] yFraction = NormalizeFraction(ToFraction(y, 100));
        long divisor = GreatestCommonDivisor(xFraction[1], yFraction[1]);
        IChainable xNumerator = CreateInteger(xFraction[0]);
        IChainable xScale = CreateInteger(xFraction[1]/divisor);
        IChainable yNumerator = CreateInteger(yFraction[0]);
        IChainable yScale = CreateInteger(yFraction[1]/divisor);
        // w combines the reduced xScale with the unreduced y denominator yFraction[1], while x and
        // y each pair their numerator with the other coordinate's reduced scale.
        return new HomogeneousPoint(xNumerator.Subtract(yScale), yNumerator.Subtract(xScale), xScale.Subtract(CreateInteger(yFraction[1])));
    }

    private static IChainable CreateInteger(long value)
    {
        return new HybridInteger(value);
    }

    public virtual int CompareSegment(SegmentPair segment, HomogeneousPoint point)
    {
        // Orientation of point against the directed line from Source to Target, so swapping a
        // segment's ends flips the sign.
        return CompareTriple(segment.Source(), segment.Target(), point);
    }

    public virtual bool IsLeftTurn(HomogeneousPoint p, HomogeneousPoint q, HomogeneousPoint r)
    {
        return CompareTriple(p, q, r) < 0;
    }

    public virtual bool IsRightTurn(HomogeneousPoint p, HomogeneousPoint q, HomogeneousPoint r)
    {
        return CompareTriple(p, q, r) > 0;
    }

    public virtual bool IsCollinear(HomogeneousPoint p, HomogeneousPoint q, HomogeneousPoint r)
    {
        return CompareTriple(p, q, r) == 0;
    }

    public virtual YPoint GetPoint(HomogeneousPoint point)
    {
        return new YPoint(GetX(point), GetY(point));
    }

    /// <summary>
    /// Divides both entries in place and returns the same array. Math.Abs keeps the denominator's
    /// sign: {-150,100} gets the divisor -50, made 50, and becomes {-3,2}. {0,100} gets the divisor
    /// 100 and becomes {0,1}.
    /// </summary>
    internal static long[] NormalizeFraction(long[] fraction)
    {
        long divisor = Math.Abs(GreatestCommonDivisor(fraction[0], fraction[1]));
        fraction[0] /= divisor;
        fraction[1] /= divisor;
        return fraction;
    }

    /// <summary>
    /// Euclid's algorithm; the result can be negative when a is negative.
    /// </summary>
    internal static long GreatestCommonDivisor(long a, long b)
    {
        // Trace for (150,100): the pair goes (100,50), then (50,0), and 50 is returned.
        long num = a;
        long num2 = b;
        while (num2 != 0L)
        {
            long num3 = num;
            num = num2;
            num2 = num3%num2;
        }
        return num;
    }

    private static long[] ToFraction(double value, int scale)
    {
        // Scales by the given factor and passes the product to TruncateToLong; the scale itself
        // becomes the denominator.
        return new long[] {LangSupport.TruncateToLong(value*scale), scale};
    }

    private static readonly GeometryPredicates instance = new GeometryPredicates();

    /// <summary>
    /// 2^-52, the spacing of doubles just above 1.0, used as the unit of rounding error in every
    /// filter bound.
    /// </summary>
    private static readonly double epsilon = Math.Pow(0.5, 52.0);

    private static readonly IComparer<object> lexicographicComparer = new LexicographicComparer();

    private static readonly IComparer<object> xCoordinateComparer = new XCoordinateComparer();

    private static readonly IComparer<object> yCoordinateComparer = new YCoordinateComparer();

    private static readonly IComparer<object> segmentComparer = new SegmentComparer();

    /// <summary>
    /// Orders points by x through the products x1*w2 and x2*w1, with a tighter factor of 4 in the
    /// bound than CompareTriple uses. Approximations (1,_,2) and (1,_,4) give 4 - 2 = 2, which is
    /// above 4*6*epsilon, so the first point compares greater.
    /// </summary>
    internal class XCoordinateComparer : IComparer<object> , IOrderedComparer
    {
        public virtual int Compare(object edge1, object edge2)
        {
            HomogeneousPoint first = (HomogeneousPoint) edge1;
            HomogeneousPoint second = (HomogeneousPoint) edge2;
            double num = first.GetXApprox()*second.GetWApprox();
            double num2 = second.GetXApprox()*first.GetWApprox();
            double num3 = num - num2;
            num = Math.Abs(num);
            num2 = Math.Abs(num2);
            double num4 = 4.0*(num + num2)*epsilon;
            if (num3 > num4)
            {
                return 1;
            }
            if (num3 < -num4)
            {
                return -1;
            }
            if (num4 < 1.0)
            {
                return 0;
            }
            // Exact fallback with the same crossed pairing as the double products, compared
            // through IndexOfItem.
            IChainable firstScaled = first.GetXExact().Subtract(second.GetWExact());
            IChainable secondScaled = second.GetXExact().Subtract(first.GetWExact());
            return firstScaled.IndexOfItem(secondScaled);
        }
    }

    /// <summary>
    /// Same filter as the x comparer, applied to the y approximations and the exact y values.
    /// </summary>
    internal class YCoordinateComparer : IComparer<object> , IOrderedComparer
    {
        public virtual int Compare(object edge1, object edge2)
        {
            HomogeneousPoint first = (HomogeneousPoint) edge1;
            HomogeneousPoint second = (HomogeneousPoint) edge2;
            double num = first.GetYApprox()*second.GetWApprox();
            double num2 = second.GetYApprox()*first.GetWApprox();
            double num3 = num - num2;
            num = Math.Abs(num);
            num2 = Math.Abs(num2);
            double num4 = 4.0*(num + num2)*epsilon;
            if (num3 > num4)
            {
                return 1;
            }
            if (num3 < -num4)
            {
                return -1;
            }
            if (num4 < 1.0)
            {
                return 0;
            }
            IChainable firstScaled = first.GetYExact().Subtract(second.GetWExact());
            IChainable secondScaled = second.GetYExact().Subtract(first.GetWExact());
            return firstScaled.IndexOfItem(secondScaled);
        }
    }

    /// <summary>
    /// Orders by x and then by y. The y test runs only after x is an approximate tie with a bound
    /// below 1.0.
    /// </summary>
    internal class LexicographicComparer : IComparer<object> , IOrderedComparer
    {
        public virtual int Compare(object edge1, object edge2)
        {
            HomogeneousPoint first = (HomogeneousPoint) edge1;
            HomogeneousPoint second = (HomogeneousPoint) edge2;
            double num = first.GetXApprox()*second.GetWApprox();
            double num2 = second.GetXApprox()*first.GetWApprox();
            double num3 = num - num2;
            num = Math.Abs(num);
            num2 = Math.Abs(num2);
            double num4 = 4.0*(num + num2)*epsilon;
            if (num3 > num4)
            {
                return 1;
            }
            if (num3 < -num4)
            {
                return -1;
            }
            if (num4 < 1.0)
            {
                num = first.GetYApprox()*second.GetWApprox();
                num2 = second.GetYApprox()*first.GetWApprox();
                num3 = num - num2;
                num = Math.Abs(num);
                num2 = Math.Abs(num2);
                num4 = 4.0*(num + num2)*epsilon;
                if (num3 > num4)
                {
                    return 1;
                }
                if (num3 < -num4)
                {
                    return -1;
                }
                if (num4 < 1.0)
                {
                    return 0;
                }
            }
            // Reached when either filter is unresolved with a bound of 1.0 or more. The x order is
            // then decided again on exact values, and y is compared exactly only when that exact x
            // result is 0.
            IChainable firstX = first.GetXExact().Subtract(second.GetWExact());
            IChainable secondX = second.GetXExact().Subtract(first.GetWExact());
            int result = firstX.IndexOfItem(secondX);
            if (result != 0)
            {
                return result;
            }
            IChainable firstY = first.GetYExact().Subtract(second.GetWExact());
            IChainable secondY = second.GetYExact().Subtract(first.GetWExact());
            return firstY.IndexOfItem(secondY);
        }
    }

    /// <summary>
    /// Works on exact values only. A segment whose XNumerator has GetCount 0 orders after every
    /// other segment, and two such segments compare equal.
    /// </summary>
    internal class SegmentComparer : IComparer<object> , IOrderedComparer
    {
        public virtual int Compare(object edge1, object edge2)
        {
            SegmentPair first = (SegmentPair) edge1;
            SegmentPair second = (SegmentPair) edge2;
            IChainable firstX = first.XNumerator();
            IChainable secondX = second.XNumerator();
            IChainable firstY = first.YNumerator();
            IChainable secondY = second.YNumerator();
            bool firstZero = firstX.GetCount() == 0;
            bool secondZero;
            if ((secondZero = secondX.GetCount() == 0) | firstZero)
            {
                if (secondZero & firstZero)
                {
                    return 0;
                }
                if (secondZero)
                {
                    return -1;
                }
                return 1;
            }
            else
            {
                // Compares firstY.Subtract(secondX) with secondY.Subtract(firstX) and negates the
                // result when the GetCount product of the two x numerators is negative, so the
                // order does not depend on those values' signs.
                int result = firstY.Subtract(secondX).IndexOfItem(secondY.Subtract(firstX));
                if (firstX.GetCount()*secondX.GetCount() >= 0)
                {
                    return result;
                }
                return -result;
            }
        }
    }
}
