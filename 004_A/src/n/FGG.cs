using System.Collections;

namespace n
{
	sealed internal class FGG : zx
	{
		/// <summary>
		/// Returns the shared <c>FGG</c> instance.
		/// </summary>
		public static FGG a()
		{
			return s_instance;
		}
		
		private static readonly FGG s_instance = new FGG();

		/// <summary>
		/// Factor used for the error bounds of the floating-point filters.
		/// </summary>
		private static readonly double EPSILON = Wc.uq.C(0.5, 52d, 'Ơ', 464);


		/// <summary>
		/// Returns true if the region test of <c>FGF</c> for the polygon
		/// given by <c>positions</c> yields a positive value for the point.
		/// </summary>
		public bool tH(zL[] positions, zL point)
		{
			// The structure is built with the order kept, so its flag follows the polygon's own
			// orientation and r() is negated for clockwise input.
			FGF hlp = new FGF(positions, true, this);
			return (hlp.r(point) > 0);
		}

		

		#region ToRational methods

		/// <summary>
		/// This method returns the x-coordinate of point rational.
		/// </summary>
		public double Fd(zL point)
		{
			return point.b() / point.d();
		}


		/// <summary>
		/// This method returns the y-coordinate of point rational.
		/// </summary>
		public double FB(zL point)
		{
			return point.c() / point.d();
		}
		#endregion

		#region Comparer objects
		/// <summary>
		/// <c>IComparer</c> which works on rational edges (<c>zz</c>).
		/// </summary>
		public IComparer @as()
		{
			return comparerEdge;
		}

		/// <summary>
		/// <c>IComparer</c> which works on rational points. X-coordinates are
		/// compared first, for points with the same x-coordinate, the 
		/// y-coordinate is used as well.
		/// </summary>
		public IComparer at()
		{
			return comparerXYPoint;
		}


		/// <summary>
		/// <c>IComparer</c> which works on rational points and compares
		/// their x-coordinates only.
		/// </summary>
		public IComparer au()
		{
			return comparerXPoint;
		}


		/// <summary>
		/// <c>IComparer</c> which works on rational points and compares
		/// their y-coordinates only.
		/// </summary>
		public IComparer av()
		{
			return comparerYPoint;
		}
		#endregion

		/// <summary>
		/// Returns the orientation of the three given points:
		/// 1 if they are in counterclockwise order, -1 if they are in
		/// clockwise order and 0 if they are collinear.
		/// A fast floating-point filter is used first; only if its result
		/// is uncertain, the exact computation is done.
		/// </summary>
		public int Bx(zL t1, zL t2, zL t3)
		{
			double x1 = t1.b();
			double y1 = t1.c();
			double h1 = t1.d();
			double x2 = t2.b();
			double y2 = t2.c();
			double h2 = t2.d();
			double x3 = t3.b();
			double y3 = t3.c();
			double h3 = t3.d();
			double M1 = y1 * h2;
			double M2 = y2 * h1;
			double M3 = x1 * h3;
			double M4 = x3 * h1;
			double M5 = x1 * h2;
			double M6 = x2 * h1;
			double M7 = y1 * h3;
			double M8 = y3 * h1;
			// the orientation determinant
			double d = (M5 - M6) * (M7 - M8) - (M1 - M2) * (M3 - M4);
			// From here the products are rewritten for the error bound only; d has already been
			// taken from the original values, so this order must stay.
			M1 = FFY.W(M1, 160, 'Ì');
			M2 = FFY.W(M2, 14, 'b');
			M3 = FFY.W(M3, 276, 'Ÿ');
			M4 = FFY.W(M4, 215, '»');
			M5 = FFY.W(M5, 1004, '\u0380');
			M6 = FFY.W(M6, 718, 'ʢ');
			M7 = FFY.W(M7, 657, '˽');
			M8 = FFY.W(M8, 854, '̺');

			// approximated accumulated error for computing d			
			double DAccuracyErrorBound = 40 * ((M1 + M2) * (M3 + M4) + (M5 + M6) * (M7 + M8)) * EPSILON;

			// The filter compares against a bound that scales with the magnitudes of the eight
			// products, so a sign is trusted only when d is farther from zero than any accumulated
			// rounding could push it.
			if (d > DAccuracyErrorBound)
				return 1;
			if (d < -DAccuracyErrorBound)
				return -1;
			// A bound below 1 with d inside it is taken as zero; only larger bounds fall through
			// to the exact computation, which is the slow path.
			if (DAccuracyErrorBound < 1)
				return 0;

			return ExactOrientation(t1, t2, t3);
		}

		/// <summary>
		/// Computes the orientation of the three given points with exact
		/// arithmetic. The sign of the result is never wrong.
		/// </summary>
		protected int ExactOrientation(zL t1, zL t2, zL t3)
		{
			zJ t1x = t1.f();
			zJ t1y = t1.e();
			zJ t1h = t1.a();
			zJ t2x = t2.f();
			zJ t2y = t2.e();
			zJ t2h = t2.a();
			zJ t3x = t3.f();
			zJ t3y = t3.e();
			zJ t3h = t3.a();
			// Same determinant as the filter, formed on exact numbers: each difference is
			// cross-multiplied by the homogeneous weights so no division is needed.
			zJ y1 = t2x.oe(t1h).oj(t1x.oe(t2h));
			zJ y2 = t2y.oe(t1h).oj(t1y.oe(t2h));
			return y2.oe(t1x.oe(t3h).oj(t3x.oe(t1h))).oy(y1.oe(t1y.oe(t3h).oj(t3y.oe(t1h))));
		}

		/// <summary>
		/// Creates a rational edge from <c>source</c> to <c>target</c>.
		/// </summary>
		public zz tR(zL source, zL target)
		{
			return new zz(source, target, this);
		}

		/// <summary>
		/// Builds a rational point from a point.
		/// The coordinates are scaled by 100 and rounded before they are
		/// turned into fractions.
		/// </summary>
		public zL Ft(Ft p)
		{
			return this.ta(p.k, p.w);
		}

		/// <summary>
		/// Builds a rational point from two double values.
		/// The coordinates are scaled by 100 and rounded before they are
		/// turned into fractions with a common denominator.
		/// </summary>
		public zL ta(double x, double y)
		{
			long[] x1 = ToLongs(ToLongPairPrecise(x, 100));
			long[] y1 = ToLongs(ToLongPairPrecise(y, 100));

			// normalizes the coordinates
			long z = Gcd(x1[1], y1[1]);
			zJ t = CreateNumber(x1[0]);
			zJ x2 = CreateNumber(x1[1] / z);
			zJ y2 = CreateNumber(y1[0]);
			zJ z1 = CreateNumber(y1[1] / z);
			//normalized coordinate pairs
			return new zL(t.oe(z1), y2.oe(x2),
				x2.oe(CreateNumber(y1[1])));
		}

		/// <summary>
		/// Creates <c>zJ</c> from the given value.
		/// </summary>
		/// <param name="value">The value to be converted.</param>
		private static zJ CreateNumber(long value)
		{
			return new zP(value);
		}

		/// <summary>
		/// Returns the orientation of the point <c>p3</c> relative to the
		/// given edge.
		/// </summary>
		public int tk(zz t, zL p3)
		{
			return Bx(t.d(), t.b(), p3);
		}

		/// <summary>
		/// Tests whether the given point has the geometric orientation
		/// <c>clockwise</c>. This is the case if the Euclidian determinant is
		/// smaller zero.
		/// </summary>
		public bool Bl(zL p1, zL p2, zL p3)
		{
			return Bx(p1, p2, p3) < 0;
		}

		/// <summary>
		/// Tests whether the given point has the geometric orientation
		/// <c>counterclockwise</c>. This is the case if the Euclidian determinant is
		/// larger zero.
		/// </summary>
		public bool Bg(zL p1, zL p2, zL p3)
		{
			return Bx(p1, p2, p3) > 0;
		}

		/// <summary>
		/// Tests whether the given point is collinear. The Euclidian
		/// determinant must then be zero.
		/// </summary>
		public bool BI(zL p1, zL p2, zL p3)
		{
			return Bx(p1, p2, p3) == 0;
		}



		/// <summary>
		/// Converts the given rational point to a point with double coordinates.
		/// </summary>
		public Ft Fm(zL p)
		{
			return new Ft(Fd(p), FB(p));
		}

		#region Utility

		/// <summary>
		/// Normalizes long numbers a0 and a1 by the gcd.
		/// This is good for reducing sizes of bignums.
		/// </summary>
		internal static long[] ToLongs(long[] rat)
		{
			// A zero pair gives gcd 0 and a division by zero here; callers pass a factor of 100,
			// so the second entry is never zero.
			long gcd = Gcd(rat[0], rat[1]);
			rat[0] /= gcd;
			rat[1] /= gcd;
			return rat;
		}

		/// <summary>
		/// computes a greates common divisor for numbers <c>a</c> and <c>b</c>.
		/// </summary>
		internal static long Gcd(long a, long b)
		{
			long tmp;
			long a0 = a;
			long a1 = b;

			// Euclid's algorithm; the result is non-negative, and Gcd(0, 0) is 0.
			while (a1 != 0)
			{
				tmp = a0;
				a0 = a1;
				a1 = tmp % a1;
			}
			return System.Math.Abs(a0);
		}

		/// <summary>
		/// creates a long[] containing the rounded value of <c>d</c> scaled by
		/// <c>factor</c> and the factor itself.
		/// </summary>
		private static long[] ToLongPairPrecise(double d, int factor)
		{
			long[] result = new long[2];
			result[0] = Bn.FM(d * factor);
			result[1] = factor;
			return result;
		}
		#endregion

		#region IComparer implementations      
		/// <summary>
		/// an <c>IComparer</c> that compares instances of <c>zL</c> representing
		/// rational points. The comparison is done by comparing x-Components first,
		/// then y-Components. 
		/// </summary>
		private static readonly IComparer comparerXYPoint = new dVM();

		/// <summary>
		/// an <c>IComparer</c> that compares instances of <c>zL</c> representing
		/// rational points by their x-Components. 
		/// </summary>
		private static readonly IComparer comparerXPoint = new dVF();

		/// <summary>
		/// an <c>IComparer</c> that compares instances of <c>zL</c> representing
		/// rational points by their y-Components. 
		/// </summary>
		private static readonly IComparer comparerYPoint = new dVl();

		/// <summary>
		/// an <c>IComparer</c> that compares instances of <c>zz</c> representing
		/// rational edges. 
		/// </summary>
		private static readonly IComparer comparerEdge = new dVu();



		/// <summary>
		/// an <c>IComparer</c> that compares instances of <c>zL</c> representing
		/// rational points by their x-Components. 
		/// </summary>
		sealed internal class dVF : IComparer, FP.Fc
		{
			public int Compare(object o1, object o2)
			{
				zL p1 = (zL) o1;
				zL p2 = (zL) o2;

				double u1 = p1.b() * p2.d();
				double u2 = p2.b() * p1.d();
				double d = u1 - u2;
				u1 = FFY.W(u1, 680, '˄');
				u2 = FFY.W(u2, 623, 'ȃ');
				// Same filter as the orientation test with a smaller factor, since only one
				// subtraction of two products is involved.
				double errorBound = 4 * (u1 + u2) * EPSILON;
				if (d > errorBound)
					return 1;
				if (d < -errorBound)
					return -1;
				if (errorBound < 1)
					return 0;
				// Exact fallback: x1/h1 against x2/h2 is decided by x1*h2 against x2*h1.
				zJ x = p1.f().oe(p2.a());
				zJ rem = p2.f().oe(p1.a());
				return x.oy(rem);
			}
		}

		/// <summary>
		/// an <c>IComparer</c> that compares instances of <c>zL</c> representing
		/// rational points by their y-Components. 
		/// </summary>
		sealed internal class dVl : IComparer, FP.Fc
		{
			public int Compare(object o1, object o2)
			{
				zL p1 = (zL) o1;
				zL p2 = (zL) o2;

				double u1 = p1.c() * p2.d();
				double u2 = p2.c() * p1.d();
				double d = u1 - u2;
				u1 = FFY.W(u1, 424, 'Ǆ');
				u2 = FFY.W(u2, 103, '\u000B');
				double errorBound = 4 * (u1 + u2) * EPSILON;
				if (d > errorBound)
					return 1;
				if (d < -errorBound)
					return -1;
				if (errorBound < 1)
					return 0;
				zJ x = p1.e().oe(p2.a());
				zJ rem = p2.e().oe(p1.a());
				return x.oy(rem);
			}
		}



		/// <summary>
		/// an <c>IComparer</c> that compares instances of <c>zL</c> representing
		/// rational points. The comparison is done by comparing x-Components first,
		/// then y-Components. 
		/// </summary>
		sealed internal class dVM : IComparer, FP.Fc
		{
			public int Compare(object o1, object o2)
			{
				zL p1 = (zL) o1;
				zL p2 = (zL) o2;

				double u1 = p1.b() * p2.d();
				double u2 = p2.b() * p1.d();
				double d = u1 - u2;
				u1 = FFY.W(u1, 671, '˳');
				u2 = FFY.W(u2, 633, 'ȕ');
				double errorBound = 4 * (u1 + u2) * EPSILON;
				if (d > errorBound)
					return 1;
				if (d < -errorBound)
					return -1;
				// Only a near-equal x reaches the y test; if the y filter is also uncertain,
				// control falls to the exact x and then y comparison below.
				if (errorBound < 1)
				{
					// the x-Components are equal, compare the y-Components
					double u3 = p1.c() * p2.d();
					double u4 = p2.c() * p1.d();
					d = u3 - u4;
					u3 = FFY.W(u3, 728, 'ʴ');
					u4 = FFY.W(u4, 646, '˪');
					errorBound = 4 * (u3 + u4) * EPSILON;
					if (d > errorBound)
						return 1;
					if (d < -errorBound)
						return -1;
					if (errorBound < 1)
						return 0;
				}
				zJ x = p1.f().oe(p2.a());
				zJ rem = p2.f().oe(p1.a());
				int compX = x.oy(rem);
				if (compX != 0)
					return compX;
				zJ y = p1.e().oe(p2.a());
				zJ remy = p2.e().oe(p1.a());
				return y.oy(remy);
			}
		}

		/// <summary>
		/// an <c>IComparer</c> that compares instances of <c>zz</c> representing
		/// rational edges by the ratio of their <c>e()</c> and <c>c()</c> values.
		/// Edges whose <c>c()</c> value is zero are larger than all others.
		/// </summary>
		sealed internal class dVu : IComparer, FP.Fc
		{
			public int Compare(object o1, object o2)
			{
				zz e1 = (zz) o1;
				zz e2 = (zz) o2;
				zJ e1s = e1.c();
				zJ e2s = e2.c();
				zJ e1x = e1.e();
				zJ e2x = e2.e();
				// Edges with a zero c() value sort after all others and are equal among
				// themselves, which avoids comparing against a zero divisor.
				bool m1 = e1s.Qc() == 0;
				bool m2 = e2s.Qc() == 0;
				if (m1 || m2)
				{
					if (m1 && m2)
					{
						return 0;
					}
					if (m1)
					{
						return 1;
					}
					return -1;
				}
				int diff = e1x.oe(e2s).oy(e2x.oe(e1s));
				// Cross-multiplying by two divisors of opposite sign flips the inequality, so the
				// result is negated to keep the ratio order.
				if (e1s.Qc() * e2s.Qc() < 0)
				{
					return -diff;
				}
				return diff;
			}
		}
		#endregion
	}
}
