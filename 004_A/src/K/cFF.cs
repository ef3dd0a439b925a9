/*
 * Provides numeric helpers. C raises a double to a non-negative integer power by repeated
 * squaring. x tests a long for evenness. n derives a spread value from a count, a sum and a sum of
 * squares, and returns zero in degenerate cases.
 */
namespace k {
internal sealed class cFF {
private cFF() {
}
internal static double C(double value, int exponent) {
// Exponents up to 5 are multiplied out directly. An even exponent squares value, halves the
// exponent and loops. An odd exponent recurses on value squared with (exponent - 1) / 2. For
// example, exponent 7 gives value * C(value², 3), and exponent 6 becomes C(value², 3).
while (true) {
if (exponent < 0) {
throw new System.ArgumentException("Negative exponents not allowed");
}
switch (exponent) {
case 0:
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
if (!x(exponent)) {
return value * C(value * value, exponent - 1 >> 1);
}
value *= value;
exponent >>= 1;
}
}
internal static bool x(long value) {
return (value & 1L) == 0L;
}
internal static double n(int count, double sum, double sumOfSquares) {
if (count == 0 || count == 1) {
return 0d;
}
if (sum == 0d && sumOfSquares == 0d) {
return 0d;
}
// With the values 1 and 3, count 2, sum 4 and sumOfSquares 10 give spread 20 - 16 = 4. Then 4 / (2
// * 1) = 2 is passed to S. A negative spread is treated as zero.
double spread = count * sumOfSquares - sum * sum;
if (spread < 0d) {
return 0d;
}
double deviation = Hg.FH.Fs.S(spread / ((double)count * (count - 1)), 'F', '9');
if (deviation < 0.001) {
return 0d;
}
if (NO.N(deviation, 'Ƃ', 503)) {
throw new System.ArgumentException("deviation is NaN");
}
return deviation;
}
}
}
