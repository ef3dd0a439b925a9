/*
 * Static numeric helpers. H raises a double to a non-negative integer power by repeated squaring,
 * f tests a long for evenness, and u derives a spread value from a count, a sum and a sum of
 * squares.
 */
using System;

namespace l
{
    internal sealed class Fcl
    {
        private Fcl()
        {
        }

        internal static double H(double value, int exponent)
        {
            for (; ; ) {
                if (exponent >= 0) {
                    if (exponent == 4) {
                        return value * value * value * value;
                    }
                    if (exponent == 2) {
                        return value * value;
                    }
                    if (exponent == 5) {
                        return value * value * value * value * value;
                    }
                    if (exponent == 1) {
                        return value;
                    }
                    if (exponent == 3) {
                        return value * value * value;
                    }
                    if (exponent == 0) {
                        return 1.0;
                    }
                    // Even exponents above 5 square the value and halve the exponent, so H(2,12)
                    // becomes H(4,6), then H(16,3), which is 4096. Odd exponents leave the loop
                    // for the recursion below, so H(2,7) is 2 * H(4,3), which is 128.
                    if (!f(exponent)) {
                        break;
                    }
                    value *= value;
                    exponent >>= 1;
                    continue;
                }
                throw new System.ArgumentException("Negative exponents not allowed");
            }
            return value * H(value * value, exponent - 1 >> 1);
        }

        internal static bool f(long value)
        {
            return (value & 1L) == 0L;
        }

        internal static double u(int count, double sum, double sumOfSquares)
        {
            if (count == 0) {
                return 0.0;
            }
            if (count == 1) {
                return 0.0;
            }
            if (sum == 0.0 && sumOfSquares == 0.0) {
                return 0.0;
            }
            // n times the sum of squares minus the squared sum, divided below by n(n-1), is the
            // sample variance. For 1, 2 and 3 this is (42 - 36) / 6 = 1. Rounding can push the
            // difference below zero, and that case returns 0.
            double z = sumOfSquares * (double) count - sum * sum;
            if (z < 0.0) {
                return 0.0;
            }
            double z2 = Feg.J(z / ((double)count * (count - 1)), '\u03f5', 918);
            if (double.IsNaN(z2)) {
                throw new System.ArgumentException("deviation is NaN");
            }
            if (z2 < 0.001) {
                return 0.0;
            }
            return z2;
        }
    }
}
