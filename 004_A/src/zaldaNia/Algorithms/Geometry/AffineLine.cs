namespace zaldaNia.Algorithms.Geometry
{
	using System;
	using zaldaNia.Utils.Annotations;

	/// <summary>
	/// Describes a line with the linear equation: "ax + by + c = 0"
	/// </summary>
	public class AffineLine
	{
		/// <summary>
		/// Tolerance for deciding that two coordinates or a coefficient count as equal or as zero.
		/// </summary>
		private const double EPSILON = 1e-5;

		private double a;
		private double b;
		private double c;

		/// <summary>
		/// creates an affine line that passes through p0 and p0+v
		/// </summary>
		public AffineLine([NotNull]YPoint p0, [NotNull] YVector v)
			: this(p0, YVector.Add(p0, v))
		{
		}

		/// <summary>
		/// creates an affine line that passes throug p0 and p1
		/// </summary>
		public AffineLine([NotNull] YPoint p0, [NotNull] YPoint p1)
		{
			// Points whose x values differ by less than EPSILON give a vertical line, which has no
			// finite slope.
			if (IsEqualEpsilon(p0.X, p1.X))
			{
				//vertical line: x - x0 = 0
				a = 1;
				// With b = 0 and a = 1, the equation reduces to x = x0. Example: through (3,0) and
				// (3,7) gives a=1, b=0, c=-3.
				b = 0;
				c = -p0.X;
				return;
			}

			// Non-vertical lines are normalised to b = -1, so the equation reads y = a*x + c, with
			// a as the slope and c as the y-intercept.
			b = -1;

			// Example: p0 (0,1) and p1 (2,5) give a = 2 and c = 1, so the line is 2x - y + 1 = 0.
			double a1 = (p1.Y - p0.Y)/(p1.X - p0.X);
			double c1 = p0.Y - p0.X*a1;

			a = a1;
			c = c1;
		}

		public virtual double CoefficientA
		{
			get { return a; }
		}

		public virtual double CoefficientB
		{
			get { return b; }
		}

		public virtual double CoefficientC
		{
			get { return c; }
		}

		public override String ToString()
		{
			return "a: " + a + " b: " + b + " c: " + c;
		}

		/// <summary>
		/// returns a point with the x-coordinate of p0 on this affine line 
		/// </summary>
		public virtual YPoint GetXProjection(YPoint p0)
		{
			// A vertical line (b near zero) has no single y for a given x, so null is returned.
			if (IsNearZero(b))
			{
				return null;
			}
			double resY = (-a*p0.X - c)/b;
			return new YPoint(p0.X, resY);
		}

		/// <summary>
		/// returns a point with the y-coordinate of p0 on this affine line 
		/// </summary>
		public virtual YPoint GetYProjection(YPoint p0)
		{
			// A horizontal line (a near zero) has no single x for a given y, so null is returned.
			if (IsNearZero(a))
			{
				return null;
			}
			double resX = (-b*p0.Y - c)/a;
			return new YPoint(resX, p0.Y);
		}

		/// <summary>
		/// returns the intersection point of two affine lines or null of the have no point in common
		/// </summary>
		public static YPoint GetCrossing(AffineLine first, AffineLine second)
		{
			// Both lines horizontal: they are parallel or the same line, so there is no single
			// crossing point.
			if (IsNearZero(first.CoefficientA) && IsNearZero(second.CoefficientA))
			{
				return null;
			}

			// Both lines vertical: they are parallel or the same line, so there is no single
			// crossing point.
			if (IsNearZero(first.CoefficientB) && IsNearZero(second.CoefficientB))
			{
				return null;
			}

			// The later steps work with second's b coefficient. Swapping makes sure a vertical
			// line, if there is one, ends up as first.
			if (IsNearZero(second.CoefficientB))
			{
				//we want to divide by a-value
				AffineLine tmp = first;
				first = second;
				second = tmp;
			}

			double a0 = first.CoefficientA;
			double b0 = first.CoefficientB;

			// -c ==> because c is "on the wrong side" in the affinLine equation
			double c0 = -first.CoefficientC;

			double retY;
			if (!IsNearZero(a0))
			{
				//we normally divide by a-value
				double denom = (second.CoefficientB - second.CoefficientA/a0*b0);
				// A denominator near zero means equal slopes, so the lines are parallel or
				// identical and there is no unique crossing.
				if (IsNearZero(denom))
				{
					return null;
				}

				retY = (-second.CoefficientC - second.CoefficientA/a0*c0)/
				       denom;

				// x comes from first's equation a0*x + b0*y = c0, solved once y is known.
				return new YPoint((c0 - retY*b0)/a0, retY);
			}
			else
			{
				//devision by b-value
				retY = c0/b0;
				// first is horizontal here, so y = c0/b0. Solving second's equation for x then
				// needs second.a to be non-zero, which the first check guarantees.
				return new YPoint((second.CoefficientC + second.CoefficientB*retY)/-(second.CoefficientA), retY);
			}
		}

		private static bool IsNearZero(double value)
		{
			return IsEqualEpsilon(value, 0);
		}

		private static bool IsEqualEpsilon(double value1, double value2)
		{
			return Math.Abs(value1 - value2) < EPSILON;
		}
	}
}
