using System;
using System.Collections;
using System.Text;

namespace W
{
    /// <summary>
    /// Immutable multiple precision signed integer.
    /// </summary>
    internal sealed class BigInt
    {
        /// <summary>
        /// Constant for zero.
        /// </summary>
        internal static readonly BigInt Zero = FromLong(0L);

        /// <summary>
        /// Constant for one.
        /// </summary>
        internal static readonly BigInt One = FromLong(1L);

        /// <summary>
        /// Holds the first (twenty) powers of 2^32.
        /// </summary>
        private static readonly double[] powers = new double[20];

        /// <summary>
        /// The sign of this.
        /// </summary>
        private readonly int sign;

        /// <summary>
        /// The magnitude of the number, least significant word first.
        /// </summary>
        private readonly int[] magnitude;

        static BigInt()
        {
            powers[0] = 1.0;
            powers[1] = Math.Pow(2.0, 32.0);
        }

        /// <summary>
        /// Creates an instance from a long.
        /// </summary>
        /// <param name="value">The long.</param>
        /// <returns>The big number instance.</returns>
        public static BigInt FromLong(long value)
        {
            return new BigInt(value);
        }

        /// <summary>
        /// Creates an instance from the given long integer.
        /// </summary>
        /// <param name="value">The long integer.</param>
        private BigInt(long value)
        {
            // sign is always -1, 0 or 1.
            sign = SignOf(value);
            if (sign == 0)
            {
                magnitude = new int[0];
            }
            else
            {
                // For long.MinValue the negation wraps back to long.MinValue. Its bit pattern
                // 0x8000000000000000 still splits into the correct unsigned words 0 and
                // 0x80000000.
                long absolute = value > 0 ? value : -value;
                // The high word is stored only when it is non-zero, so magnitudes stay free of
                // leading zero words.
                int high = (int)(absolute >> 32);
                magnitude = high != 0
                                    ? new[] { (int)(absolute & 4294967295L), high }
                                    : new[] { (int)(absolute & 4294967295L) };
            }
        }

        /// <summary>
        /// Creates an instance from the values.
        /// </summary>
        /// <param name="sign">The sign.</param>
        /// <param name="magnitude">The magnitude.</param>
        internal BigInt(int sign, int[] magnitude)
        {
            this.sign = sign;
            // Magnitudes are kept without leading zero words. Equality, comparison by length,
            // IsLong and ToLong all rely on this. Zero is always the empty array.
            if (magnitude.Length == 0 || magnitude[magnitude.Length - 1] != 0)
            {
                this.magnitude = magnitude;
            }
            else
            {
                // An all-zero array gives -1 here, and Truncate then returns an empty array. The
                // sign passed in is kept unchanged.
                int last = LastNonZeroIndex(magnitude);
                this.magnitude = last == magnitude.Length - 1 ? magnitude : Truncate(magnitude, last);
            }
        }

        /// <summary>
        /// Adds the other number to this one.
        /// </summary>
        /// <param name="other">The other big number.</param>
        /// <returns>This object plus the other one.</returns>
        public BigInt Add(BigInt other)
        {
            int resultSign, comparison;
            if (sign == 0)
            {
                return other;
            }
            if (other.sign == 0)
            {
                return this;
            }
            if (sign == other.sign)
            {
                return new BigInt(sign, AddMagnitudes(magnitude, other.magnitude));
            }
            resultSign = sign;
            comparison = CompareMagnitudes(this, other);
            if (comparison < 0)
            {
                return new BigInt(-resultSign, SubtractMagnitudes(other.magnitude, magnitude));
            }
            else if (comparison > 0)
            {
                return new BigInt(resultSign, SubtractMagnitudes(magnitude, other.magnitude));
            }
            else
            {
                return Zero;
            }
        }

        /// <summary>
        /// Subtracts the other number from this one.
        /// </summary>
        /// <param name="other">The other big number.</param>
        /// <returns>This object minus the other one.</returns>
        public BigInt Subtract(BigInt other)
        {
            int comparison;
            if (sign == 0)
            {
                // 0 - other gives the negation of other, which keeps other's magnitude.
                return other.Negate();
            }
            if (other.sign == 0)
            {
                return this;
            }
            if (sign != other.sign)
            {
                return new BigInt(sign, AddMagnitudes(magnitude, other.magnitude));
            }
            comparison = CompareMagnitudes(this, other);
            if (comparison > 0)
            {
                return new BigInt(sign, SubtractMagnitudes(magnitude, other.magnitude));
            }
            else if (comparison < 0)
            {
                return new BigInt(-sign, SubtractMagnitudes(other.magnitude, magnitude));
            }
            else
            {
                return Zero;
            }
        }

        /// <summary>
        /// Perform an addition of all elements of the arrays and save it in the longest one.
        /// </summary>
        /// <param name="first">The first array.</param>
        /// <param name="second">The second array.</param>
        /// <returns>The sum.</returns>
        private static int[] AddMagnitudes(int[] first, int[] second)
        {
            int carry, j, x, y, sum;
            if (first.Length < second.Length)
            {
                // The longer array always comes first, so the second loop only ever walks the
                // extra words of first.
                return AddMagnitudes(second, first);
            }

            int[] result = new int[first.Length];
            carry = 0;
            for(j = 0; j < second.Length; ++j)
            {
                // Words are treated as unsigned 32-bit values: int overflow wraps, so sum holds
                // the low 32 bits of x + y + carry.
                x = second[j];
                y = first[j];
                sum = x + y + carry;
                result[j] = sum;
                // The carry out of bit 31 is set when both top bits are set, or when either top
                // bit is set and the result's top bit is clear. Example: 0xFFFFFFFF + 1 gives sum
                // 0 with a carry of 1.
                carry = (int)((uint)(x & y | (x | y) & ~sum) >> 31);
            }

            for(j = second.Length; j < first.Length; ++j)
            {
                y = first[j];
                sum = y + carry;
                result[j] = sum;
                // With only one operand left, a carry out can only happen when y had its top bit
                // set and sum lost it, as in 0xFFFFFFFF + 1.
                carry = (int)((uint)(y & ~sum) >> 31);
            }

            // A final carry adds one word, so the result is never more than one word longer than
            // the longer input.
            if (carry != 0)
            {
                int[] extended = new int[result.Length + 1];
                Array.Copy(result, 0, extended, 0, result.Length);
                result = extended;
                result[first.Length] = carry;
            }

            return result;
        }

        /// <summary>
        /// Performs a subtraction of all elements of the arrays.
        /// </summary>
        /// <param name="first">The first array.</param>
        /// <param name="second">The second array.</param>
        /// <returns>The difference.</returns>
        private static int[] SubtractMagnitudes(int[] first, int[] second)
        {
            // Callers always pass the larger magnitude as first, so the final borrow is zero and
            // the result fits in first.Length words. It may have leading zero words, which the
            // BigInt constructor trims.
            int[] result = new int[first.Length];
            int borrow = 0;
            for(int i = 0; i < second.Length; i++)
            {
                int x = first[i];
                int y = second[i];
                int difference = x - y - borrow;
                result[i] = difference;
                // The borrow out of bit 31 is set when x's top bit is clear and y's is set, or
                // when the two top bits are equal and the difference has its top bit set.
                borrow = (int)((uint)(~x & y | ~(x ^ y) & difference) >> 31);
            }

            for(int i = second.Length; i < first.Length; i++)
            {
                int x = first[i];
                int difference = x - borrow;
                result[i] = difference;
                // With only first left, a borrow happens only when x had its top bit clear and the
                // difference has it set, as in 0 - 1 = 0xFFFFFFFF.
                borrow = (int)((uint)(~x & difference) >> 31);
            }

            if (borrow != 0)
            {
                result[first.Length] = borrow;
            }

            return result;
        }

        /// <summary>
        /// Multiplies this number by the other one.
        /// </summary>
        /// <param name="other">The other big number.</param>
        /// <returns>This object times the other one.</returns>
        public BigInt Multiply(BigInt other)
        {
            if (sign == 0 || other.sign == 0)
            {
                return Zero;
            }

            // Schoolbook multiplication on 16-bit digits. Each 16x16 product plus the running
            // values stays within 32 bits when read as unsigned, so no long arithmetic is needed.
            int[] factor = other.magnitude;
            int[] shorts = SplitToShorts(magnitude);
            // Each 16-bit digit of factor adds the shifted shorts row at an offset of 2*i or
            // 2*i+1, and writes one more carry digit after the row. The last row starts at
            // 2*factor.Length-1 and ends at shorts.Length+2*factor.Length-1, so the array is just
            // large enough.
            int[] product = new int[shorts.Length + 2*factor.Length];
            for(int i = 0; i < factor.Length; i++)
            {
                MultiplyAdd(factor[i]&65535, 2*i, shorts, product);
                // The upper 16 bits of the word are shifted as unsigned, so a negative int word
                // gives a non-negative digit.
                MultiplyAdd((int)((uint)(factor[i] & ~65535) >> 16), 2*i + 1, shorts, product);
            }

            return new BigInt(sign*other.sign, JoinShorts(product));
        }

        /// <summary>
        /// Splits each element of the given array into two 16 bit halves.
        /// </summary>
        /// <param name="words">The array to split.</param>
        /// <returns>The split array.</returns>
        private static int[] SplitToShorts(int[] words)
        {
            int[] result = new int[words.Length*2];
            for(int i = 0; i < words.Length; i++)
            {
                result[i*2] = words[i]&65535;
                // Each word becomes two 16-bit digits, least significant first. The unsigned shift
                // keeps the digits non-negative.
                result[(i*2)+1] = (int)((uint)(words[i] & ~65535) >> 16);
            }

            return result;
        }

        /// <summary>
        /// Converts the given array of short's to an array of Int's.
        /// </summary>
        /// <param name="shorts">The array to convert.</param>
        /// <returns>The converted array</returns>
        private static int[] JoinShorts(int[] shorts)
        {
            // This scans down from the top for the last non-zero digit. The shorts array must
            // contain a non-zero digit, which holds here because both factors are non-zero.
            int used = UsedLength(shorts);
            bool even = used%2 == 0;
            // Digits pair up into words, low digit first. An odd count leaves the top digit alone
            // in its own word. Example: 3 used digits give 2 words.
            int[] words = new int[(used+1)/2];
            for(int i = 0;
            i < (even ? words.Length : words.Length - 1);
            i++)
            {
                words[i] = (shorts[i*2+1] << 16) + shorts[i*2];
            }

            if (even == false)
            {
                words[words.Length - 1] = shorts[used - 1];
            }

            return words;
        }

        /// <summary>
        /// Multiplies <paramref name="shorts"/> by a factor and adds the result to <paramref name="result"/>.
        /// </summary>
        /// <param name="factor">The 16 bit factor.</param>
        /// <param name="offset">The start point for added values.</param>
        /// <param name="shorts">The number to multiply.</param>
        /// <param name="result">The number to add to.</param>
        internal static void MultiplyAdd(int factor, int offset, int[] shorts, int[] result)
        {
            int carry = 0;
            for(int i = 0; i < shorts.Length; i++)
            {
                // The sum is at most 0xFFFF*0xFFFF + 0xFFFF + 0xFFFF = 0xFFFFFFFF. It may wrap to
                // a negative int, so the carry is taken with an unsigned shift.
                int value = shorts[i]*factor+result[offset+i]+carry;
                result[offset+i] = value&65535;
                carry = (int)((uint)value >> 16);
            }

            // This stores the carry directly, not adds it. That is correct because later rows only
            // reach this digit after it has been written.
            result[offset+shorts.Length] = carry;
        }

        /// <summary>
        /// Returns the negated number.
        /// </summary>
        /// <returns>The negated number.</returns>
        public BigInt Negate()
        {
            // Negating zero keeps sign 0 and the empty magnitude.
            return new BigInt(-sign, magnitude);
        }

        /// <summary>
        /// Returns the square of this number.
        /// </summary>
        /// <returns>The computed value.</returns>
        public BigInt Square()
        {
            return Multiply(this);
        }

        /// <summary>
        /// Raises this number to the given power.
        /// </summary>
        /// <param name="exponent">The exponent.</param>
        /// <returns>This big number to the power of <paramref name="exponent"/>.</returns>
        public BigInt Pow(int exponent)
        {
            // This is square-and-multiply over the bits of the exponent, lowest bit first.
            // Example: for exponent 5 (binary 101), the result is factor^1 * factor^4.
            BigInt factor = this, result = One;
            int remaining = exponent;
            if (remaining < 0)
            {
                throw new ArithmeticException("Negative exponent");
            }

            if (remaining == 0)
            {
                return One;
            }

            if (remaining == 1)
            {
                return this;
            }

            do
            {
                if ((remaining&1) != 0)
                {
                    result = result.Multiply(factor);
                }

                factor = factor.Square();
                remaining >>= 1;
            }
            while (remaining != 0);
            return result;
        }

        /// <summary>
        /// Returns the sign of this.
        /// </summary>
        /// <returns>The sign.</returns>
        public int Signum()
        {
            return sign;
        }

        /// <summary>
        /// Returns the double value of this.
        /// </summary>
        /// <returns>The double value.</returns>
        public double ToDouble()
        {
            double result = 0;
            double word;
            if (sign == 0)
            {
                return 0;
            }
            // Only the top three words are used. Lower words are below double precision once three
            // words are present. Each word's weight is (2^32)^i.
            for(int i = Math.Max(0, magnitude.Length - 3);
            i < magnitude.Length;
            i++)
            {
                // Words are stored as unsigned, so a negative int is moved up by 2^32 to get its
                // unsigned value.
                if ((word = magnitude[i]) < 0)
                {
                    word += powers[1];
                }

                double part = word*PowerOf2To32(i);
                result += part;
            }

            return sign*result;
        }

        /// <summary>
        /// Returns (2^32) to the power of <paramref name="exponent"/>.
        /// </summary>
        /// <param name="exponent">The exponent.</param>
        /// <returns>The value.</returns>
        private static double PowerOf2To32(int exponent)
        {
            // powers is filled lazily. A zero entry means it has not been computed yet. Exponents
            // past the table are computed directly each time.
            if (exponent < powers.Length && powers[exponent] != 0.0)
            {
                return powers[exponent];
            }

            if (exponent >= powers.Length)
            {
                return Math.Pow(powers[1], exponent);
            }

            // When the previous power is cached, one multiplication gives the next one. Otherwise
            // the power is computed directly.
            if (powers[exponent - 1] != 0)
            {
                double next = powers[exponent - 1]*powers[1];
                powers[exponent] = next;
                return next;
            }

            double computed = Math.Pow(powers[1], exponent);
            powers[exponent] = computed;
            return computed;
        }

        /// <summary>
        /// Returns the long value of this.
        /// </summary>
        /// <returns>The long value.</returns>
        public long ToLong()
        {
            // Only the lowest two words are read. The result matches the number only when IsLong()
            // is true. For larger values the upper words are dropped.
            switch (magnitude.Length)
            {
            case 0:
                return 0;
            case 1:
                return sign*ToUnsigned(magnitude[0]);
            default:
                // If magnitude[1] has its top bit set, the shift overflows into the sign of the
                // long. IsLong rules this case out.
                return sign*((((long)magnitude[1])<<32)+ToUnsigned(magnitude[0]));
            }
        }

        /// <summary>
        /// Returns the unsigned int value of the given value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The computed value.</returns>
        private static long ToUnsigned(int value)
        {
            // The mask reads the int's bit pattern as an unsigned 32-bit value in the range 0 to
            // 4294967295.
            return 4294967295u&value;
        }

        /// <summary>
        /// Returns the hexadecimal representation.
        /// </summary>
        /// <returns>The hexadecimal representation.</returns>
        public override String ToString()
        {
            return ToHexString();
        }

        /// <summary>
        /// Returns the hexadecimal representation.
        /// </summary>
        /// <returns>The hexadecimal representation.</returns>
        internal String ToHexString()
        {
            if (sign == 0)
            {
                return "0";
            }

            StringBuilder digits = new StringBuilder(magnitude.Length*11);
            // Digits are collected lowest first, so the result is reversed at the end. Every lower
            // word gives exactly 8 digits, which keeps its inner zeros. The top word stops at its
            // highest non-zero digit, so there are no leading zeros.
            for(int i = 0; i < magnitude.Length - 1; i++)
            {
                int word = magnitude[i];
                for(int j = 0; j < 8; j++)
                {
                    digits.Append(HexDigit(word&15));
                    word = (int)((uint)word >> 4);
                }
            }

            for(int word = magnitude[magnitude.Length - 1]; word != 0; word = (int)((uint)word >> 4))
            {
                digits.Append(HexDigit(word&15));
            }

            // The minus sign is appended last so that it comes first after the reversal.
            if (sign < 0)
            {
                digits.Append('-');
            }

            char[] chars = digits.ToString().ToCharArray();
            StringBuilder result = new StringBuilder();
            for(int i = chars.Length - 1; i >= 0; --i)
            {
                char c = chars[i];
                result.Append(c);
            }

            return result.ToString();
        }

        /// <summary>
        /// Returns a hex digit.
        /// </summary>
        /// <param name="digit">The digit.</param>
        /// <returns>The char.</returns>
        private static string HexDigit(int digit)
        {
            if (digit < 10)
            {
                return digit.ToString();
            }
            switch (digit)
            {
            case 14: return "e";
            case 10: return "a";
            case 15: return "f";
            case 12: return "c";
            case 11: return "b";
            case 13: return "d";
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Compares this number with the given one.
        /// </summary>
        /// <param name="o">The other number.</param>
        /// <returns>The comparison result.</returns>
        public int CompareTo(Object o)
        {
            return CompareTo((BigInt)o);
        }

        /// <summary>
        /// Compares this number with the given one.
        /// </summary>
        /// <param name="other">The other number.</param>
        /// <returns>The comparison result.</returns>
        public int CompareTo(BigInt other)
        {
            // Numbers with different signs are ordered by their sign alone.
            int signComparison = Kd.y(sign, other.sign);
            if (signComparison != 0)
            {
                return signComparison;
            }
            if (sign == 0)
            {
                return 0;
            }

            // A larger magnitude means a smaller value when both numbers are negative, so the
            // magnitude comparison is multiplied by the sign.
            return sign * CompareMagnitudes(this, other);
        }

        /// <summary>
        /// Compares the magnitudes of both numbers.
        /// </summary>
        /// <param name="first">The first number.</param>
        /// <param name="second">The second number.</param>
        /// <returns>The comparison result.</returns>
        private static int CompareMagnitudes(BigInt first, BigInt second)
        {
            // Trimmed magnitudes let the word count decide first. This holds only because there
            // are never leading zero words.
            int lengthComparison = Kd.y(first.magnitude.Length, second.magnitude.Length);
            if (lengthComparison != 0)
            {
                return lengthComparison;
            }
            for(int i = first.magnitude.Length - 1; i >= 0; i--)
            {
                int wordComparison = CompareUnsigned(first.magnitude[i], second.magnitude[i]);
                if (wordComparison != 0)
                {
                    return wordComparison;
                }
            }

            return 0;
        }

        /// <summary>
        /// Compares two ints as unsigned values.
        /// </summary>
        /// <param name="first">The first value.</param>
        /// <param name="second">The second value.</param>
        /// <returns>The comparison result.</returns>
        private static int CompareUnsigned(int first, int second)
        {
            // A negative int has its top bit set, so as an unsigned value it is larger than any
            // non-negative int.
            if (first < 0 && second >= 0)
            {
                return 1;
            }

            if (first >= 0 && second < 0)
            {
                return -1;
            }

            return Kd.y(first, second);
        }

        /// <summary>
        /// Tests if this holds a long value.
        /// </summary>
        /// <returns>The test status.</returns>
        internal bool IsLong()
        {
            // This is true when the magnitude fits in 63 bits. -2^63 is excluded, though it fits
            // in a long.
            return magnitude.Length < 2 || magnitude.Length == 2
                                                        && (magnitude[1] & int.MinValue) == 0;
        }

        /// <summary>
        /// Tests whether the given object is an equal number.
        /// </summary>
        /// <param name="o">The other object.</param>
        /// <returns>The test status.</returns>
        public override bool Equals(Object o)
        {
            if (this == o)
            {
                return true;
            }

            if (o == null)
            {
                return false;
            }
            if (GetType() == o.GetType())
            {
                BigInt other = (BigInt)o;
                if (sign == other.sign)
                {
                    if (magnitude.Length == other.magnitude.Length)
                    {
                        // This is reached only with equal sign and equal length, and compares the
                        // words themselves.
                        return iK.d(this.magnitude, other.magnitude);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the hash code.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            int hash = 0;
            for(int i = 0; i < magnitude.Length; i++)
            {
                hash = 31*hash+magnitude[i];
            }

            // Zero always hashes to 0. Negation flips the sign of the hash, which keeps it
            // consistent with Equals.
            return sign*hash;
        }

        /// <summary>
        /// Returns the magnitude of this.
        /// </summary>
        /// <returns>The magnitude.</returns>
        internal int[] GetMagnitude()
        {
            return magnitude;
        }

        /// <summary>
        /// Returns the sign to the given long value.
        /// </summary>
        /// <param name="value">The long value.</param>
        /// <returns>The sign.</returns>
        internal static int SignOf(long value)
        {
            return value != 0 ? value < 0 ? -1 : 1 : 0;
        }

        /// <summary>
        /// Returns the length of the array without trailing zeros.
        /// </summary>
        /// <param name="values">The array to test.</param>
        /// <returns>Return the size.</returns>
        private static int UsedLength(int[] values)
        {
            // An all-zero array would make this loop read index -1 and throw.
            int length;
            for(length = values.Length;
            values[length - 1] == 0;
            length--)
            {
            }

            return length;
        }

        /// <summary>
        /// Returns the last index of not zero values of the given array.
        /// </summary>
        /// <param name="values">The array.</param>
        /// <returns>The index.</returns>
        private static int LastNonZeroIndex(int[] values)
        {
            for(int index = values.Length - 1; index >= 0; index--)
            {
                if (values[index] != 0)
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Extracts the values of the array up to the given index.
        /// </summary>
        /// <param name="values">The source array.</param>
        /// <param name="lastIndex">The last index to keep.</param>
        /// <returns>The first numbers.</returns>
        private static int[] Truncate(int[] values, int lastIndex)
        {
            int[] result = new int[lastIndex + 1];
            Array.Copy(values, 0, result, 0, result.Length);
            return result;
        }
    };

    /// <summary>
    /// Represents a point in homogeneous coordinates.
    /// </summary>
    internal sealed class HomogeneousPoint
    {
        /// <summary>
        /// The x coordinate.
        /// </summary>
        private readonly Kcp x;

        /// <summary>
        /// The y coordinate.
        /// </summary>
        private readonly Kcp y;

        /// <summary>
        /// The weight.
        /// </summary>
        private readonly Kcp w;

        /// <summary>
        /// The cached double value of x.
        /// </summary>
        private readonly double xValue;

        /// <summary>
        /// The cached double value of y.
        /// </summary>
        private readonly double yValue;

        /// <summary>
        /// The cached double value of w.
        /// </summary>
        private readonly double wValue;

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="w">The weight.</param>
        public HomogeneousPoint(Kcp x, Kcp y, Kcp w)
        {
            // A non-positive weight is replaced by negating all three coordinates, so the weight
            // kept is never negative. This does not change the point. A zero weight is negated as
            // well.
            if (w.XD() <= 0)
            {
                this.x = x.XU();
                this.y = y.XU();
                this.w = w.XU();
            }
            else
            {
                this.x = x;
                this.y = y;
                this.w = w;
            }

            // The double values are computed once, because the coordinates are immutable.
            xValue = this.x.Xf();
            yValue = this.y.Xf();
            wValue = this.w.Xf();
        }

        /// <summary>
        /// Returns the x coordinate.
        /// </summary>
        public Kcp X
        {
            get
            {
                return x;
            }
        }

        /// <summary>
        /// Returns the y coordinate.
        /// </summary>
        public Kcp Y
        {
            get
            {
                return y;
            }
        }

        /// <summary>
        /// Returns the weight.
        /// </summary>
        public Kcp W
        {
            get
            {
                return w;
            }
        }

        /// <summary>
        /// Returns the cached double value of x.
        /// </summary>
        public double XValue
        {
            get
            {
                return xValue;
            }
        }

        /// <summary>
        /// Returns the cached double value of y.
        /// </summary>
        public double YValue
        {
            get
            {
                return yValue;
            }
        }

        /// <summary>
        /// Returns the cached double value of w.
        /// </summary>
        public double WValue
        {
            get
            {
                return wValue;
            }
        }

        /// <summary>
        /// Tests whether the given object denotes the same point.
        /// </summary>
        /// <param name="o">The other object.</param>
        /// <returns>The test status.</returns>
        public sealed override bool Equals(Object o)
        {
            if (this == o)
            {
                return true;
            }

            if (o is HomogeneousPoint)
            {
                HomogeneousPoint other = (HomogeneousPoint) o;
                // The points are compared by cross-multiplying, x1*w2 == x2*w1 and likewise for y.
                // This holds for any scaling of the coordinates, so (1,2,1) equals (2,4,2).
                return x.Ea(other.W).EG(other.X.Ea(w)) == 0
                               && y.Ea(other.W).EG(other.Y.Ea(w)) == 0;
            }

            return false;
        }

        /// <summary>
        /// Returns the hash code.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // This hashes only the signs of x and y, which do not depend on the scale since w is
            // positive, so points that Equals treats as equal get the same hash.
            int hash = x.XD();
            hash = 31*hash+y.XD();
            return hash;
        }

        /// <summary>
        /// Returns a text showing the coordinates.
        /// </summary>
        /// <returns>The text.</returns>
        public override String ToString()
        {
            return new StringBuilder().Append("X: ").Append(x)
                                        .Append(" Y: ").Append(y)
                                        .Append(" W: ").Append(w).ToString();
        }
    };

    /// <summary>
    /// Represents a line segment between two points.
    /// </summary>
    internal sealed class Segment
    {
        /// <summary>
        /// The geometric predicates used for comparisons.
        /// </summary>
        private readonly Kcc geometry;

        /// <summary>
        /// The source point.
        /// </summary>
        private readonly HomogeneousPoint source;

        /// <summary>
        /// The target point.
        /// </summary>
        private readonly HomogeneousPoint target;

        /// <summary>
        /// The smaller end point.
        /// </summary>
        private readonly HomogeneousPoint lower;

        /// <summary>
        /// The larger end point.
        /// </summary>
        private readonly HomogeneousPoint upper;

        /// <summary>
        /// The x distance.
        /// </summary>
        private readonly Kcp deltaX;

        /// <summary>
        /// The y distance.
        /// </summary>
        private readonly Kcp deltaY;

        /// <summary>
        /// Creates an instance of the class.
        /// </summary>
        /// <param name="source">The source point.</param>
        /// <param name="target">The target point.</param>
        /// <param name="geometry">The geometric predicates.</param>
        public Segment(HomogeneousPoint source, HomogeneousPoint target, Kcc geometry)
        {
            this.source = source;
            this.target = target;
            // deltaX = tx*sw - sx*tw. This is the x difference scaled by sw*tw, and it keeps the
            // arithmetic exact without division. Example: s=(1,0,1), t=(3,0,1) gives deltaX 2.
            deltaX = this.target.X.Ea(this.source.W).ER(this.source.X.Ea(this.target.W));
            deltaY = this.target.Y.Ea(this.source.W).ER(this.source.Y.Ea(this.target.W));
            this.geometry = geometry;
            // lower and upper order the end points by the geometry's point comparer. Contains uses
            // them for its range test.
            if (this.geometry.at().Compare(this.source, this.target) < 0)
            {
                lower = this.source;
                upper = this.target;
            }
            else
            {
                lower = this.target;
                upper = this.source;
            }
        }

        /// <summary>
        /// Returns the source point.
        /// </summary>
        public HomogeneousPoint Source
        {
            get
            {
                return source;
            }
        }

        /// <summary>
        /// Returns the target point.
        /// </summary>
        public HomogeneousPoint Target
        {
            get
            {
                return target;
            }
        }

        /// <summary>
        /// Returns the x distance.
        /// </summary>
        public Kcp DeltaX
        {
            get
            {
                return deltaX;
            }
        }

        /// <summary>
        /// Returns the y distance.
        /// </summary>
        public Kcp DeltaY
        {
            get
            {
                return deltaY;
            }
        }

        /// <summary>
        /// Tests if both distances are zero.
        /// </summary>
        public bool IsDegenerate
        {
            get
            {
                return deltaX.XD() == 0 && deltaY.XD() == 0;
            }
        }

        /// <summary>
        /// Returns whether the segment contains the given point.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <returns>The test status.</returns>
        public bool Contains(HomogeneousPoint point)
        {
            if (IsDegenerate)
            {
                return Ke.v<object, object>(source, point, 504, 471);
            }
            else
            {
                HomogeneousPoint s = Source;
                HomogeneousPoint t = Target;
                // The point is on the segment only if it is collinear with s and t and lies
                // between lower and upper in the comparer's order.
                if (geometry.pV(s, t, point) == 0)
                {
                    IComparer comparer = geometry.at();
                    return comparer.Compare(lower, point) <= 0 && comparer.Compare(point, upper) <= 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns whether the segment crosses <paramref name="other"/>.
        /// </summary>
        /// <param name="other">The other segment.</param>
        /// <returns>The test status.</returns>
        public bool Intersects(Segment other)
        {
            int d, d2, i, i2;
            // A degenerate segment is a single point, so the test becomes whether the other
            // segment contains it.
            if (IsDegenerate)
            {
                return other.Contains(source);
            }

            if (other.IsDegenerate)
            {
                return Contains(other.Source);
            }
            // d and d2 give the side of this segment's line that each end of other lies on. i and
            // i2 give the side of other's line that each end of this segment lies on.
            d = geometry.XO(this, other.Source);
            d2 = geometry.XO(this, other.Target);
            i = geometry.XO(other, Source);
            i2 = geometry.XO(other, Target);
            // When both ends of other lie on this line, the segments are collinear. They meet only
            // if one contains an end point of the other.
            if (d == 0 && d2 == 0)
            {
                if (other.Contains(Source))
                {
                    return true;
                }

                if (other.Contains(Target))
                {
                    return true;
                }

                if (Contains(other.Source))
                {
                    return true;
                }

                return Contains(other.Target);
            }

            // Both ends of other on the same side of this line means the segments cannot cross.
            if (d == d2)
            {
                return false;
            }

            // The segments cross when each one's end points lie on different sides of, or on, the
            // other's line.
            return !(i == i2);
        }

        /// <summary>
        /// Returns the common point of both segments or <code>null</code>.
        /// </summary>
        /// <param name="other">The other segment.</param>
        /// <returns>The computed point.</returns>
        public HomogeneousPoint Intersection(Segment other)
        {
            HomogeneousPoint s = source, t = target, p = other.Source, q = other.Target;
            if (IsDegenerate)
            {
                return other.Contains(s) ? s : null;
            }

            if (other.IsDegenerate)
            {
                return Contains(p) ? p : null;
            }

            int d = geometry.XO(this, other.Source);
            int d2 = geometry.XO(this, other.Target);
            int i = geometry.XO(other, Source);
            int i2 = geometry.XO(other, Target);
            // For overlapping collinear segments there is no single crossing point, so an end
            // point found inside the other segment is returned.
            if (d == 0 && d2 == 0)
            {
                if (other.Contains(s))
                {
                    return s;
                }

                if (other.Contains(t))
                {
                    return t;
                }

                if (Contains(p))
                {
                    return p;
                }

                if (Contains(q))
                {
                    return q;
                }

                return null;
            }

            // If either segment lies wholly on one side of the other's line, there is no crossing.
            // Otherwise the two lines meet at a point within both segments.
            if (d == d2 || i == i2)
            {
                return null;
            }

            return LineIntersection(other);
        }

        /// <summary>
        /// Returns the intersection point of the lines through both segments or <code>null</code> if they are parallel.
        /// </summary>
        /// <param name="other">The other segment.</param>
        /// <returns>The intersection point.</returns>
        public HomogeneousPoint LineIntersection(Segment other)
        {
            HomogeneousPoint s = source, t = target, p = other.Source, q = other.Target;
            // mu is the cross product of the two directions and becomes the weight of the result.
            // It is zero exactly when the lines are parallel.
            Kcp mu = deltaY.Ea(other.DeltaX).ER(other.DeltaY.Ea(deltaX));
            if (mu.XD() == 0)
            {
                return null;
            }

            // da and ds are the cross products of each segment's end points. Each line is given by
            // its direction and this value.
            Kcp da = t.X.Ea(s.Y).ER(s.X.Ea(t.Y)), ds = q.X.Ea(p.Y).
                                                            ER(p.X.Ea(q.Y));
            // This is the exact intersection of the lines by Cramer's rule, kept as (sx, sy, mu)
            // without division. The HomogeneousPoint constructor makes the weight non-negative.
            Kcp sx = ds.Ea(deltaX).ER(da.Ea(other.DeltaX)), sy = ds.Ea(deltaY).ER(da.Ea(other.DeltaY));
            return new HomogeneousPoint(sx, sy, mu);
        }

        /// <summary>
        /// Tests whether the given object is a segment with the same end points.
        /// </summary>
        /// <param name="o">The other object.</param>
        /// <returns>The test status.</returns>
        public override bool Equals(Object o)
        {
            if (this == o)
            {
                return true;
            }

            if (o is Segment)
            {
                Segment other = (Segment) o;
                // Segments are equal only with the same source and the same target. Reversed
                // segments are not equal.
                return Ke.v<object, object>(other.Source, source, 939, 900)
                                        && Ke.v<object, object>(other.Target, target, 179, 156);
            }

            return false;
        }

        /// <summary>
        /// Returns the hash code.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            return 31*source.GetHashCode()+target.GetHashCode();
        }

        /// <summary>
        /// Returns a text showing the end points.
        /// </summary>
        /// <returns>The text.</returns>
        public override String ToString()
        {
            return new StringBuilder().Append("[S: ")
                                        .Append(source).Append(" - T:")
                                        .Append(target).Append(']').ToString();
        }
    }
}
