/*
 * Provides one shared set of orientation tests, coordinate comparisons and point builders for FuA
 * points held as x, y and weight values. Each test first works in double arithmetic and compares
 * the result with an error bound scaled by epsilon. It repeats the work on the exact FuF values
 * only when the result falls inside that bound and the bound is at least 1. PolygonRegion calls
 * back into YS and into the comparers returned by at, au and av. eq builds points from decimal
 * coordinates scaled by 100.
 */
using System.Collections;

namespace l
{
	// geometric primitives on homogeneous points with an exact fallback
	internal sealed class GeometryKernel : Fuc
	{
		/// <summary>
		/// Shared instance returned by a.
		/// </summary>
		private static readonly GeometryKernel instance = new GeometryKernel();
		/// <summary>
		/// Scale for the rounding-error bounds in YS and the comparers; each bound multiplies it by
		/// a constant and by the sizes of the products involved.
		/// </summary>
		private static readonly double epsilon = FuK.u(0.5, 52d, 692, 'ʃ');
		private static readonly IComparer xyComparer = new GeometryKernel.XYComparer();
		private static readonly IComparer xComparer = new GeometryKernel.XComparer();
		private static readonly IComparer yComparer = new GeometryKernel.YComparer();
		private static readonly IComparer slopeComparer = new GeometryKernel.SlopeComparer();

		public static GeometryKernel a
		{
			get { return instance; }
		}

		/// <summary>
		/// Builds a fresh PolygonRegion that keeps the polygon's orientation on every call, so
		/// repeated queries repeat the construction; only a positive Dp counts, so border points
		/// give false.
		/// </summary>
		public bool eL(FuA[] polygon, FuA point)
		{
			PolygonRegion region = new PolygonRegion(polygon, true, this);
			return region.Dp(point) > 0;
		}

		/// <summary>
		/// Cartesian x as x over weight; a zero weight gives an infinity or NaN under double
		/// division.
		/// </summary>
		public double jL(FuA point)
		{
			return point.b() / point.d();
		}

		public double jU(FuA point)
		{
			return point.c() / point.d();
		}

		public IComparer @as
		{
			get { return slopeComparer; }
		}

		public IComparer at
		{
			get { return xyComparer; }
		}

		public IComparer au
		{
			get { return xComparer; }
		}

		public IComparer av
		{
			get { return yComparer; }
		}

		// orientation of three points: 1, -1 or 0
		public int YS(FuA p0, FuA p1, FuA p2)
		{
			double x0 = p0.b();
			double y0 = p0.c();
			double w0 = p0.d();
			double x1 = p1.b();
			double y1 = p1.c();
			double w1 = p1.d();
			double x2 = p2.b();
			double y2 = p2.c();
			double w2 = p2.d();
			// Each coordinate is multiplied by another point's weight, so the determinant is
			// formed without dividing by any weight.
			double y0w1 = y0 * w1;
			double y1w0 = y1 * w0;
			double x0w2 = x0 * w2;
			double x2w0 = x2 * w0;
			double x0w1 = x0 * w1;
			double x1w0 = x1 * w0;
			double y0w2 = y0 * w2;
			double y2w0 = y2 * w0;
			double det = (x0w1 - x1w0) * (y0w2 - y2w0) - (y0w1 - y1w0) * (x0w2 - x2w0);
			// The products go through FYd.Q only after det is formed, so the bound uses the passed
			// values while det keeps the raw ones.
			y0w1 = FYd.Q(y0w1, 465, 'ƨ');
			y1w0 = FYd.Q(y1w0, 954, 'σ');
			x0w2 = FYd.Q(x0w2, 358, 'ğ');
			x2w0 = FYd.Q(x2w0, 730, 'ʣ');
			x0w1 = FYd.Q(x0w1, 315, 'ł');
			x1w0 = FYd.Q(x1w0, 283, 'Ţ');
			y0w2 = FYd.Q(y0w2, 257, 'Ÿ');
			y2w0 = FYd.Q(y2w0, 778, 'ͳ');
			double bound = 40d * ((y0w1 + y1w0) * (x0w2 + x2w0) + (x0w1 + x1w0) * (y0w2 + y2w0)) * epsilon;
			// A det outside the band from -bound to bound is accepted as the turn's sign.
			if (det > bound)
			{
				return 1;
			}
			if (det < -bound)
			{
				return -1;
			}
			// Inside the band, a bound below 1 is treated as collinear without exact work; a
			// larger bound means det may be lost to rounding, so ExactOrientation decides.
			if (bound < 1d)
			{
				return 0;
			}
			return ExactOrientation(p0, p1, p2);
		}

		protected int ExactOrientation(FuA p0, FuA p1, FuA p2)
		{
			// Builds the same cross-product pattern as YS from each point's f, e and a values and
			// returns what jF gives.
			FuF x0 = p0.f();
			FuF y0 = p0.e();
			FuF w0 = p0.a();
			FuF x1 = p1.f();
			FuF y1 = p1.e();
			FuF w1 = p1.a();
			FuF x2 = p2.f();
			FuF y2 = p2.e();
			FuF w2 = p2.a();
			FuF dx = x1.jq(w0).jk(x0.jq(w1));
			FuF dy = y1.jq(w0).jk(y0.jq(w1));
			return dy.jq(x0.jq(w2).jk(x2.jq(w0))).jF(dx.jq(y0.jq(w2).jk(y2.jq(w0))));
		}

		public FuW eW(FuA start, FuA end)
		{
			return new FuW(start, end, this);
		}

		public FuA jn(Fc point)
		{
			return eq(point.az, point.ba);
		}

		public FuA eq(double x, double y)
		{
			// Both coordinates become fractions over 100 and are then reduced; for example, a
			// fraction {50, 100} reduces to {1, 2}.
			long[] xFraction = ReduceFraction(ToFraction(x, 100));
			long[] yFraction = ReduceFraction(ToFraction(y, 100));
			// Each numerator is paired with the other coordinate's reduced denominator, and the
			// weight pairs the reduced x denominator with the full y denominator; for denominators
			// 2 and 4 the divisor is 2, giving the factors 1 and 4.
			long divisor = Gcd(xFraction[1], yFraction[1]);
			FuF xNumerator = ToExact(xFraction[0]);
			FuF xDenominator = ToExact(xFraction[1] / divisor);
			FuF yNumerator = ToExact(yFraction[0]);
			FuF yDenominator = ToExact(yFraction[1] / divisor);
			return new FuA(xNumerator.jq(yDenominator), yNumerator.jq(xDenominator), xDenominator.jq(ToExact(yFraction[1])));
		}

		private static FuF ToExact(long value)
		{
			return new Fuu(value);
		}

		public int eF(FuW edge, FuA point)
		{
			// Turn of point against the edge running from its d() end to its b() end.
			return YS(edge.d(), edge.b(), point);
		}

		public bool Yo(FuA p0, FuA p1, FuA p2)
		{
			return YS(p0, p1, p2) < 0;
		}

		public bool YT(FuA p0, FuA p1, FuA p2)
		{
			return YS(p0, p1, p2) > 0;
		}

		public bool YG(FuA p0, FuA p1, FuA p2)
		{
			return YS(p0, p1, p2) == 0;
		}

		public Fc jV(FuA point)
		{
			return new Fc(jL(point), jU(point));
		}

		internal static long[] ReduceFraction(long[] fraction)
		{
			// Changes the passed array in place and returns it; a zero numerator becomes {0, 1} or
			// {0, -1}, since Gcd(0, d) is |d|.
			long divisor = Gcd(fraction[0], fraction[1]);
			fraction[0] /= divisor;
			fraction[1] /= divisor;
			return fraction;
		}

		/// <summary>
		/// Euclid's algorithm; the result is non-negative, and a result of 0 for (0, 0) would make
		/// a division by it fail.
		/// </summary>
		internal static long Gcd(long first, long second)
		{
			long a = first;
			long b = second;
			// Example: Gcd(12, -8) steps (12, -8) → (-8, 4) → (4, 0) and returns 4.
			while (b != 0L)
			{
				long t = a;
				a = b;
				b = t % b;
			}
			return System.Math.Abs(a);
		}

		private static long[] ToFraction(double value, int denominator)
		{
			long[] fraction = new long[2];
			// Scales by the denominator and leaves the conversion to long to ui.O; the denominator
			// stays as given until ReduceFraction runs.
			fraction[0] = ui.O(value * denominator);
			fraction[1] = denominator;
			return fraction;
		}

		// compares points by x
		internal sealed class XComparer : IComparer, Fr.TP
		{
			/// <summary>
			/// Cross-multiplies each x with the other point's weight, so no division is needed;
			/// inside the error band with a bound of at least 1 it compares the exact f and a
			/// values instead.
			/// </summary>
			public int Compare(object first, object second)
			{
				FuA p = (FuA)first;
				FuA q = (FuA)second;
				double pq = p.b() * q.d();
				double qp = q.b() * p.d();
				double diff = pq - qp;
				pq = FYd.Q(pq, 12, 'u');
				qp = FYd.Q(qp, 881, '̈');
				double bound = 4d * (pq + qp) * GeometryKernel.epsilon;
				if (diff > bound)
				{
					return 1;
				}
				if (diff < -bound)
				{
					return -1;
				}
				if (bound < 1d)
				{
					return 0;
				}
				FuF left = p.f().jq(q.a());
				FuF right = q.f().jq(p.a());
				return left.jF(right);
			}
		}

		// compares points by y
		internal sealed class YComparer : IComparer, Fr.TP
		{
			/// <summary>
			/// Same filter-then-exact scheme as XComparer, applied to c() and e() instead of b()
			/// and f().
			/// </summary>
			public int Compare(object first, object second)
			{
				FuA p = (FuA)first;
				FuA q = (FuA)second;
				double pq = p.c() * q.d();
				double qp = q.c() * p.d();
				double diff = pq - qp;
				pq = FYd.Q(pq, 216, '¡');
				qp = FYd.Q(qp, 845, '̴');
				double bound = 4d * (pq + qp) * GeometryKernel.epsilon;
				if (diff > bound)
				{
					return 1;
				}
				if (diff < -bound)
				{
					return -1;
				}
				if (bound < 1d)
				{
					return 0;
				}
				FuF left = p.e().jq(q.a());
				FuF right = q.e().jq(p.a());
				return left.jF(right);
			}
		}

		// compares points by x, then by y
		internal sealed class XYComparer : IComparer, Fr.TP
		{
			public int Compare(object first, object second)
			{
				FuA p = (FuA)first;
				FuA q = (FuA)second;
				double pq = p.b() * q.d();
				double qp = q.b() * p.d();
				double diff = pq - qp;
				pq = FYd.Q(pq, 663, 'ˮ');
				qp = FYd.Q(qp, 281, 'Š');
				double bound = 4d * (pq + qp) * GeometryKernel.epsilon;
				if (diff > bound)
				{
					return 1;
				}
				if (diff < -bound)
				{
					return -1;
				}
				// Only a filtered x tie with a bound below 1 reaches the double y test; a wide
				// bound on either test falls through to the exact comparison of x and then y.
				if (bound < 1d)
				{
					double pqY = p.c() * q.d();
					double qpY = q.c() * p.d();
					diff = pqY - qpY;
					pqY = FYd.Q(pqY, 716, 'ʵ');
					qpY = FYd.Q(qpY, 771, 'ͺ');
					bound = 4d * (pqY + qpY) * GeometryKernel.epsilon;
					if (diff > bound)
					{
						return 1;
					}
					if (diff < -bound)
					{
						return -1;
					}
					if (bound < 1d)
					{
						return 0;
					}
				}
				FuF leftX = p.f().jq(q.a());
				FuF rightX = q.f().jq(p.a());
				int result = leftX.jF(rightX);
				if (result != 0)
				{
					return result;
				}
				FuF leftY = p.e().jq(q.a());
				FuF rightY = q.e().jq(p.a());
				return leftY.jF(rightY);
			}
		}

		// compares edges by slope
		internal sealed class SlopeComparer : IComparer, Fr.TP
		{
			public int Compare(object first, object second)
			{
				FuW p = (FuW)first;
				FuW q = (FuW)second;
				FuF pdx = p.c();
				FuF qdx = q.c();
				FuF pdy = p.e();
				FuF qdy = q.e();
				// When an edge's c() part has an eU of 0, it ranks equal to another such edge and
				// after every other edge.
				bool pVertical = pdx.eU() == 0;
				bool qVertical = qdx.eU() == 0;
				if (pVertical || qVertical)
				{
					if (pVertical && qVertical)
					{
						return 0;
					}
					if (qVertical)
					{
						return -1;
					}
					return 1;
				}
				int result = pdy.jq(qdx).jF(qdy.jq(pdx));
				// Cross-multiplying by the two c() parts reverses the order when their eU signs
				// differ, so the result is negated in that case.
				if (pdx.eU() * qdx.eU() < 0)
				{
					return -result;
				}
				return result;
			}
		}
	}
}
