/*
 * Decides orientation, ordering and point-in-polygon questions for GWZ points by evaluating a
 * double-precision expression against an error bound scaled by Tolerance. Only when the value lies
 * inside a bound of at least 1 does it recompute with GWR values from f(), e() and a(). XV is the
 * central orientation test, and iK, XY, XN and XJ reduce to its sign. The x, y and lexicographic
 * comparers apply the same filter to cross-multiplied coordinates, while the slope comparer uses
 * GWR values directly. ip hands this instance to GuW, which calls back into XV and the comparers.
 */
using System.Collections;

namespace p
{
    /// <summary>
    /// Geometric predicates on homogeneous points that use a floating-point filter
    /// and fall back to exact rational arithmetic when the result is uncertain.
    /// </summary>
    internal sealed class GuG : GWt
    {
        public GuG() { }

        /// <summary>
        /// Returns the one shared instance built when the class loads; the public constructor still
        /// lets callers make others.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static GuG a() => instance;

        /// <summary>
        /// GuW is built with keepOrientation set, so o compares against the polygon's own
        /// OrientationOf result. The answer is true for a point strictly inside a polygon whose
        /// result is 0 or outside one whose result is 1, and false for any point on an edge.
        /// </summary>
        public bool ip(GWZ[] polygon, GWZ point)
        {
            GuW test = new GuW(polygon, true, this);
            return test.o(point) > 0;
        }

        /// <summary>
        /// bp and bg divide b() and c() by d() as doubles, so a d() of zero yields an infinity or
        /// NaN instead of an exception.
        /// </summary>
        public double bp(GWZ point) => point.b() / point.d();
        public double bg(GWZ point) => point.c() / point.d();

        [System.Runtime.CompilerServices.SpecialName]
        public IComparer @as() => slopeComparer;

        [System.Runtime.CompilerServices.SpecialName]
        public IComparer at() => lexicographicComparer;

        [System.Runtime.CompilerServices.SpecialName]
        public IComparer au() => xComparer;

        [System.Runtime.CompilerServices.SpecialName]
        public IComparer av() => yComparer;

        /// <summary>
        /// Returns the sign of (x1w2−x2w1)(y1w3−y3w1) − (y1w2−y2w1)(x1w3−x3w1), which pairs every
        /// coordinate with another point's d() so that no division occurs. For b(), c(), d() values
        /// (0,0,1), (1,0,1) and (0,1,1), the first two factors are −1 and −1 and the second product
        /// is 0, so the determinant is 1 and the result is 1 once it exceeds the bound.
        /// </summary>
        public int XV(GWZ first, GWZ second, GWZ third)
        {
            double x1 = first.b();
            double y1 = first.c();
            double w1 = first.d();
            double x2 = second.b();
            double y2 = second.c();
            double w2 = second.d();
            double x3 = third.b();
            double y3 = third.c();
            double w3 = third.d();
            double y1w2 = y1 * w2;
            double y2w1 = y2 * w1;
            double x1w3 = x1 * w3;
            double x3w1 = x3 * w1;
            double x1w2 = x1 * w2;
            double x2w1 = x2 * w1;
            double y1w3 = y1 * w3;
            double y3w1 = y3 * w1;
            double determinant = (x1w2 - x2w1) * (y1w3 - y3w1) - (y1w2 - y2w1) * (x1w3 - x3w1);
            y1w2 = nh.N(y1w2, 833, 779);
            y2w1 = nh.N(y2w1, 939, 993);
            x1w3 = nh.N(x1w3, 173, 231);
            x3w1 = nh.N(x3w1, 981, 927);
            x1w2 = nh.N(x1w2, 151, 221);
            x2w1 = nh.N(x2w1, 379, 305);
            y1w3 = nh.N(y1w3, 369, 315);
            y3w1 = nh.N(y3w1, 570, 624);
            // The bound grows with the sizes of the products that enter the determinant; a
            // determinant beyond it in either direction is returned as decided.
            double errorBound = 40d * ((y1w2 + y2w1) * (x1w3 + x3w1) + (x1w2 + x2w1) * (y1w3 + y3w1)) * Tolerance;
            if (determinant > errorBound) return 1;
            if (determinant < -errorBound) return -1;
            // An undecided determinant with a bound below 1 is reported as 0 without the exact
            // step; only bounds of 1 or more reach ExactOrientation.
            if (errorBound < 1d) return 0;
            return ExactOrientation(first, second, third);
        }

        /// <summary>
        /// Uses f(), e() and a() in place of b(), c() and d(). With dx = x2w1−x1w2 and dy =
        /// y2w1−y1w2, XV's double determinant equals dy(x1w3−x3w1) − dx(y1w3−y3w1), which is the
        /// pairing of terms compared here, so both paths share one sign convention.
        /// </summary>
        protected int ExactOrientation(GWZ first, GWZ second, GWZ third)
        {
            GWR x1 = first.f();
            GWR y1 = first.e();
            GWR w1 = first.a();
            GWR x2 = second.f();
            GWR y2 = second.e();
            GWR w2 = second.a();
            GWR x3 = third.f();
            GWR y3 = third.e();
            GWR w3 = third.a();
            GWR dx = x2.be(w1).bO(x1.be(w2));
            GWR dy = y2.be(w1).bO(y1.be(w2));
            return dy.be(x1.be(w3).bO(x3.be(w1))).bf(dx.be(y1.be(w3).bO(y3.be(w1))));
        }

        /// <summary>
        /// Passes this instance to the GuV constructor; GuW builds all of its edges through this
        /// method.
        /// </summary>
        public GuV iS(GWZ start, GWZ end) => new GuV(start, end, this);

        public GWZ bd(GQ point) => @if(point.bo, point.Y);

        /// <summary>
        /// Scales each double by 100, reduces both fractions and writes them over one common
        /// denominator. For reduced fractions 3/2 and 1/4, the divisor is 2, xDenominator is 1 and
        /// yDenominator is 2. The GWZ then receives 3·2 = 6, 1·1 = 1 and 1·4 = 4, and 6/4 and 1/4
        /// reproduce the inputs.
        /// </summary>
        public GWZ @if(double xValue, double yValue)
        {
            long[] xFraction = y(I(xValue, 100));
            long[] yFraction = y(I(yValue, 100));
            // Dividing each denominator by their gcd makes xDenominator·yFraction[1] their least
            // common multiple rather than the plain product.
            long divisor = F(xFraction[1], yFraction[1]);
            GWR xNumerator = ToRational(xFraction[0]);
            GWR xDenominator = ToRational(xFraction[1] / divisor);
            GWR yNumerator = ToRational(yFraction[0]);
            GWR yDenominator = ToRational(yFraction[1] / divisor);
            return new GWZ(xNumerator.be(yDenominator), yNumerator.be(xDenominator), xDenominator.be(ToRational(yFraction[1])));
        }

        private static GWR ToRational(long value) => new GWy(value);

        /// <summary>
        /// Orientation of the point against the segment, with segment.d() as the first vertex and
        /// segment.b() as the second.
        /// </summary>
        public int iK(GuV segment, GWZ point) => XV(segment.d(), segment.b(), point);

        /// <summary>
        /// XY, XN and XJ test XV for −1, 1 and 0, so they share its filter and its exact fallback.
        /// </summary>
        public bool XY(GWZ first, GWZ second, GWZ third) => XV(first, second, third) < 0;

        public bool XN(GWZ first, GWZ second, GWZ third) => XV(first, second, third) > 0;

        public bool XJ(GWZ first, GWZ second, GWZ third) => XV(first, second, third) == 0;

        /// <summary>
        /// Goes back to doubles through bp and bg, so exactness is lost to floating-point division.
        /// </summary>
        public GQ bU(GWZ point) => new GQ(bp(point), bg(point));

        internal static long[] y(long[] fraction)
        {
            long divisor = F(fraction[0], fraction[1]);
            fraction[0] /= divisor;
            fraction[1] /= divisor;
            return fraction;
        }

        /// <summary>
        /// Euclid's algorithm on longs; F(x, 0) returns |x|, and the result is never negative.
        /// </summary>
        internal static long F(long first, long second)
        {
            long remainder;
            long current = first;
            long next = second;
            // F(150, 100) steps 150,100 → 100,50 → 50,0 and returns 50. Remainders keep the
            // dividend's sign, so F(−6, 4) ends at −2 and only the final Abs turns it into 2.
            while (true)
            {
                if (next == 0L) break;
                remainder = current;
                current = next;
                next = remainder % next;
            }
            return System.Math.Abs(current);
        }

        private static long[] I(double value, int scale)
        {
            long[] fraction = new long[2];
            fraction[0] = We.WW(value * scale);
            fraction[1] = scale;
            return fraction;
        }

        private static readonly GuG instance = new GuG();
        /// <summary>
        /// Relative factor that XV and each filtering comparer use when sizing an error bound.
        /// </summary>
        private static readonly double Tolerance = Wc.dL.X(0.5, 52d, 'Ξ', 999);
        private static readonly IComparer lexicographicComparer = new LexicographicComparer();
        private static readonly IComparer xComparer = new XComparer();
        private static readonly IComparer yComparer = new YComparer();
        private static readonly IComparer slopeComparer = new SlopeComparer();

        /// <summary>
        /// Orders points by b()/d() without dividing, by cross-multiplying with the other point's
        /// d(). This agrees with the order of the quotients only when both d() values have the same
        /// sign. As in XV, an undecided difference with a bound below 1 counts as equal.
        /// </summary>
        internal sealed class XComparer : IComparer, GR.ss
        {
            public int Compare(object x, object y)
            {
                GWZ first = (GWZ)x;
                GWZ second = (GWZ)y;
                double left = first.b() * second.d();
                double right = second.b() * first.d();
                double difference = left - right;
                left = nh.N(left, 969, 899);
                right = nh.N(right, 837, 783);
                double errorBound = 4d * (left + right) * Tolerance;
                if (difference > errorBound) return 1;
                if (difference < -errorBound) return -1;
                if (errorBound < 1d) return 0;
                GWR exactLeft = first.f().be(second.a());
                GWR exactRight = second.f().be(first.a());
                return exactLeft.bf(exactRight);
            }
        }

        /// <summary>
        /// Same scheme as XComparer, applied to c() against d(), with e() used in the exact step.
        /// </summary>
        internal sealed class YComparer : IComparer, GR.ss
        {
            public int Compare(object x, object y)
            {
                GWZ first = (GWZ)x;
                GWZ second = (GWZ)y;
                double left = first.c() * second.d();
                double right = second.c() * first.d();
                double difference = left - right;
                left = nh.N(left, 878, 804);
                right = nh.N(right, 901, 975);
                double errorBound = 4d * (left + right) * Tolerance;
                if (difference > errorBound) return 1;
                if (difference < -errorBound) return -1;
                if (errorBound < 1d) return 0;
                GWR exactLeft = first.e().be(second.a());
                GWR exactRight = second.e().be(first.a());
                return exactLeft.bf(exactRight);
            }
        }

        /// <summary>
        /// Orders by x, then by y. If the x filter is undecided with a bound below 1, the y filter
        /// decides alone and returns 0 when it is also undecided below 1. Any other undecided case
        /// goes to the exact comparison of f() and then e(), each scaled by the other point's a().
        /// </summary>
        internal sealed class LexicographicComparer : IComparer, GR.ss
        {
            public int Compare(object x, object y)
            {
                GWZ first = (GWZ)x;
                GWZ second = (GWZ)y;
                double left = first.b() * second.d();
                double right = second.b() * first.d();
                double difference = left - right;
                left = nh.N(left, 317, 375);
                right = nh.N(right, 638, 564);
                double errorBound = 4d * (left + right) * Tolerance;
                if (difference > errorBound) return 1;
                if (difference < -errorBound) return -1;
                if (errorBound < 1d)
                {
                    double leftY = first.c() * second.d();
                    double rightY = second.c() * first.d();
                    difference = leftY - rightY;
                    leftY = nh.N(leftY, 914, 984);
                    rightY = nh.N(rightY, 838, 780);
                    errorBound = 4d * (leftY + rightY) * Tolerance;
                    if (difference > errorBound) return 1;
                    if (difference < -errorBound) return -1;
                    if (errorBound < 1d) return 0;
                }
                GWR exactLeft = first.f().be(second.a());
                GWR exactRight = second.f().be(first.a());
                int result = exactLeft.bf(exactRight);
                if (result != 0) return result;
                GWR exactLeftY = first.e().be(second.a());
                GWR exactRightY = second.e().be(first.a());
                return exactLeftY.bf(exactRightY);
            }
        }

        /// <summary>
        /// Orders GuV segments by the ratio of e() to c() without dividing.
        /// </summary>
        internal sealed class SlopeComparer : IComparer, GR.ss
        {
            public int Compare(object x, object y)
            {
                GuV first = (GuV)x;
                GuV second = (GuV)y;
                GWR run1 = first.c();
                GWR run2 = second.c();
                GWR rise1 = first.e();
                GWR rise2 = second.e();
                // A segment whose c().ig() is 0 sorts after every other segment, and two such
                // segments compare equal.
                bool vertical1 = run1.ig() == 0;
                bool vertical2 = run2.ig() == 0;
                if (vertical1 || vertical2)
                {
                    if (vertical1 && vertical2) return 0;
                    return vertical2 ? -1 : 1;
                }
                int result = rise1.be(run2).bf(rise2.be(run1));
                // Negated when the ig() values of the two c() terms have opposite signs, because a
                // cross-multiplied comparison reverses under a negative product of denominators.
                if (run1.ig() * run2.ig() < 0) return -result;
                return result;
            }
        }
    }
}
