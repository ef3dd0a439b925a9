/*
 * Provides static numeric helpers: a whole-number power computed by repeated squaring, parity
 * tests on the low bit, a sample standard deviation computed from running totals, and conversion
 * wrappers that forward to LangSupport. The private constructor keeps it from being instantiated.
 */
using System;

internal class MathHelper
{
    private MathHelper()
    {
    }

    internal static double Power(double value, int exponent)
    {
        // Exponents 0 to 5 return directly. A larger even exponent squares the base and halves the
        // exponent, and an odd one peels off one factor: exponent 6 becomes value squared raised
        // to 3, and 7 becomes value times Power(value squared, 3).
        while (true)
        {
            switch (exponent)
            {
                case 0: return 1.0;
                case 1: return value;
                case 2: return value * value;
                case 3: return value * value * value;
                case 4: return value * value * value * value;
                case 5: return value * value * value * value * value;
            }
            if (exponent < 0)
                throw new ArgumentException("Negative exponents not allowed");
            if (!IsEven((long) exponent))
                return value * Power(value * value, exponent - 1 >> 1);
            value *= value;
            exponent >>= 1;
        }
    }

    internal static bool IsOdd(long number)
    {
        return (number & 1L) == 1L;
    }

    internal static bool IsEven(long number)
    {
        return (number & 1L) == 0L;
    }

    internal static double StandardDeviation(int count, double sum, double sumOfSquares)
    {
        if (count == 0 || count == 1) return 0.0;
        if (sum == 0.0 && sumOfSquares == 0.0) return 0.0;
        // Sample deviation is sqrt((n*sumSq - sum^2)/(n(n-1))); values 1, 2, 3 give sum 6 and
        // sumSq 14, so (42-36)/6 = 1 and the deviation is 1.
        double num1 = (double)count * sumOfSquares - sum * sum;
        if (num1 < 0.0) return 0.0;
        double num2 = Math.Sqrt(num1 / ((double)count * (double)(count - 1)));
        if (num2 < 1.0 / 1000.0) return 0.0;
        if (double.IsNaN(num2)) throw new ArgumentException("deviation is NaN");
        return num2;
    }

    // The conversions below are the same as LangSupport's; some callers name them here.
    internal static int TruncateToInt(double value) { return LangSupport.TruncateToInt(value); }

    internal static int ToInt(double value) { return LangSupport.TruncateToInt(value); }

    internal static long DoubleToLongBits(double value) { return LangSupport.DoubleToLongBits(value); }

    internal static int ConvertToInt32(IConvertible value) { return LangSupport.ConvertToInt32(value); }

    internal static double ConvertToDouble(IConvertible value) { return LangSupport.ConvertToDouble(value); }
}
