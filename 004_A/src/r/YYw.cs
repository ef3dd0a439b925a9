using System;
using System.Collections;

namespace r
{
	/// <summary>
	/// Efficient exact predicates for computational geometry.
	/// </summary>
	internal sealed class YYw : YYP
	{
		// A maximum error of the result of the initial calculation to be able to
		// be certain of the result.
		private static readonly double Epsilon = Vf.d(0.5, 52d, 53, 77);

		/**
		 * Gets the shared YYw object for evaluating predicates.
		 *
		 * @return the shared YYw object with a default exact predicate evaluation
		 * routine.
		 */
		[System.Runtime.CompilerServices.SpecialName]
		public static YYw a()
		{
			return Instance;
		}

		/*
		 * Checks to see if a point is inside the convex polygon
		 * <code>polygon</code> .
		 *
		 * @param polygon the convex polygon to check.
		 * @param point the point to evaluate.
		 */
		public bool OX(YYi[] polygon, YYi point)
		{
			YYV region = new YYV(polygon, true, this);
			return (region.r(point) > 0);
		}

		public double nT(YYi vector)
		{
			return vector.b() / vector.d();
		}

		public double nO(YYi vector)
		{
			return vector.c() / vector.d();
		}

		/**
		 * Gets a comparator interface that may be used to sort a collection of
		 * {@link YYC} lines.
		 */
		[System.Runtime.CompilerServices.SpecialName]
		public System.Collections.IComparer @as()
		{
			return LineOrder;
		}

		/**
		 * Gets a comparator interface that may be used to sort a collection of
		 * {@link YYi}' objects.
		 *
		 * <p>Sorting is based on first comparing the x-coordinates followed by the
		 * y-coordinates.</p>
		 *
		 * @return a Comparator that can compare two vectors for conforming to order.
		 */
		[System.Runtime.CompilerServices.SpecialName]
		public System.Collections.IComparer at()
		{
			return XYOrder;
		}

		/**
		 * Gets a comparator interface that may be used to sort a collection of
		 * {@link YYi}' objects.
		 *
		 * <p>Sorting is based on the x-coordinates.</p>
		 *
		 * @return a Comparator that can compare two vectors for conforming to order.
		 */
		[System.Runtime.CompilerServices.SpecialName]
		public System.Collections.IComparer au()
		{
			return XOrder;
		}

		/**
		 * Gets a comparator interface that may be used to sort a collection of
		 * {@link YYi}' objects.
		 *
		 * <p>Sorting is based on the y-coordinates.</p>
		 *
		 * @return a Comparator that can compare two vectors for conforming to order.
		 */
		[System.Runtime.CompilerServices.SpecialName]
		public System.Collections.IComparer av()
		{
			return YOrder;
		}

		/*
		 * Exact determinant of matrix with rows the entries of v1, v2, v3.
		 */
		public int kd(YYi first, YYi second, YYi third)
		{
			double x1 = first.b(), y1 = first.c(), w1 = first.d();
			double x2 = second.b(), y2 = second.c(), w2 = second.d();
			double x3 = third.b(), y3 = third.c(), w3 = third.d();

			// Adaptive exact 3*3 determinant evaluation.
			double y1w2 = (y1 * w2);
			double y2w1 = (y2 * w1);
			double x1w3 = (x1 * w3);
			double x3w1 = (x3 * w1);

			double x1w2 = (x1 * w2);
			double x2w1 = (x2 * w1);
			double y1w3 = (y1 * w3);
			double y3w1 = (y3 * w1);

			// Fast estimate of the determinant, (x1w2 - x2w1)(y1w3 - y3w1) - (y1w2 - y2w1)(x1w3 -
			// x3w1), computed in doubles; its sign is trusted only when it clears the error bound
			// below.
			double estimate = ((x1w2 - x2w1) * (y1w3 - y3w1) - (y1w2 - y2w1) * (x1w3 - x3w1));

			y1w2 = Rq.J(y1w2, 182, 167);
			y2w1 = Rq.J(y2w1, 831, 814);
			x1w3 = Rq.J(x1w3, 203, 218);
			x3w1 = Rq.J(x3w1, 217, 200);

			x1w2 = Rq.J(x1w2, 273, 256);
			x2w1 = Rq.J(x2w1, 316, 301);
			y1w3 = Rq.J(y1w3, 643, 658);
			y3w1 = Rq.J(y3w1, 532, 517);

			// The error bound grows with the magnitudes of the products, so it must be computed
			// from the values returned by Rq.J above rather than from the raw signed products.
			double error = 40.0 * ((y1w2 + y2w1) * (x1w3 + x3w1) + (x1w2 + x2w1) * (y1w3 + y3w1)) * Epsilon;

			// An estimate outside the band [-error, error] has a certain sign and is returned
			// without exact arithmetic.
			if (estimate > error) return 1;
			if (estimate < -error) return -1;
			// When the bound itself is below one, an estimate inside the band is treated as zero;
			// only larger bounds fall through to the exact evaluation.
			if (error < 1) return 0;

			// Exact fallback, reached only when the double estimate cannot decide the sign.
			return ExactDeterminant(first, second, third);
		}

		protected int ExactDeterminant(YYi first, YYi second, YYi third)
		{
			YYd x1 = first.f();
			YYd y1 = first.e();
			YYd w1 = first.a();

			YYd x2 = second.f();
			YYd y2 = second.e();
			YYd w2 = second.a();

			YYd x3 = third.f();
			YYd y3 = third.e();
			YYd w3 = third.a();

			YYd xDifference = x2.IZ(w1).Ib(x1.IZ(w2));
			YYd yDifference = y2.IZ(w1).Ib(y1.IZ(w2));
			// Same expression as the estimate, evaluated with YYd products so no rounding occurs;
			// nP yields the sign of the comparison of the two terms.
			return yDifference.IZ(x1.IZ(w3).Ib(x3.IZ(w1))).nP(xDifference.IZ(y1.IZ(w3).Ib(y3.IZ(w1))));
		}

		/**
		 * Creates the line through the two points that are given as input.
		 *
		 * @param from first point with exact coordinates.
		 * @param to second point with exact coordinates.
		 * @return a {@link YYC} describing the line.
		 */
		public YYC Oy(YYi from, YYi to)
		{
			return new YYC(from, to, this);
		}

		/**
		 * Converts the {@link YN} point to a {@link YYi} vector.
		 *
		 * @param point the point to be converted.
		 * @return a {@link YYi} containing the exact coordinates of the parameter.
		 */
		public YYi nL(YN point)
		{
			return OW(point.be, point.T);
		}

		/**
		 * Converts the two <i>values</i> to a {@link YYi} vector.
		 *
		 * @param x the value of the x-coordinate.
		 * @param y the value of the y-coordinate.
		 * @return a {@link YYi} containing the exact coordinates of the parameter.
		 */
		public YYi OW(double x, double y)
		{
			// Each coordinate becomes round(value * 100) / 100 reduced by its gcd, so only two
			// decimal places survive; for example 1.25 gives 125/100, reduced to 5/4.
			long[] xFraction = r(ToFraction(x, 100));
			long[] yFraction = r(ToFraction(y, 100));
			// Common factor of the two denominators, used so that the shared weight is not
			// inflated; with denominators 4 and 10 the factor is 2.
			long divisor = i(xFraction[1], yFraction[1]);
			YYd xNumerator = ToExact(xFraction[0]), xDenominator = ToExact(xFraction[1] / divisor);
			YYd yNumerator = ToExact(yFraction[0]), yDenominator = ToExact(yFraction[1] / divisor);
			// Brings both coordinates to one weight: x = xn*yd' / (xd'*yd) and y = yn*xd' /
			// (xd'*yd), where the primed values are divided by the common factor. With 5/4 and
			// 3/10 this gives (50, 6, 40), i.e. 1.25 and 0.15.
			return new YYi(xNumerator.IZ(yDenominator), yNumerator.IZ(xDenominator), xDenominator.IZ(ToExact(yFraction[1])));
		}

		/*
		 * Helper for turning a long into a YYs to save space
		 */
		private static YYd ToExact(long value)
		{
			return new YYs(value);
		}

		public int OA(YYC line, YYi point)
		{
			// Sign of the turn from the line's start through its end to the point, which tells on
			// which side of the line the point lies.
			return kd(line.d(), line.b(), point);
		}

		/**
		 * Checks if the determinant is less than zero.
		 *
		 * @param vec1 vector to evaluate.
		 * @param vec2 vector to evaluate.
		 * @param vec3 vector to evaluate.
		 * @return true if the determinant is less than zero, false otherwise.
		 */
		public bool kC(YYi vec1, YYi vec2, YYi vec3)
		{
			return kd(vec1, vec2, vec3) < 0;
		}

		/**
		 * Checks if the determinant is greater than zero.
		 *
		 * @param vec1 vector to evaluate.
		 * @param vec2 vector to evaluate.
		 * @param vec3 vector to evaluate.
		 * @return true if the determinant is greater than zero, false otherwise.
		 */
		public bool kv(YYi vec1, YYi vec2, YYi vec3)
		{
			return kd(vec1, vec2, vec3) > 0;
		}

		/**
		 * Checks if the determinant is equal to zero.
		 *
		 * @param vec1 vector to evaluate.
		 * @param vec2 vector to evaluate.
		 * @param vec3 vector to evaluate.
		 * @return true if the determinant is equal to zero, false otherwise.
		 */
		public bool kW(YYi vec1, YYi vec2, YYi vec3)
		{
			return kd(vec1, vec2, vec3) == 0;
		}

		/**
		 * Converts a <code>YYi</code> object to it's equivalent coordinates.
		 *
		 * @param value the <code>YYi</code> to convert.
		 * @return the converted <code>YN</code>
		 */
		public YN nh(YYi value)
		{
			return new YN(nT(value), nO(value));
		}

		internal static long[] r(long[] fraction)
		{
			// Get greatest common divisor of numerator and denominator
			long divisor = i(fraction[0], fraction[1]);
			// The gcd is never negative; a zero numerator gives divisor equal to the denominator,
			// leaving 0/1.
			fraction[0] /= divisor;
			fraction[1] /= divisor;
			return fraction;
		}

		/// <summary>
		/// Euclid's algorithm; the result is returned as a non-negative value, and i(0, 0)
		/// returns 0.
		/// </summary>
		internal static long i(long first, long second)
		{
			long temp;
			long x = first;
			long y = second;
			while (true)
			{
				if (y == 0)
				{
					break;
				}
				temp = x;
				x = y;
				y = temp % y;
			}

			return Math.Abs(x);
		}

		/*
		 * Gets a long[] array containing an exact numerator and denominator
		 * representation of the double parameter and returns it.
		 * numerator = value * precision
		 * denominator = precision
		 * and for a double value, precision is a power of 10.
		 */
		private static long[] ToFraction(double value, int precision)
		{
			long[] fraction = new long[2];
			// Scaling by precision before rounding fixes the fraction's denominator; large values
			// can exceed the range of long.
			fraction[0] = tP.MH(value * precision);
			fraction[1] = precision;
			return fraction;
		}

		private static readonly YYw Instance = new YYw();

		private static readonly System.Collections.IComparer XYOrder = new XYComparer();

		private static readonly System.Collections.IComparer XOrder = new XComparer();

		private static readonly System.Collections.IComparer YOrder = new YComparer();

		private static readonly System.Collections.IComparer LineOrder = new LineComparer();

		internal sealed class XComparer : System.Collections.IComparer, YM.OG
		{
			public int Compare(Object x, Object y)
			{
				YYi left = (YYi) x;
				YYi right = (YYi) y;

				// Floating-point estimate with an error bound; the exact comparison
				// is only used when the estimate is not certain.
				double first = left.b() * right.d();
				double second = right.b() * left.d();
				double xOrder = first - second;
				first = Rq.J(first, 90, 75);
				second = Rq.J(second, 527, 542);
				// The bound scales with the magnitudes of both products, so it is computed from
				// the Rq.J values instead of the signed products.
				double xyError = (4 * (first + second)) * Epsilon;

				if (xOrder > xyError) return 1;
				if (xOrder < -xyError) return -1;
				if (xyError < 1) return 0;


				YYd xyOrder;
				// Compares x1/w1 with x2/w2 by cross-multiplication, which avoids any division.
				xyOrder = left.f().IZ(right.a()); // x1w2
				YYd yxOrder = right.f().IZ(left.a()); // x2w1
				return xyOrder.nP(yxOrder);
			}
		}

		internal sealed class YComparer : System.Collections.IComparer, YM.OG
		{
			public int Compare(Object x, Object y)
			{
				YYi left = (YYi) x;
				YYi right = (YYi) y;

				// Floating-point estimate with an error bound; the exact comparison
				// is only used when the estimate is not certain.
				double first = left.c() * right.d();
				double second = right.c() * left.d();
				double yOrder = first - second;
				first = Rq.J(first, 32, 49);
				second = Rq.J(second, 32, 49);
				double yyError = 4 * (first + second) * Epsilon;

				if (yOrder > yyError) return 1;
				if (yOrder < -yyError) return -1;
				if (yyError < 1) return 0;


				YYd yyOrder;
				yyOrder = left.e().IZ(right.a()); // y1w2
				YYd yxOrder = right.e().IZ(left.a()); // y2w1
				return yyOrder.nP(yxOrder);
			}
		}

		internal sealed class XYComparer : System.Collections.IComparer, YM.OG
		{
			public int Compare(Object x, Object y)
			{
				YYi left = (YYi) x;
				YYi right = (YYi) y;

				double first = 0;
				double second = 0;

				// Floating-point estimate with an error bound; the exact comparison
				// is only used when the estimate is not certain.
				first = left.b() * right.d();
				second = right.b() * left.d();

				double xOrder = first - second;
				first = Rq.J(first, 771, 786);
				second = Rq.J(second, 297, 312);
				double xyError = 4 * (first + second) * Epsilon;

				if (xOrder > xyError) return 1;
				if (xOrder < -xyError) return -1;
				// The x estimate is uncertain but the bound is small enough that x is taken as
				// equal, so the y-coordinates decide; a large bound skips straight to the exact
				// comparison.
				if (xyError < 1)
				{
					double yOrder;
					first = left.c() * right.d();
					second = right.c() * left.d();
					yOrder = first - second;
					first = Rq.J(first, 470, 455);
					second = Rq.J(second, 645, 660);
					double yyError = 4 * (first + second) * Epsilon;

					if (yOrder > yyError) return 1;
					if (yOrder < -yyError) return -1;
					if (yyError < 1) return 0;
				}

				YYd xyOrder;
				xyOrder = left.f().IZ(right.a()); // x1w2
				YYd yxOrder = right.f().IZ(left.a()); // x2w1
				// Exact lexicographic order: x first, then y only on an exact tie in x.
				int order = xyOrder.nP(yxOrder);
				if (order != 0) return order;

				YYd yyOrder = left.e().IZ(right.a()); // y1w2
				YYd yyOther = right.e().IZ(left.a()); // y2w1
				return yyOrder.nP(yyOther);
			}
		}

		internal sealed class LineComparer : System.Collections.IComparer, YM.OG
		{
			public int Compare(Object x, Object y)
			{
				YYC rparm1 = (YYC) x;
				YYC rparm2 = (YYC) y;
				YYd ySlopeOrder1 = rparm1.c();
				YYd ySlopeOrder2 = rparm2.c();
				YYd yInterceptOrder1 = rparm1.e();
				YYd yInterceptOrder2 = rparm2.e();
				// A zero value from hL is taken as a vertical line; all such lines compare equal
				// and sort after every non-vertical line.
				bool isProbablyAVerticalLine1 = (0 == ySlopeOrder1.hL());
				bool isProbablyAVerticalLine2 = (0 == ySlopeOrder2.hL());
				if (isProbablyAVerticalLine2 == isProbablyAVerticalLine1)
				{
					if (isProbablyAVerticalLine2)
					{
						return 0;
					}
				}
				else
				{
					if (isProbablyAVerticalLine2)
					{
						return -1;
					}
					else
					{
						return 1;
					}
				}

				// Cross-multiplied comparison of e/c between the two lines, which avoids division.
				int order = (yInterceptOrder1.IZ(ySlopeOrder2)).nP(yInterceptOrder2.IZ(ySlopeOrder1));
				// Cross-multiplying by two factors of opposite sign reverses the inequality, so
				// the result is negated.
				if ((ySlopeOrder1.hL() * ySlopeOrder2.hL()) < 0)
				{
					return -order;
				}
				return order;
			}
		}
	}
}
