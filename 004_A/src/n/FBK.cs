/*
 * Numeric helpers: an integer power of a double computed by repeated squaring, the even-number
 * test it relies on, and a spread statistic computed from a count, a sum and a sum of squares.
 */
using System;

namespace n
{
    internal sealed class FBK
    {
        private FBK()
        {
        }

        /// <summary>
        /// Exponents 0 through 5 are multiplied out directly. A larger even exponent squares the
        /// value and halves the exponent in the loop. An odd one multiplies one factor back and
        /// recurses on the square with (exponent − 1) / 2. Example: exponent 12 becomes value² with
        /// 6, then value⁴ with 3, giving value¹²; exponent 7 returns value times E(value², 3).
        /// Negative exponents throw ArgumentException.
        /// </summary>
        internal static double E(double value, int exponent)
        {
            while (true)
            {
                if (exponent < 0)
                {
                    throw new ArgumentException("Negative exponents not allowed");
                }
                switch (exponent)
                {
                    case 0:
                        return 1.0;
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
                if (!f(exponent))
                {
                    break;
                }
                value *= value;
                exponent >>= 1;
            }
            return value * E(value * value, (exponent - 1) >> 1);
        }

        /// <summary>
        /// True when the lowest bit is clear, that is, for every even value including zero and even
        /// negatives.
        /// </summary>
        internal static bool f(long value)
        {
            return (value & 1) == 0;
        }

        /// <summary>
        /// Counts of 0 or 1 and all-zero sums yield 0. Otherwise n·Σx² − (Σx)² divided by n(n − 1)
        /// is passed to FGW.dVw.J; for the values 1, 2, 3 (count 3, sum 6, sum of squares 14) that
        /// is 6 / 6 = 1. A negative numerator returns 0, and results under 0.001 are turned into 0.
        /// </summary>
        internal static double M(int count, double sum, double sumOfSquares)
        {
            if (count == 0)
            {
                return 0;
            }
            if (count == 1)
            {
                return 0.0;
            }
            if (sum == 0 && sumOfSquares == 0)
            {
                return 0.0;
            }
            double variance = count * sumOfSquares - sum * sum;
            if (variance < 0)
            {
                return 0.0;
            }
            double deviation = FGW.dVw.J(variance / ((double)count * (count - 1)), 343, 'ĺ');
            if (deviation < 0.001)
            {
                return 0;
            }
            // A result flagged by BI.Md.F raises ArgumentException instead of being returned.
            if (BI.Md.F(deviation, '˗', 750))
            {
                throw new ArgumentException("deviation is NaN");
            }
            return deviation;
        }
    }
}
