/*
 * Represents signed integers of any size as a sign (-1, 0 or 1) plus a little-endian array of
 * 32-bit words with no zero word at the top, so zero has an empty array. Addition and subtraction
 * compare signs and magnitudes to choose between adding magnitudes and subtracting the smaller
 * from the larger. Every such result passes through the (sign, words) constructor, which strips
 * zero top words. Multiplication splits words into 16-bit digits, adds partial products digit by
 * digit and packs them back into words. A static cache of doubles backs the conversion to double,
 * and the value can also be read as a long or a hex string.
 */
namespace p
{
    using System;
    using System.Text;

    /// <summary>
    /// Immutable arbitrary-precision integers.
    /// </summary>
    internal sealed class GWO
    {
        /// <summary>
        /// Holds -1, 0 or 1. It is derived from the value for longs and taken as given by the
        /// (sign, words) constructor.
        /// </summary>
        private readonly int sign;

        /**
         * The magnitude of this big integer.  This array is in little-endian
         * order: the {@code i}th element of T.{@code mag} has the value
         * {@code 2**(32*i) * T.mag[i]}.  Zero must be represented by the empty
         * array, rather than by a reference to {@code ZERO}.
         */
        private readonly int[] magnitude;

        /// <summary>
        /// Shared zero and one instances, which L, bK and bK(int) return directly instead of
        /// building new objects.
        /// </summary>
        internal static readonly GWO bzy = GWO.G(0);
        internal static readonly GWO Y = GWO.G(1);
        #region pool
        /// <summary>
        /// Cache used by PowerOfBase. Entry n is set from entry n-1 times powers[1], or from
        /// Wc.dL.X when entry n-1 is empty. A 0 entry means not yet filled, and being static it is
        /// shared by all instances.
        /// </summary>
        private readonly static double[]       powers     = new double[20];

        /// <summary>
        /// Seeds entries 0 and 1 only; every other entry starts at 0 and is filled on demand.
        /// </summary>
        static GWO()
        {
            powers[0] = 1;
            powers[1] = Wc.dL.X(2, 32, 'Ē', 363);
        }
        #endregion

        #region construction
        /// <summary>
        /// Always builds a new instance, so G(0) is a zero distinct by reference from bzy, though
        /// Equals treats them alike.
        /// </summary>
        public static GWO G(long a)
        {
            return new GWO(a);
        }

        internal static int w(long value)
        {
            if (value == 0L)
                return 0;
            if (value < 0L)
                return -1;
            return 1;
        }

        /// <summary>
        /// Splits the absolute value into a low word and, only when nonzero, a high word. For
        /// example 0x1_0000_0005 gives magnitude {5, 1} while 7 gives {7}, so no zero top word
        /// appears.
        /// </summary>
        private GWO(long value)
        {
            this.sign = w(value);
            if (this.sign == 0)
            {
                this.magnitude = new int[0];
            }
            else
            {
                if (value < 0)
                {
                    value = -value;
                }

                int highWord = (int)(value >> 32);
                if (highWord == 0)
                {
                    this.magnitude = new int[] { (int)value };
                }
                else
                {
                    this.magnitude = new int[] { (int)value, highWord };
                }
            }
        }

        /// <summary>
        /// Keeps value by reference unless its top word is zero. In that case LastNonZeroIndex
        /// finds the highest nonzero word and Truncate copies up to it: {7, 0, 0} becomes {7}, and
        /// an all-zero array gives index -1 and so an empty array. The sign is stored as given and
        /// not checked against the stripped words.
        /// </summary>
        internal GWO(int sign, int[] value)
        {
            this.sign = sign;

            int numberMagnitudeBytes = value.Length * 4;
            if (numberMagnitudeBytes == 0)
            {
                this.magnitude = value;
                return;
            }
            else if (value[value.Length - 1] == 0)
            {
                int leadingZeroBytes = LastNonZeroIndex(value);

                // Check if leading zero bytes exist
                if (leadingZeroBytes == value.Length - 1)
                {
                    this.magnitude = value;
                }
                else
                {
                    // We need to strip the leading zeros
                    this.magnitude = Truncate(value, leadingZeroBytes);
                }
            }
            else
            {
                this.magnitude = value;
            }
        }
        #endregion

        #region operations

        #region operation with another bigint
        /// <summary>
        /// Adds val. A zero operand returns the other object itself. With equal signs the
        /// magnitudes add under that sign. Otherwise the smaller magnitude is subtracted from the
        /// larger, which lends its sign: 5 + (-8) gives relation &lt; 0 and -(8 - 5) = -3. Equal
        /// magnitudes give bzy.
        /// </summary>
        public GWO L(GWO val)
        {
            if (this.sign == 0)
                return val;
            if (val.sign == 0)
                return this;

            if (this.sign == val.sign)
                return new GWO(sign, AddMagnitudes(magnitude, val.magnitude));

            // the signs differ
            int relation = CompareMagnitudes(this, val);

            if (relation < 0)
                return new GWO(-sign, SubtractMagnitudes(val.magnitude, magnitude));
            if (relation > 0)
                return new GWO(sign, SubtractMagnitudes(magnitude, val.magnitude));

            return bzy;
        }

        /// <summary>
        /// Subtracts val from this. A zero this returns val negated. Differing signs add the
        /// magnitudes under this sign, so 3 - (-4) = 7. With equal signs, 3 - 7 gives term &lt; 0,
        /// so the sign flips and 7 - 3 = 4 yields -4.
        /// </summary>
        public GWO bK(GWO val)
        {
            if (this.sign == 0)
                return val.B();
            if (val.sign == 0)
                return this;

            if (this.sign != val.sign)
                return new GWO(sign, AddMagnitudes(magnitude, val.magnitude));

            // both this and val have the same sign
            int term = CompareMagnitudes(this, val);

            if (term > 0)
                return new GWO(sign, SubtractMagnitudes(magnitude, val.magnitude));
            if (term < 0)
                return new GWO(-sign, SubtractMagnitudes(val.magnitude, magnitude));

            return bzy;
        }

        /// <summary>
        /// Adds magnitudes as unsigned words. The swap makes a the longer array, so the first loop
        /// covers shared words and the second only carries through a's extra words. A final carry
        /// grows the result by one word: {0xFFFFFFFF} + {1} gives {0, 1}.
        /// </summary>
        private static int[] AddMagnitudes(int[] a, int[] b)
        {
            if (a.Length < b.Length)
                return AddMagnitudes(b, a);
            int[] result = new int[a.Length];

            int carry = 0;
            for (int i = 0; i < b.Length; i++)
            {
                int sum = a[i] + b[i] + carry;

                result[i] = sum;

                // A carry leaves bit 31 when both top bits are set, or when either is set and the
                // sum's top bit is clear. The unsigned shift turns that bit into 0 or 1.
                carry = (int)((uint)(
                    ((a[i] &
                    b[i]) |

                    // if any bits are set they shud b checked since if these bits
                    // get nulled by sum we will loose the carry
                    ((a[i] | b[i]) & ~sum))) >> 31);
            }

            for (int i = b.Length; i < a.Length; i++)
            {
                int sum = a[i] + carry;
                result[i] = sum;
                // With only the carry added, a carry continues only when a is 0xFFFFFFFF and wraps
                // to 0.
                carry = (int)((uint)((a[i]) & ~sum) >> 31);
            }

            if (carry != 0)
            {
                int[] temp_number = new int[result.Length + 1];
                Array.Copy(result, 0, temp_number, 0, result.Length);
                result = temp_number;

                result[a.Length] = carry;
            }

            return result;
        }

        /// <summary>
        /// Subtracts b from a as unsigned words and requires a's magnitude to be at least b's; L
        /// and bK order the arguments with CompareMagnitudes first. The result keeps a's length, so
        /// zero top words remain until the constructor strips them: {0, 1} - {1} gives {0xFFFFFFFF,
        /// 0}, then {0xFFFFFFFF}.
        /// </summary>
        private static int[] SubtractMagnitudes(int[] a, int[] b)
        {
            int[] result = new int[a.Length];

            int carry = 0;
            int i = 0;
            while (i != b.Length)
            {
                int sum = a[i] - b[i] - carry;
                result[i] = sum;
                // A borrow leaves bit 31 when a's top bit is clear and b's is set, or when the top
                // bits match and the difference's is set. In {0, 1} - {1}, 0 - 1 = 0xFFFFFFFF
                // borrows by the second case.
                carry = (int)((uint)((~a[i] &
                            b[i]) |

                       // if any bits are set they shud b checked since if these bits
                       // get nulled by sum we will loose the carry
                       (~(a[i] ^ b[i]) & sum)) >> 31);
                i++;
            }

            for (i = b.Length; i < a.Length; i++)
            {
                int sum = a[i] - carry;
                result[i] = sum;
                // Only the borrow is subtracted here, so it continues only when a is 0.
                carry = (int)((uint)(~a[i] & sum) >> 31);
            }

            if (carry != 0)
            {
                // should not happen here maybe in rare cases
                result[a.Length] = carry;
            }

            return result;
        }

        /// <summary>
        /// Schoolbook multiplication in base 2^16. This is split into 16-bit digits, and each half
        /// of each word of val adds one row into product at digit offset 2i (low half) or 2i+1
        /// (high half). Pack then joins the digits into words, and the sign is the product of both
        /// signs. The early zero return also keeps Pack from meeting an all-zero product.
        /// </summary>
        public GWO bS(GWO val)
        {
            if (this.sign == 0 || val.sign == 0)
                return bzy;

            int[] multiplyee = val.magnitude;
            int[] multiplicand = SplitHalfWords(this.magnitude);
            // Sized so the last row, at offset 2*multiplyee.Length - 1, can store its final carry
            // at that offset plus multiplicand.Length.
            int[] product = new int[multiplicand.Length + (2 * multiplyee.Length)];

            for (int i = 0; i < multiplyee.Length; i++)
            {
                F(multiplyee[i] & 0XFFFF, 2 * i, multiplicand, product);
                // The unsigned shift keeps the high half in 0..0xFFFF even when bit 31 is set.
                F((int)((uint)(multiplyee[i] & unchecked((int)0XFFFF0000)) >> 16), 2 * i + 1, multiplicand, product);
            }

            return new GWO(sign * val.sign, Pack(product));
        }

        /// <summary>
        /// Splits each word into its low then high 16-bit half, so {0x00020001} becomes {1, 2}.
        /// </summary>
        private static int[] SplitHalfWords(int[] number)
        {
            int[] result = new int[number.Length * 2];

            for (int i = 0; i < number.Length; i++)
            {
                result[2 * i] = (number[i] & 0XFFFF);
                result[2 * i + 1] = (int)((uint)(number[i] & unchecked((int)0XFFFF0000)) >> 16);
            }

            return result;
        }

        /// <summary>
        /// Joins 16-bit digits into words, ignoring zero digits at the top. An odd count leaves the
        /// lone last digit as the top word: {1, 2, 3} gives {0x00020001, 3}, and {1, 2, 0, 0} gives
        /// {0x00020001}.
        /// </summary>
        private static int[] Pack(int[] a)
        {
            int numberOfDigits = CountDigits(a);

            Boolean even = numberOfDigits % 2 == 0;
            int[] newArray = new int[(numberOfDigits + 1) / 2];

            int sizeOfNewArray;
            if (even)
            {
                sizeOfNewArray = newArray.Length;
            }
            else
            {
                // if pad digit non significant, discard
                sizeOfNewArray = newArray.Length - 1;
            }

            for (int i = 0; i < sizeOfNewArray; i++)
            {
                int arrayIndex = i * 2;
                newArray[i] = (a[arrayIndex + 1] << 16) + a[arrayIndex];
            }

            if (!even)
            {
                // if pad digit significant, deal
                newArray[newArray.Length - 1] = a[numberOfDigits - 1];
            }

            return newArray;
        }

        /// <summary>
        /// Multiplies digits c by the single digit a and adds the row into d from index b, keeping
        /// 16 bits per slot. The largest sum, 0xFFFF * 0xFFFF + 0xFFFF + 0xFFFF = 0xFFFFFFFF, fits
        /// in 32 bits. It wraps to a negative int, but the mask and unsigned shift read it as
        /// unsigned. Because bS adds rows at increasing offsets, d[b + c.Length] is still unwritten
        /// when the carry is stored there.
        /// </summary>
        internal static void F(int a, int b, int[] c, int[] d)
        {
            int carry = 0;
            for (int i = 0; i < c.Length; i++)
            {
                int value = (c[i] * a) + d[b + i] + carry;
                d[b + i] = value & 0XFFFF;
                carry = (int)((uint)value >> 16);
            }
            d[b + c.Length] = carry;

            return;
        }

        #endregion operation with another bigint

        #region unary operations
        /// <summary>
        /// Reuses this magnitude array; negating zero stays zero.
        /// </summary>
        public GWO B()
        {
            return new GWO(-sign, magnitude);
        }

        public GWO E()
        {
            return this.bS(this);
        }
        #endregion unary operations

        /// <summary>
        /// Scans k's bits from the lowest: a set bit multiplies y by x, and x is squared between
        /// bits. For k = 5 (binary 101), y = x, x goes to x^2 then x^4, and y = x * x^4 = x^5.
        /// Breaking before the square skips one that would go unused.
        /// </summary>
        public GWO bK(int k)
        {
            if (k < 0)
                throw new System.ArithmeticException("Negative exponent");
            if (k == 0)
                return GWO.Y;
            if (k == 1)
                return this;

            // Perform square-and-multiply exponentiation.
            var x = this;
            GWO y = GWO.Y;
            for (; ; )
            {
                if ((k & 1) != 0)
                    y = y.bS(x);

                k >>= 1;

                if (k == 0)
                    break;

                x = x.E();
            }

            return y;
        }
        #endregion operations

        public int t()
        {
            return sign;
        }

        /// <summary>
        /// Sums each word from the index Xd.F returns upward, times PowerOfBase of its index. A
        /// negative int has powers[1] added so the word counts as unsigned.
        /// </summary>
        public double v()
        {
            if (sign == 0)
                return 0L;
            double value = 0.0d;

            int i = Xd.F(0, magnitude.Length - 3, 'Ⱦ', 'Ȝ');

            while (i < magnitude.Length)
            {
                var leftshift = magnitude[i];
                double tempval;

                if (leftshift >= 0)
                {
                    tempval = (double)leftshift;
                }
                else
                {
                    tempval = ((double)leftshift) + powers[1];
                }

                value = value + (tempval * PowerOfBase(i));
                i++;
            }

            if (sign >= 0)
                return value;

            return -value;
        }

        /// <summary>
        /// Returns a cached entry when set, and for n past the cache calls Wc.dL.X each time
        /// without storing. Otherwise it fills entry n from entry n-1 times powers[1], or from
        /// Wc.dL.X when n-1 is empty. With only 0 and 1 seeded, a first request for n = 5 takes the
        /// Wc.dL.X path.
        /// </summary>
        private static double PowerOfBase(int n)
        {
            if (n < powers.Length)
            {
                if (powers[n] != 0L)
                    return powers[n];
            }
            else
                return Wc.dL.X(powers[1], n, 'ʙ', 736);

            if (powers[n - 1] != 0)
            {
                double result = powers[n - 1] * powers[1];
                powers[n] = result;
                return result;
            }
            else
            {
                double result = Wc.dL.X(powers[1], n, 'ɵ', 524);
                powers[n] = result;
                return result;
            }
        }

        /// <summary>
        /// Reads only words 0 and 1, the low one as unsigned; the result equals the value when I()
        /// holds.
        /// </summary>
        public long P()
        {
            switch (magnitude.Length)
            {
            case 1:
                return sign * GWO.ToUnsigned(magnitude[0]);
            case 0:
                return 0L;
            default:
                return sign * (((long)magnitude[1] << 32) + GWO.ToUnsigned(magnitude[0]));
            }
        }

        /// <summary>
        /// Widens without sign extension, so -1 becomes 0xFFFFFFFF.
        /// </summary>
        private static long ToUnsigned(int intValue)
        {
            return 0L | ((uint)intValue);
        }

        public override string ToString()
        {
            return R();
        }

        /// <summary>
        /// Builds lowercase hex lowest digit first: eight digits per lower word so inner zeros
        /// survive, then the top word without leading zeros, then '-'. Reversing the buffer gives
        /// the result, so sign -1 with {1, 2} builds "100000002-" and returns "-200000001".
        /// </summary>
        internal string R()
        {
            if (sign == 0)
                return "0";

            int numMagnitudeBytes = magnitude.Length * 4;
            StringBuilder buf = new StringBuilder(numMagnitudeBytes * 11);
            for (int i = 0; i < magnitude.Length - 1; i++)
            {
                int number = magnitude[i];

                for (int j = 0; j < 8; j++)
                {
                    buf.Append(GWO.HexDigit(number & 0XF));
                    // The signed shift does no harm since exactly eight masked nibbles are taken.
                    number >>= 4;
                }
            }

            int val = magnitude[magnitude.Length - 1];

            while (val != 0)
            {
                buf.Append(GWO.HexDigit(val & 0XF));
                // An unsigned shift, so a top word with bit 31 set still reaches 0 and ends the
                // loop.
                val = (int)((uint)val >> 4);
            }

            if (sign < 0)
                buf.Append('-');

            char[] charArray = buf.ToString().ToCharArray();
            StringBuilder result = new StringBuilder();

            for (int i = charArray.Length - 1; 0 <= i; --i)
                result.Append(charArray[i]);

            return result.ToString();
        }

        private static String HexDigit(int num)
        {
            switch (num)
            {
                case (0): return "0";
                case (1): return "1";
                case (2): return "2";
                case (3): return "3";
                case (4): return "4";
                case (5): return "5";
                case (6): return "6";
                case (7): return "7";
                case (8): return "8";
                case (9): return "9";
                case (10): return "a";
                case (11): return "b";
                case (12): return "c";
                case (13): return "d";
                case (14): return "e";
                case (15): return "f";
            }
            throw new ArgumentException();
        }

        public int bS(object obj)
        {
            return y((GWO)obj);
        }

        /// <summary>
        /// A nonzero GR.F result on the signs is returned as is. For equal signs, two zeros give 0;
        /// otherwise the magnitude comparison is multiplied by the sign, which reverses it for
        /// negative values.
        /// </summary>
        public int y(GWO val)
        {
            int term = GR.F(sign, val.sign);
            if (term != 0)
                return term;
            if (sign == 0)
                return 0;

            return sign * CompareMagnitudes(this, val);
        }

        /// <summary>
        /// Lengths are checked first; this works because stripped magnitudes have no zero top word,
        /// so a longer array has a larger magnitude. Equal lengths are compared word by word from
        /// the top, stopping at the first difference.
        /// </summary>
        private static int CompareMagnitudes(GWO a, GWO b)
        {
            {
                var term = GR.F(a.magnitude.Length, b.magnitude.Length);
                if (term != 0)
                    return term;
            }

            int i = a.magnitude.Length - 1;

            while (i >= 0)
            {
                int relation = CompareUnsigned(a.magnitude[i], b.magnitude[i]);
                if (relation != 0)
                {
                    return relation;
                }
                i--;
            }

            return 0;
        }

        /// <summary>
        /// A negative int has bit 31 set and so exceeds any non-negative word as unsigned. Two
        /// words with the same top bit order alike signed or unsigned, so GR.F takes them directly.
        /// </summary>
        private static int CompareUnsigned(int a, int b)
        {
            if (a < 0)
            {
                if (b < 0)
                    return GR.F(a, b);
                else
                    return 1;
            }

            if (b >= 0)
                return GR.F(a, b);

            return -1;
        }

        /// <summary>
        /// True when the magnitude fits in 63 bits: at most one word, or two with the high word's
        /// bit 31 clear.
        /// </summary>
        internal bool I()
        {
            return magnitude.Length < 2 || (magnitude.Length == 2 && ((magnitude[1] & int.MinValue) == 0));
        }

        /// <summary>
        /// Since magnitudes are stripped, equal values have equal lengths, so the length check
        /// comes before ub.A.
        /// </summary>
        public override bool Equals(object a)
        {
            if (this == a)
                return true;
            if (a == null)
                return false;
            if (this.GetType() != a.GetType())
                return false;

            GWO other = (GWO)a;
            if (this.sign != other.sign)
                return false;
            if (this.magnitude.Length != other.magnitude.Length)
                return false;
            return ub.A(this.magnitude, other.magnitude);
        }

        /// <summary>
        /// Multiplying by the sign makes zero hash to 0 and gives a value and its negation negated
        /// hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 0;
            for (int i = 0; i < magnitude.Length; i++)
                hashCode = (int)(31 * hashCode + magnitude[i]);
            hashCode *= sign;
            return hashCode;
        }

        /// <summary>
        /// Returns the internal array itself, so writes by a caller change this value.
        /// </summary>
        internal int[] o()
        {
            return magnitude;
        }

        #region normalization

        #region n = strip normalization E [0, x]
        /// <summary>
        /// Needs at least one nonzero element; bS ensures this by returning early on zero operands.
        /// </summary>
        private static int CountDigits(int[] a)
        {
            int digits = a.Length;
            while (a[digits - 1] == 0)
                digits--;
            return digits;
        }

        /// <summary>
        /// Returns -1 for an empty or all-zero array.
        /// </summary>
        private static int LastNonZeroIndex(int[] a)
        {
            int index = a.Length - 1;
            while (index >= 0 && a[index] == 0)
                index--;

            return index;
        }

        /// <summary>
        /// Copies the lowest shift + 1 words, so shift = -1 gives an empty array.
        /// </summary>
        private static int[] Truncate(int[] a, int shift)
        {
            int[] new_mag = new int[(shift + 1)];
            Array.Copy(a, 0, new_mag, 0, new_mag.Length);

            return new_mag;
        }
        #endregion n = strip normalization E [0, x]

        #endregion
    }
}
