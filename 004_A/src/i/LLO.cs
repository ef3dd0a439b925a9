/*
 * Implements the geometry kernel over points with homogeneous coordinates, read as doubles through
 * b, c, d and as exact values through f, e, a. Orientation and the coordinate comparers share one
 * pattern. They compute in doubles and accept the sign when the difference clears an error bound
 * scaled by Epsilon. They report equality when that bound is below 1, and otherwise redo the
 * comparison exactly. Points built from doubles pass through fractions with denominator 100,
 * reduced by gcd, and a() returns one shared instance.
 */
namespace i 
{ 
	using System.Collections;
	
	internal sealed class LLO : LLL 
	{ 
		/// <summary>
		/// Scales every floating-point error bound here; the comparers use it with a factor of 4
		/// and kY with a factor of 40.
		/// </summary>
		private static readonly double Epsilon = LOM.S(0.5, 52d, '\u02D1', 702);
		
		private static readonly IComparer XyComparer = new LexicographicComparer();
		
		private static readonly IComparer XComparer = new XCoordinateComparer();
		
		private static readonly IComparer YComparer = new YCoordinateComparer();
		
		private static readonly IComparer DirectionComparer = new SlopeComparer();
		
		private static readonly LLO Instance = new LLO();
		
		public LLO() : 
				base()
		{
		}
		
		public static LLO a()
		{
			return Instance;
		}
		
		/// <summary>
		/// Builds a fresh LLM with keepOrientation set on each call, so the polygon is never
		/// reversed and the answer depends on its measured orientation: with code 0 inside points
		/// give true, with code 1 outside points do, and points on an edge always give false.
		/// </summary>
		public bool Ma(LLN[] polygon, LLN point)
		{
			LLM region = new LLM(polygon, true, this);
			return region.w(point) > 0;
		}
		
		public double nx(LLN point)
		{
			return point.b() / point.d();
		}
		
		public double nb(LLN point)
		{
			return point.c() / point.d();
		}
		
		public IComparer @as()
		{
			return DirectionComparer;
		}
		
		public IComparer at()
		{
			return XyComparer;
		}
		
		public IComparer au()
		{
			return XComparer;
		}
		
		public IComparer av()
		{
			return YComparer;
		}
		
		/// <summary>
		/// Returns the sign of (ax·bw − bx·aw)(ay·cw − cy·aw) − (ay·bw − by·aw)(ax·cw − cx·aw) as
		/// 1, -1 or 0, first in doubles and only if needed exactly.
		/// </summary>
		public int kY(LLN first, LLN second, LLN third)
		{
			double ax = first.b();
			double ay = first.c();
			double aw = first.d();
			double bx = second.b();
			double by = second.c();
			double bw = second.d();
			double cx = third.b();
			double cy = third.c();
			double cw = third.d();
			double ayBw = ay * bw;
			double byAw = by * aw;
			double axCw = ax * cw;
			double cxAw = cx * aw;
			double axBw = ax * bw;
			double bxAw = bx * aw;
			double ayCw = ay * cw;
			double cyAw = cy * aw;
			double determinant = (axBw - bxAw) * (ayCw - cyAw) - (ayBw - byAw) * (axCw - cxAw);
			// The eight products pass through Lwc.Y before they size the bound, which grows with
			// their magnitudes.
			ayBw = Lwc.Y(ayBw, 277, 327);
			byAw = Lwc.Y(byAw, 813, 895);
			axCw = Lwc.Y(axCw, 738, 688);
			cxAw = Lwc.Y(cxAw, 338, 256);
			axBw = Lwc.Y(axBw, 1013, 935);
			bxAw = Lwc.Y(bxAw, 568, 618);
			ayCw = Lwc.Y(ayCw, 908, 990);
			cyAw = Lwc.Y(cyAw, 861, 783);
			double tolerance = 4.0E1 * ((ayBw + byAw) * (axCw + cxAw) + (axBw + bxAw) * (ayCw + cyAw)) * Epsilon;
			// A determinant beyond the bound keeps its double sign; within it, a bound below 1
			// means 0, and only larger bounds fall back to ExactOrientation.
			if (determinant > tolerance)
				return 1;
			if (determinant < - tolerance)
				return  - 1;
			if (tolerance < 1.0F)
				return 0;
			return ExactOrientation(first, second, third);
		}
		
		/// <summary>
		/// Called from kY when the double filter cannot decide; it builds the same two cross terms
		/// from the exact values f, e, a and returns nM of one against the other.
		/// </summary>
		protected int ExactOrientation(LLN first, LLN second, LLN third)
		{
			Lgh ax = first.f();
			Lgh ay = first.e();
			Lgh aw = first.a();
			Lgh bx = second.f();
			Lgh by = second.e();
			Lgh bw = second.a();
			Lgh cx = third.f();
			Lgh cy = third.e();
			Lgh cw = third.a();
			Lgh dx = bx.nV(aw).nk(ax.nV(bw));
			Lgh dy = by.nV(aw).nk(ay.nV(bw));
			return dy.nV(ax.nV(cw).nk(cx.nV(aw))).nM(dx.nV(ay.nV(cw).nk(cy.nV(aw))));
		}
		
		public LLB MO(LLN start, LLN end)
		{
			return new LLB(start, end, this);
		}
		
		public LLN nn(LO point)
		{
			return MG(point.bc, point.bi);
		}
		
		public LLN MG(double x, double y)
		{
			// Each coordinate becomes NP.FT of 100 times its value over 100, reduced by C, and
			// divisor is the gcd of the two reduced denominators. For scaled values 25 and 150 the
			// fractions are 1/4 and 3/2, divisor is 2, and the reduced denominators are 2 and 1.
			long[] xFraction = C(ToFraction(x, 100));
			long[] yFraction = C(ToFraction(y, 100));
			long divisor = o(xFraction[1], yFraction[1]);
			Lgh xNumerator = ToExact(xFraction[0]);
			Lgh xDenominator = ToExact(xFraction[1] / divisor);
			Lgh yNumerator = ToExact(yFraction[0]);
			Lgh yDenominator = ToExact(yFraction[1] / divisor);
			return new LLN(xNumerator.nV(yDenominator), yNumerator.nV(xDenominator), xDenominator.nV(ToExact(yFraction[1])));
		}
		
		private static Lgh ToExact(long value)
		{
			return new Lgz(value);
		}
		
		/// <summary>
		/// Orientation of the point against the segment's direction from d() to b(), decided
		/// exactly as in kY.
		/// </summary>
		public int MF(LLB segment, LLN point)
		{
			return this.kY(segment.d(), segment.b(), point);
		}
		
		/// <summary>
		/// ku, kj and kD reduce kY to a negative, positive or zero test.
		/// </summary>
		public bool ku(LLN first, LLN second, LLN third)
		{
			return this.kY(first, second, third) < 0;
		}
		
		public bool kj(LLN first, LLN second, LLN third)
		{
			return this.kY(first, second, third) > 0;
		}
		
		public bool kD(LLN first, LLN second, LLN third)
		{
			return this.kY(first, second, third) == 0;
		}
		
		public LO nS(LLN point)
		{
			// Returns to doubles by dividing x and y by w.
			return new LO(nx(point), nb(point));
		}
		
		internal static long[] C(long[] fraction)
		{
			// Reduces the fraction in place and returns the same array; because ToFraction always
			// sets a denominator of 100, the gcd here is at least 1.
			long divisor = o(fraction[0], fraction[1]);
			fraction[0] /= divisor;
			fraction[1] /= divisor;
			return fraction;
		}
		
		/// <summary>
		/// Euclid's algorithm. The result is non-negative; if the second value is zero it is the
		/// first value's absolute value.
		/// </summary>
		internal static long o(long first, long second)
		{
			long remainder;
			long current = first;
			long next = second;
			
			while ((next != 0))
			{
				remainder = current;
				current = next;
				next = remainder % next;
			}
			
			return System.Math.Abs(current);
		}
		
		/// <summary>
		/// The numerator is NP.FT of value times denominator, stored as a long, so only steps of
		/// 1/denominator survive.
		/// </summary>
		private static long[] ToFraction(double value, int denominator)
		{
			long[] fraction = new long[2];
			fraction[0] = NP.FT(value * denominator);
			fraction[1] = denominator;
			return fraction;
		}
		
		/// <summary>
		/// Orders points by x/w without dividing, by comparing x1·w2 with x2·w1 under the same kind
		/// of filter as kY with an exact fallback.
		/// </summary>
		internal sealed class XCoordinateComparer : IComparer, Lj.HY
		{
			public int Compare(object b, object c)
			{
				LLN first = (LLN)b;
				LLN second = (LLN)c;
				double left = first.b() * second.d();
				double right = second.b() * first.d();
				double difference = left - right;
				left = Lwc.Y(left, 654, 732);
				right = Lwc.Y(right, 961, 915);
				double tolerance = 4.0F * (left + right) * LLO.Epsilon;
				if (difference > tolerance)
					return 1;
				if (difference < - tolerance)
					return  - 1;
				if (tolerance < 1.0F)
					return 0;
				Lgh exactLeft = first.f().nV(second.a());
				Lgh exactRight = second.f().nV(first.a());
				return exactLeft.nM(exactRight);
			}
		}
		
		/// <summary>
		/// Same as the x comparer, but on y/w.
		/// </summary>
		internal sealed class YCoordinateComparer : IComparer, Lj.HY
		{
			public int Compare(object b, object c)
			{
				LLN first = (LLN)b;
				LLN second = (LLN)c;
				double left = first.c() * second.d();
				double right = second.c() * first.d();
				double difference = left - right;
				left = Lwc.Y(left, 368, 290);
				right = Lwc.Y(right, 749, 703);
				double tolerance = 4.0F * (left + right) * LLO.Epsilon;
				if (difference > tolerance)
					return 1;
				if (difference < - tolerance)
					return  - 1;
				if (tolerance < 1.0F)
					return 0;
				Lgh exactLeft = first.e().nV(second.a());
				Lgh exactRight = second.e().nV(first.a());
				return exactLeft.nM(exactRight);
			}
		}
		
		/// <summary>
		/// Orders by x, then by y. The y doubles are tried only when the x bound is below 1 and the
		/// x difference lies within it. If either bound reaches 1 without a decision, both axes are
		/// redone exactly, x first.
		/// </summary>
		internal sealed class LexicographicComparer : IComparer, Lj.HY
		{
			public int Compare(object b, object c)
			{
				LLN first = (LLN)b;
				LLN second = (LLN)c;
				double left = first.b() * second.d();
				double right = second.b() * first.d();
				double difference = left - right;
				left = Lwc.Y(left, 600, 522);
				right = Lwc.Y(right, 725, 647);
				double tolerance = 4.0F * (left + right) * LLO.Epsilon;
				if (difference > tolerance)
					return 1;
				if (difference < - tolerance)
					return  - 1;
				if (tolerance < 1.0F)
				{
					double upper = first.c() * second.d();
					double lower = second.c() * first.d();
					difference = upper - lower;
					upper = Lwc.Y(upper, 605, 527);
					lower = Lwc.Y(lower, 746, 696);
					tolerance = 4.0F * (upper + lower) * LLO.Epsilon;
					if (difference > tolerance)
						return 1;
					if (difference < - tolerance)
						return  - 1;
					if (tolerance < 1.0F)
						return 0;
				}
				
				Lgh exactLeft = first.f().nV(second.a());
				Lgh exactRight = second.f().nV(first.a());
				int result = exactLeft.nM(exactRight);
				if (result != 0)
					return result;
				Lgh exactUpper = first.e().nV(second.a());
				Lgh exactLower = second.e().nV(first.a());
				return exactUpper.nM(exactLower);
			}
		}
		
		/// <summary>
		/// Orders edges by the direction given by their c() and e() values, compared as e over c by
		/// cross-multiplying. An edge whose c() has a Qn of 0 counts as vertical and sorts after
		/// every other edge, and two such edges compare equal.
		/// </summary>
		internal sealed class SlopeComparer : IComparer, Lj.HY
		{
			public int Compare(object b, object c)
			{
				LLB first = (LLB)b;
				LLB second = (LLB)c;
				Lgh firstDx = first.c();
				Lgh secondDx = second.c();
				Lgh firstDy = first.e();
				Lgh secondDy = second.e();
				bool firstVertical = firstDx.Qn() == 0;
				bool secondVertical = secondDx.Qn() == 0;
				if (secondVertical)
				{
					if (firstVertical)
						return 0;
					return  - 1;
				}
				
				if (firstVertical)
					return 1;
				int result = firstDy.nV(secondDx).nM(secondDy.nV(firstDx));
				// Cross-multiplying by two c() values whose Qn signs differ reverses the
				// inequality, so the result is negated.
				if (firstDx.Qn() * secondDx.Qn() < 0)
					return  - result;
				return result;
			}
		}
	} 
}
