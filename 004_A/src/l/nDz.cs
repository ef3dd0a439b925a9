/*
 * Numeric helpers: o raises a value to a non-negative integer power by repeated squaring, and k
 * computes a spread value from a count, a sum and a sum of squares.
 */
using System;

namespace @l
{
	internal sealed class nDz
	{
		private nDz()
		{
		}

		internal static double o(double value, int exponent)
		{
			while (true)
			{
				if (exponent < 0)
					throw new ArgumentException("Negative exponents not allowed");
				switch (exponent)
				{
					case 0:
						// Exponents 0 to 5 are unrolled; larger ones reduce toward them.
						return 1d;
					case 1:
						return value;
					case 2:
						return value * value;
					case 3:
						return value * value * value;
					case 4:
						return value * value * value * value;
					case 5:
						return value * value * value * value * value;
				}
				// Odd exponents split off one factor: o(3, 7) returns 3 * o(9, 3) = 2187; even
				// ones square in place: o(2, 12) becomes o(4, 6) and then o(16, 3) = 4096.
				if (!P(exponent))
					return value * o(value * value, (exponent - 1) >> 1);
				value *= value;
				exponent >>= 1;
			}
		}

		internal static bool P(long value)
		{
			return (value & 1L) == 0L;
		}

		internal static double k(int count, double sum, double sumOfSquares)
		{
			// Fewer than two samples have no spread.
			if (count == 0 || count == 1)
				return 0d;
			if (sum == 0d && sumOfSquares == 0d)
				return 0d;
			// For count 2, sum 4 and sumOfSquares 10 this is 20 - 16 = 4, and 4 / (2 * 1) = 2 goes
			// to DH.NT.I.
			double numerator = count * sumOfSquares - sum * sum;
			// A negative numerator returns 0 before it can reach DH.NT.I.
			if (numerator < 0d)
				return 0d;
			double deviation = DH.NT.I(numerator / ((double)count * (count - 1)), 84, 'p');
			// Results below 0.001 become 0.
			if (deviation < 0.001)
				return 0d;
			if (Tw.d(deviation, 'Ɇ', 561))
				throw new ArgumentException("deviation is NaN");
			return deviation;
		}
	}
}
