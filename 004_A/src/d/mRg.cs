/*
 * Static numeric helpers: P raises a value to a non-negative integer power by repeated squaring, F
 * tests a number for evenness, and K computes a spread value from a count, a sum and a sum of
 * squares.
 */
using System;

namespace d
{
  internal sealed class mRg
  {
    private mRg()
    {
    }

    internal static double P(double value, int exponent)
    {
      while (true)
      {
        if (exponent < 0)
          throw new ArgumentException("Negative exponents not allowed");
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

        // Even exponents square the value and halve the exponent, so P(2, 12) becomes P(4, 6),
        // then P(16, 3) = 4096; an odd exponent peels off one factor, so P(2, 7) = 2 * P(4, 3) =
        // 128.
        if (!F(exponent))
          break;
        value *= value;
        exponent >>= 1;
      }

      return value * P(value * value, exponent - 1 >> 1);
    }

    internal static bool F(long value) => (value & 1L) == 0L;

    internal static double K(int count, double sum, double sumOfSquares)
    {
      switch (count)
      {
        case 0:
          return 0.0;
        case 1:
          return 0.0;
        default:
          if (sum == 0.0 && sumOfSquares == 0.0)
            return 0.0;
          // Example: values 1, 2, 3 give count 3, sum 6 and sum of squares 14, so 3 * 14 - 36 = 6,
          // and 6 / (3 * 2) = 1 goes to Vg.GL.R.
          var variance = count * sumOfSquares - sum * sum;
          if (variance < 0.0)
            return 0.0;
          var deviation = Vg.GL.R(variance / ((double)count * (count - 1)), 884, 834);
          // Results below 0.001 are reported as 0, as is a negative numerator earlier.
          if (deviation < 0.001)
            return 0.0;
          if (mOm.W(deviation, 821, 821))
            throw new ArgumentException("deviation is NaN");
          return deviation;
      }
    }
  }
}
