/*
 * Static numeric helpers: W raises a double to a non-negative integer power by repeated squaring,
 * k tests a long for evenness, and F turns a count, a sum and a sum of squares into a spread value
 * that is zeroed when too small. W is also called by the owE and owJ forces.
 */
#pragma warning disable 109
using System;

namespace K
{
    internal sealed class oEC
    {
        private oEC()
        {
        }

        /// <summary>
        /// Exponents 0 to 5 return direct products. An even exponent squares x and halves the
        /// exponent inside the loop, and an odd one breaks out to the final recursive step. For
        /// example, W(x, 6) becomes x² with exponent 3 and returns (x²)³, while W(x, 7) returns
        /// x·W(x², 3).
        /// </summary>
        internal static double W(double x, int exponent)
        {
            while (true)
            {
                if (exponent < 0)
                {
                    throw new System.ArgumentException("Negative exponents not allowed");
                }

                switch (exponent)
                {
                    case 0:
                        return 1;
                    case 1:
                        return x;
                    case 2:
                        return x * x;
                    case 3:
                        return x * x * x;
                    case 4:
                        return x * x * x * x;
                    case 5:
                        return x * x * x * x * x;
                }

                if (!k(exponent))
                {
                    break;
                }

                x *= x;
                exponent >>= 1;
            }

            // Subtraction binds before the shift, so the call uses (exponent − 1) / 2, which is 3
            // for an exponent of 7.
            return x * W(x * x, exponent - 1 >> 1);
        }

        internal static bool k(long value)
        {
            return (value & 1) == 0;
        }

        internal static double F(int count, double sum, double squareSum)
        {
            switch (count)
            {
                case 0:
                case 1:
                    return 0;
                default:
                    if (sum == 0 && squareSum == 0)
                    {
                        return 0;
                    }

                    // n·Σx² − (Σx)² over n(n − 1) is the sample variance from running sums. For
                    // example, values 1, 2 and 3 give (3·14 − 36) / 6 = 1. The numerator is
                    // non-negative in exact arithmetic, so a negative value comes only from
                    // rounding and is returned as 0.
                    double numerator = count * squareSum - sum * sum;
                    if (numerator < 0)
                    {
                        return 0;
                    }

                    double deviation = YM.a(numerator / ((double)count * (count - 1)), '\u00E3', 200);
                    if (deviation < 0.001)
                    {
                        return 0;
                    }

                    if (Yp.iK.R(deviation, 'r', '\''))
                    {
                        throw new System.ArgumentException("deviation is NaN");
                    }

                    return deviation;
            }
        }
    }
}
