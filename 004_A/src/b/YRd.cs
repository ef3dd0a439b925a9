/*
 * Supplies geometric tests on points held as homogeneous triples, with floating accessors b, c, d
 * and exact YRn accessors f, e, a. The orientation test bf and the three point comparers first
 * work in doubles and check the result against an error bound scaled by Epsilon. They redo the
 * test on the exact values only when the sign is unclear and the bound is at least 1. bT, bW, bj,
 * sG and YRs build on bf, and sO turns doubles into exact points.
 */
using System.Collections;
using zaldaNia.Utils;

namespace b
{
	sealed class YRd : YRk
	{
		public static YRd a()
		{
			return Instance;
		}

		public bool sU(YRE[] polygon, YRE point)
		{
			// With convex set, the sign from H depends on the ring orientation YRs finds, so a
			// positive result means inside only for rings of orientation 0.
			YRs s2 = new YRs(polygon, true, this);
			return s2.H(point) > 0;
		}

		public double kx(YRE point)
		{
			return point.b() / point.d();
		}

		public double ky(YRE point)
		{
			return point.c() / point.d();
		}

		public IComparer @as()
		{
			return SlopeOrder;
		}

		public IComparer at()
		{
			return LexicographicOrder;
		}

		public IComparer au()
		{
			return XOrder;
		}

		public IComparer av()
		{
			return YOrder;
		}

		/// <summary>
		/// Sign of (x1w2 − x2w1)(y1w3 − y3w1) − (y1w2 − y2w1)(x1w3 − x3w1); with unit weights this
		/// is the cross product of second − first and third − first, so 1 means a counterclockwise
		/// turn.
		/// </summary>
		public int bf(YRE first, YRE second, YRE third)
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
			double termA = y1 * w2;
			double termB = y2 * w1;
			double termC = x1 * w3;
			double termD = x3 * w1;
			double termE = x1 * w2;
			double termF = x2 * w1;
			double termG = y1 * w3;
			double termH = y3 * w1;
			double determinant = (termE - termF) * (termG - termH) - (termA - termB) * (termC - termD);
			// The bound uses RV.C results for the eight products, while the determinant above uses
			// them as computed.
			termA = RV.C(termA, 'ʪ', 646);
			termB = RV.C(termB, 'O', 99);
			termC = RV.C(termC, '"', 14);
			termD = RV.C(termD, 'ο', 915);
			termE = RV.C(termE, 'p', 92);
			termF = RV.C(termF, 'Ȣ', 526);
			termG = RV.C(termG, '̠', 780);
			termH = RV.C(termH, 'ɟ', 627);
			double tolerance = 40.0 * ((termA + termB) * (termC + termD) + (termE + termF) * (termG + termH)) * Epsilon;
			if (determinant > tolerance)
			{
				return 1;
			}
			if (determinant < 0.0 - tolerance)
			{
				return -1;
			}
			// A determinant inside a band narrower than 1 is reported as collinear without the
			// exact check; otherwise B decides.
			if (tolerance < 1.0)
			{
				return 0;
			}
			return B(first, second, third);
		}

		/// <summary>
		/// Repeats the determinant on the exact f, e, a values; dx and dy take their operands in
		/// reverse order, and the final qv sets the two cross terms against each other so its sign
		/// follows the determinant's.
		/// </summary>
		protected int B(YRE first, YRE second, YRE third)
		{
			YRn x1 = first.f();
			YRn y1 = first.e();
			YRn w1 = first.a();
			YRn x2 = second.f();
			YRn y2 = second.e();
			YRn w2 = second.a();
			YRn x3 = third.f();
			YRn y3 = third.e();
			YRn w3 = third.a();
			YRn dx = x2.qC(w1).qn(x1.qC(w2));
			YRn dy = y2.qC(w1).qn(y1.qC(w2));
			return dy.qC(x1.qC(w3).qn(x3.qC(w1))).qv(dx.qC(y1.qC(w3).qn(y3.qC(w1))));
		}

		public YRt sh(YRE start, YRE end)
		{
			return new YRt(start, end, this);
		}

		public YRE kL(Yb point)
		{
			return sO(point.bt, point.Y);
		}

		/// <summary>
		/// Builds an exact point from doubles: each coordinate becomes a reduced fraction over 100,
		/// and each numerator is crossed with the other coordinate's reduced denominator. For
		/// numerators 25 and 150, H gives 1/4 and 3/2, K(4, 2) is 2, so denominatorX is 2,
		/// denominatorY is 1, and the qC pairs are 1 and 1, 3 and 2, 2 and 2.
		/// </summary>
		public YRE sO(double x, double y)
		{
			long[] fractionX = H(Q(x, 100));
			long[] fractionY = H(Q(y, 100));
			long divisor = K(fractionX[1], fractionY[1]);
			YRn numeratorX = Y(fractionX[0]);
			YRn denominatorX = Y(fractionX[1] / divisor);
			YRn numeratorY = Y(fractionY[0]);
			YRn denominatorY = Y(fractionY[1] / divisor);
			return new YRE(numeratorX.qC(denominatorY), numeratorY.qC(denominatorX), denominatorX.qC(Y(fractionY[1])));
		}

		private static YRn Y(long value)
		{
			return new YRj(value);
		}

		public int sG(YRt edge, YRE point)
		{
			return bf(edge.d(), edge.b(), point);
		}

		public bool bT(YRE first, YRE second, YRE third)
		{
			return bf(first, second, third) < 0;
		}

		public bool bW(YRE first, YRE second, YRE third)
		{
			return bf(first, second, third) > 0;
		}

		public bool bj(YRE first, YRE second, YRE third)
		{
			return bf(first, second, third) == 0;
		}

		public Yb kb(YRE point)
		{
			return new Yb(kx(point), ky(point));
		}

		/// <summary>
		/// Reduces the array in place and returns it; since K is non-negative the denominator keeps
		/// its sign, and [0, 100] becomes [0, 1].
		/// </summary>
		internal static long[] H(long[] fraction)
		{
			long divisor = K(fraction[0], fraction[1]);
			fraction[0] /= divisor;
			fraction[1] /= divisor;
			return fraction;
		}

		/// <summary>
		/// Euclid's algorithm. The result is non-negative; if the second value is zero it is the
		/// first value's absolute value.
		/// </summary>
		internal static long K(long first, long second)
		{
			long num = first;
			long num2 = second;
			while (num2 != 0)
			{
				long num3 = num;
				num = num2;
				num2 = num3 % num2;
			}
			return System.Math.Abs(num);
		}

		private static long[] Q(double value, int denominator)
		{
			long[] array = new long[2];
			array[0] = RO.Hd(value * (double)denominator);
			array[1] = denominator;
			return array;
		}

		public YRd()
		{
		}

		private static readonly YRd Instance = new YRd();

		private static readonly double Epsilon = Ybi.FSm.h(0.5, 52.0, 102, 21);

		private static readonly IComparer LexicographicOrder = new XYComparer();

		private static readonly IComparer XOrder = new XComparer();

		private static readonly IComparer YOrder = new YComparer();

		private static readonly IComparer SlopeOrder = new SlopeComparer();

		/// <summary>
		/// Compares x by cross-multiplying b with the other point's d, using bf's filter with a
		/// factor of 4, and compares exact f and a values only when the sign is unclear and the
		/// bound is at least 1.
		/// </summary>
		internal sealed class XComparer : IComparer, YM.hP
		{
			public int Compare(object first, object second)
			{
				YRE left = (YRE)first;
				YRE right = (YRE)second;
				double leftValue = left.b() * right.d();
				double rightValue = right.b() * left.d();
				double difference = leftValue - rightValue;
				leftValue = RV.C(leftValue, 'έ', 897);
				rightValue = RV.C(rightValue, 'Ń', 367);
				double tolerance = 4.0 * (leftValue + rightValue) * Epsilon;
				if (difference > tolerance)
				{
					return 1;
				}
				if (difference < 0.0 - tolerance)
				{
					return -1;
				}
				if (tolerance < 1.0)
				{
					return 0;
				}
				YRn exactLeft = left.f().qC(right.a());
				YRn exactRight = right.f().qC(left.a());
				return exactLeft.qv(exactRight);
			}

			public XComparer()
			{
			}
		}

		internal sealed class YComparer : IComparer, YM.hP
		{
			public int Compare(object first, object second)
			{
				YRE left = (YRE)first;
				YRE right = (YRE)second;
				double leftValue = left.c() * right.d();
				double rightValue = right.c() * left.d();
				double difference = leftValue - rightValue;
				leftValue = RV.C(leftValue, 'ü', 208);
				rightValue = RV.C(rightValue, '˫', 711);
				double tolerance = 4.0 * (leftValue + rightValue) * Epsilon;
				if (difference > tolerance)
				{
					return 1;
				}
				if (difference < 0.0 - tolerance)
				{
					return -1;
				}
				if (tolerance < 1.0)
				{
					return 0;
				}
				YRn exactLeft = left.e().qC(right.a());
				YRn exactRight = right.e().qC(left.a());
				return exactLeft.qv(exactRight);
			}

			public YComparer()
			{
			}
		}

		internal sealed class XYComparer : IComparer, YM.hP
		{
			public int Compare(object first, object second)
			{
				YRE left = (YRE)first;
				YRE right = (YRE)second;
				double leftValue = left.b() * right.d();
				double rightValue = right.b() * left.d();
				double difference = leftValue - rightValue;
				leftValue = RV.C(leftValue, '¨', 132);
				rightValue = RV.C(rightValue, 'ñ', 221);
				double tolerance = 4.0 * (leftValue + rightValue) * Epsilon;
				if (difference > tolerance)
				{
					return 1;
				}
				if (difference < 0.0 - tolerance)
				{
					return -1;
				}
				// An x tie with a bound below 1 lets the floating y test decide; if either bound
				// is at least 1, control drops to the exact x comparison, then exact y.
				if (tolerance < 1.0)
				{
					double leftY = left.c() * right.d();
					double rightY = right.c() * left.d();
					difference = leftY - rightY;
					leftY = RV.C(leftY, 'Ƿ', 475);
					rightY = RV.C(rightY, 'ϕ', 1017);
					tolerance = 4.0 * (leftY + rightY) * Epsilon;
					if (difference > tolerance)
					{
						return 1;
					}
					if (difference < 0.0 - tolerance)
					{
						return -1;
					}
					if (tolerance < 1.0)
					{
						return 0;
					}
				}
				YRn exactLeftX = left.f().qC(right.a());
				YRn exactRightX = right.f().qC(left.a());
				int result = exactLeftX.qv(exactRightX);
				if (result != 0)
				{
					return result;
				}
				YRn exactLeftY = left.e().qC(right.a());
				YRn exactRightY = right.e().qC(left.a());
				return exactLeftY.qv(exactRightY);
			}

			public XYComparer()
			{
			}
		}

		/// <summary>
		/// Orders edges by slope from YRt's c and e; vertical edges, whose dx has RR zero, sort
		/// after all others and equal to each other.
		/// </summary>
		internal sealed class SlopeComparer : IComparer, YM.hP
		{
			public int Compare(object first, object second)
			{
				YRt left = (YRt)first;
				YRt right = (YRt)second;
				YRn leftDx = left.c();
				YRn rightDx = right.c();
				YRn leftDy = left.e();
				YRn rightDy = right.e();
				bool leftVertical = leftDx.RR() == 0;
				bool rightVertical = rightDx.RR() == 0;
				if (leftVertical || rightVertical)
				{
					if (!rightVertical)
					{
						return 1;
					}
					if (!leftVertical)
					{
						return -1;
					}
					return 0;
				}
				// Cross-multiplying keeps the order of the two slopes only when the dx product is
				// positive, so the result is negated when their signs differ.
				int result = leftDy.qC(rightDx).qv(rightDy.qC(leftDx));
				if (leftDx.RR() * rightDx.RR() < 0)
				{
					return -result;
				}
				return result;
			}

			public SlopeComparer()
			{
			}
		}
	}
}
