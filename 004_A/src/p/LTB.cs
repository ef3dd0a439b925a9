/*
 * Geometric predicates on points held both as exact homogeneous coordinates (f, e, a) and as
 * double copies of them (b, c, d). Each predicate first evaluates with the doubles and an error
 * bound scaled by Epsilon, and recomputes with the exact values only when the double result lies
 * inside the bound and the bound is at least 1. A single shared instance is returned by a(). The
 * four comparers are static and stateless, so LTE and LTW can reuse them from every call.
 */
using System;
using IComparer = System.Collections.IComparer;

namespace p
{
	/// 
	/// Implementation which encapsulates common geometric routines on exact
	/// representations.
	/// 
	sealed class LTB: LTF
	{
		public static LTB a() 
		{
			return instance;
		}

		/// <summary>
		/// True when LTE.i is positive, which holds for a strictly inside point if
		/// ComputeOrientation gave 0 and for a strictly outside point if it gave 1; boundary points
		/// always give false.
		/// </summary>
		public bool cv(LTO[] polygon, LTO point)
		{
			LTE locator = new LTE(polygon, true, this);
			return locator.i(point) > 0;
		}

		/// <summary>
		/// The weight d() is positive because the LTO constructor moves any sign onto the
		/// coordinates, so this quotient is the Cartesian x approximation.
		/// </summary>
		public double fB(LTO point)
		{
			return point.b() / point.d();
		}

		public double fc(LTO point)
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

		/// 
		/// In this the orientation is computed directly as
		/// a value in quadratic band around zero. This has the advantage
		/// we can determine exactly whether the value is zero.
		/// 
		public int rj(LTO first, LTO second, LTO third)
		{
			double a1 = first.b();
			double a2 = first.c();
			double a3 = first.d();
			double a4 = second.b();
			double a5 = second.c();
			double a6 = second.d();
			double a7 = third.b();
			double a8 = third.c();
			double a9 = third.d();
			
			double t21 = a2 * a6;
			double t5 = a5 * a3;
			double t2 = a1 * a9;
			double t3 = a7 * a3;
			double t8 = a1 * a6;
			double t6 = a4 * a3;
			double t17 = a2 * a9;
			double t15 = a8 * a3;
			// Each factor is a coordinate difference scaled by a product of weights, so this value
			// is the cross product of (second - first) and (third - first) times the positive
			// w1²·w2·w3. Its sign is positive when third lies to the left of the directed line
			// first→second.
			double orientation = (t8 - t6) * (t17 - t15) - (t21 - t5) * (t2 - t3);
			double error;

			//compute the error
			t21 = Math.Abs(t21);
			t5 = Math.Abs(t5);
			t2 = Math.Abs(t2);
			t3 = Math.Abs(t3);
			t8 = Math.Abs(t8);
			t6 = Math.Abs(t6);
			t17 = Math.Abs(t17);
			t15 = Math.Abs(t15);
			// Bounds the rounding error of the expression above: each |product| is summed in the
			// pattern of the terms, and the total is scaled by 40 units of Epsilon.
			error = 40 * ((t21 + t5) * (t2 + t3) + (t8 + t6) * (t17 + t15)) * Epsilon;
			
			if (orientation > error) 
			{
				return 1;
			} else if (orientation < - error) 
			{
				return -1;
			}  else if (error < 1) 
			{
				return 0;
			}
			return e(first, second, third);
		}

		protected int e(LTO first, LTO second, LTO third) 
		{
			// Uses the same factor layout as rj, with the exact coordinates f(), e() and a()
			// taking the place of b(), c() and d(). The two products are passed to fK, and its
			// result serves as the orientation sign.
			LTP t16 = first.f();
			LTP t17 = first.e();
			LTP t18 = first.a();
			LTP t13 = second.f();
			LTP t14 = second.e();
			LTP t15 = second.a();
			LTP t10 = third.f();
			LTP t11 = third.e();
			LTP t12 = third.a();

			LTP t19 = t13.wZ(t18).wa(t16.wZ(t15));
			LTP t20 = t14.wZ(t18).wa(t17.wZ(t15));
			return (t20.wZ(t16.wZ(t12).wa(t10.wZ(t18)))).fK(t19.wZ(t17.wZ(t12).wa(t11.wZ(t18))));
		}

		public LTW ct(LTO source, LTO target)
		{
			return new LTW(source, target, this);
		}

		public LTO fm(Ly point)
		{
			return cI(point.V, point.bi);
		}

		public LTO cI(double x, double y)
		{
			// Scaling by 100 keeps two decimal places. If the scaled values are 50 and 25, fw
			// reduces them to 1/2 and 1/4. V then gives divisor 2, so the x and y denominators
			// passed on become 1 and 2, and yRatio[1] supplies 4 for the weight.
			long[] xRatio = fw(ToRatio(x, 100));
			long[] yRatio = fw(ToRatio(y, 100));
			// Dividing both denominators by their gcd makes the shared weight the least common
			// multiple of the denominators rather than their product.
			long divisor = V(xRatio[1], yRatio[1]);
			LTP xNumerator = ToExact(xRatio[0]);
			LTP xDenominator  = ToExact(xRatio[1]/divisor);
			LTP yNumerator  = ToExact(yRatio[0]);
			LTP yDenominator= ToExact(yRatio[1]/divisor);
			return new LTO(xNumerator.wZ(yDenominator), yNumerator.wZ(xDenominator), xDenominator.wZ(ToExact(yRatio[1])));
		}

		private static LTP ToExact(long value)
		{
			return new LTx(value);
		}

		public int cE(LTW segment, LTO point) 
		{
			// Orientation of point relative to the directed segment start→end: 1 if left, -1 if
			// right, 0 if on its line.
			return rj(segment.d(), segment.b(), point);
		}

		public bool rx(LTO first, LTO second, LTO third)
		{
			return rj(first, second, third) < 0;
		}

		public bool rq(LTO first, LTO second, LTO third)
		{
			return rj(first, second, third) > 0;
		}

		public bool rs(LTO first, LTO second, LTO third)
		{
			return rj(first, second, third) == 0;
		}

		public Ly fG(LTO point)
		{
			return new Ly(fB(point), fc(point));
		}

		///
		/// Normalizes a pair (x,y) by representing it as a fraction in
		/// lowest terms. The result is equivalent to x/y.
		/// 
		internal static long[] fw(long[] ratio)
		{
			// Reduces in place and returns the same array. At every call in this file, ratio[1] is
			// the scale 100, so the divisor is never 0. The sign stays on the numerator: [-50,100]
			// becomes [-1,2].
			long divisor = V(ratio[0], ratio[1]);
			ratio[0] /= divisor;
			ratio[1] /= divisor;
			return ratio;
		}

		///
		/// computes gcd (:= greatest common divisior) via
		/// euclid's algorithm
		/// 
		internal static long V(long a, long b)
		{
			// Example: V(-50,100) gives remainders -50 and then 0, leaving x = -50, so the result
			// is 50.
			long temp;
			long x = a;
			long y = b;

			while (y != 0)
			{
				 temp = x;
				 x = y;
				 // The sign of the remainders follows the inputs; the result is returned as a
				 // non-negative divisor.
				 y = temp % y;
			}

			return Math.Abs(x);
		}

		/// 
		/// Convenience method to create an array [doubleToLong(value * scale);scale]
		/// 
		private static long[] ToRatio(double value, int scale)
		{
			long[] ratio = new long[2];
			ratio[0] = nS.EC(value * scale);
			ratio[1] = scale;
			return ratio;
		}

		private static readonly LTB instance = new LTB();

		/// 
		/// This factor is the one that scales the error bounds.
		/// 
		private static readonly double Epsilon = System.Math.Pow(0.5, 52);

		private static readonly IComparer LexicographicOrder = new LexicographicComparer();

		private static readonly IComparer XOrder = new XComparer();

		private static readonly IComparer YOrder = new YComparer();

		private static readonly IComparer SlopeOrder = new SlopeComparer();

		/// 
		/// Compares points by their x coordinate.
		/// 
		internal sealed class XComparer : IComparer, LB.NN
		{
			public int Compare(object first, object second)
			{
				LTO a = (LTO)first;
				LTO b = (LTO)second;
				// Cross-multiplication compares x1/w1 with x2/w2 without dividing; the order is
				// kept because both weights are positive.
				double left = a.b() * b.d();
				double right = b.b() * a.d();
				double difference = left - right;
				left = Math.Abs(left);
				right = Math.Abs(right);
				double error = 4 * (left + right) * LTB.Epsilon;
				if (difference > error)
				{
					return 1;
				}
				if (difference < -error)
				{
					return -1;
				}
				// Same shortcut as in rj: a difference inside a bound below 1 counts as equal.
				if (error < 1)
				{
					return 0;
				}
				LTP exactLeft = a.f().wZ(b.a());
				LTP exactRight = b.f().wZ(a.a());
				return exactLeft.fK(exactRight);
			}
		}

		/// 
		/// Compares points by their y coordinate.
		/// 
		internal sealed class YComparer : IComparer, LB.NN
		{
			public int Compare(object first, object second)
			{
				LTO a = (LTO)first;
				LTO b = (LTO)second;
				double left = a.c() * b.d();
				double right = b.c() * a.d();
				double difference = left - right;
				left = Math.Abs(left);
				right = Math.Abs(right);
				double error = 4 * (left + right) * LTB.Epsilon;
				if (difference > error)
				{
					return 1;
				}
				if (difference < -error)
				{
					return -1;
				}
				if (error < 1)
				{
					return 0;
				}
				LTP exactLeft = a.e().wZ(b.a());
				LTP exactRight = b.e().wZ(a.a());
				return exactLeft.fK(exactRight);
			}
		}

		/// 
		/// Compares points by their x coordinate, then by their y coordinate.
		/// 
		internal sealed class LexicographicComparer : IComparer, LB.NN
		{
			public int Compare(object first, object second)
			{
				LTO a = (LTO)first;
				LTO b = (LTO)second;
				double left = a.b() * b.d();
				double right = b.b() * a.d();
				double difference = left - right;
				left = Math.Abs(left);
				right = Math.Abs(right);
				double error = 4 * (left + right) * LTB.Epsilon;
				if (difference > error)
				{
					return 1;
				}
				if (difference < -error)
				{
					return -1;
				}
				// The y comparison runs only when x is judged equal by doubles. If either bound is
				// at least 1 while its difference is inside it, control falls through to the exact
				// comparison below.
				if (error < 1)
				{
					left = a.c() * b.d();
					right = b.c() * a.d();
					difference = left - right;
					left = Math.Abs(left);
					right = Math.Abs(right);
					error = 4 * (left + right) * LTB.Epsilon;
					if (difference > error)
					{
						return 1;
					}
					if (difference < -error)
					{
						return -1;
					}
					if (error < 1)
					{
						return 0;
					}
				}
				// The exact path compares x first and moves on to y only on an exact tie, so the
				// order matches the double path.
				LTP exactLeft = a.f().wZ(b.a());
				LTP exactRight = b.f().wZ(a.a());
				int result = exactLeft.fK(exactRight);
				if (result != 0)
				{
					return result;
				}
				exactLeft = a.e().wZ(b.a());
				exactRight = b.e().wZ(a.a());
				return exactLeft.fK(exactRight);
			}
		}

		/// 
		/// Compares segments by their slope.
		/// 
		internal sealed class SlopeComparer : IComparer, LB.NN
		{
			public int Compare(object first, object second)
			{
				LTW a = (LTW)first;
				LTW b = (LTW)second;
				LTP firstDeltaX = a.c();
				LTP secondDeltaX = b.c();
				LTP firstDeltaY = a.e();
				LTP secondDeltaY = b.e();
				// A deltaX whose GD() is 0 is treated as vertical. Vertical segments sort after
				// all others and tie with each other.
				bool firstVertical = firstDeltaX.GD() == 0;
				bool secondVertical = secondDeltaX.GD() == 0;
				if (firstVertical || secondVertical)
				{
					if (firstVertical && secondVertical)
					{
						return 0;
					}
					if (secondVertical)
					{
						return -1;
					}
					return 1;
				}
				// Compares dy1·dx2 with dy2·dx1, which follows dy1/dx1 versus dy2/dx2 only when
				// dx1·dx2 is positive.
				int result = firstDeltaY.wZ(secondDeltaX).fK(secondDeltaY.wZ(firstDeltaX));
				// When the deltaX signs differ, multiplying by the negative product reverses the
				// inequality, so the result is negated. Example: dx1 = -1 and dx2 = 1.
				if (firstDeltaX.GD() * secondDeltaX.GD() < 0)
				{
					return -result;
				}
				return result;
			}
		}
	}
}
