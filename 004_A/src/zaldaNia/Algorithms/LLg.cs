/*
 * Represents signed integers of any size as a sign of -1, 0 or 1 plus an array of 32-bit words
 * ordered least significant first, with addition, subtraction, multiplication, integer powers,
 * ordering, hashing and conversion to double, long and hexadecimal text. Addition and subtraction
 * choose the result sign from the operand signs, and when magnitudes must be subtracted they
 * compare them first so that SUB always gets the larger one. Multiplication works in 16-bit
 * digits: WORDS2BITS splits one operand, o multiplies in each half-word of the other, and
 * BITS2WORDS packs the digit buffer back into words.
 */
using System;
using System.Text;
using Math = System.Math;


namespace zaldaNia.Algorithms
{
    /// <summary>
    /// Arbitrary-precision integers.
    /// </summary>
    internal sealed class LLg
    {
        /// <summary>
        /// Shared zero and one, returned by the arithmetic methods in their trivial cases instead
        /// of allocating.
        /// </summary>
        internal static readonly LLg brp = y(0);
        internal static readonly LLg u = y(1);

        /// <summary>
        /// Holds 2^(32·i) for word index i up to 19 and is filled lazily by BIT2POWER; an entry of
        /// 0 means it is not yet computed.
        /// </summary>
        private static readonly double[] bit2powerCache = new double[1 + 19];

        static LLg()
        {
            // Entries 0 and 1 are seeded so that BIT2POWER can build each later entry from the one
            // below it.
            bit2powerCache[0] = 1.0;
            bit2powerCache[1] = Math.Pow(2.0, 32.0);
        }

        // sign is one of [-1, 0, 1]. zero if (magnitude.length == 0).
        private readonly int sign;

        // words from least to most significant. no leading zero words.
        private readonly int[] magnitude;

        /// <param name="val">must be != Long.MinValue
        public static LLg y(long val)
        {
            return new LLg(val);
        }

        /// <param name="val">must be != Long.MinValue
        private LLg(long val)
        {
            sign = ut(val);
            if (sign == 0)
            {
                magnitude = new int[] {};
                return;
            }

            long magn = val > 0 ? val : -val;
            // The magnitude keeps no leading zero word: 5 gives {5}, while 2^32 + 5 has upper 1
            // and gives {5, 1}.
            int upper = (int) (magn >> 32);
            magnitude = upper != 0
                ? new int[] {(int) (magn & 0xFFFFFFFF), upper}
                : new int[] {(int) (magn & 0xFFFFFFFF)};
        }

        /// <summary>
        /// Trims leading zero words: COMPUTED_SIZE on {5, 0, 0} returns index 0, so COPY builds
        /// {5}; an all-zero array yields an empty magnitude.
        /// </summary>
        internal LLg(int signum, int[] magnitude)
        {
            sign = signum;
            // An empty array, or one whose top word is nonzero, needs no trimming and is stored as
            // is, still shared with the caller.
            if (magnitude.Length == 0 || magnitude[magnitude.Length - 1] != 0)
            {
                this.magnitude = magnitude;
                return;
            }

            int size = COMPUTED_SIZE(magnitude);
            this.magnitude = size == magnitude.Length - 1 ? magnitude : COPY(magnitude, size);
        }

        /// <summary>
        /// Returns this + val. With equal signs the magnitudes add; otherwise the smaller magnitude
        /// is taken from the larger and the sign of the larger one wins, e.g. 3 + (-5): 3 is below
        /// 5, so the result is -(5 - 3) = -2. Equal magnitudes of opposite sign give the shared
        /// zero.
        /// </summary>
        public LLg w(LLg val)
        {
            if (sign == 0)
            {
                return val;
            }

            if (val.sign == 0)
            {
                return this;
            }

            if (sign == val.sign)
            {
                return new LLg(sign, ADD(magnitude, val.magnitude));
            }

            int cmp = COMPARE(this, val);
            if (cmp < 0)
            {
                return new LLg(-sign, SUB(val.magnitude, magnitude));
            }

            if (cmp > 0)
            {
                return new LLg(sign, SUB(magnitude, val.magnitude));
            }

            return brp;
        }

        /// <summary>
        /// Returns this - val by the same case split as w with the sign test inverted: 5 - (-3)
        /// adds the magnitudes to 8 with sign +1, while 3 - 5 has 3 below 5 and gives -(5 - 3) =
        /// -2. Subtracting from zero negates val.
        /// </summary>
        public LLg nQ(LLg val)
        {
            if (sign == 0)
            {
                return val.y();
            }

            if (val.sign == 0)
            {
                return this;
            }

            if (sign != val.sign)
            {
                return new LLg(sign, ADD(magnitude, val.magnitude));
            }

            int cmp = COMPARE(this, val);
            if (cmp < 0)
            {
                return new LLg(-sign, SUB(val.magnitude, magnitude));
            }

            if (cmp > 0)
            {
                return new LLg(sign, SUB(magnitude, val.magnitude));
            }

            return brp;
        }

        /// <summary>
        /// Adds two unsigned word arrays; swapping first makes x the longer one, so the second loop
        /// only carries through the extra words of x.
        /// </summary>
        private static int[] ADD(int[] x, int[] y)
        {
            if (x.Length < y.Length)
            {
                return ADD(y, x);
            }

            int[] result = new int[x.Length];
            long carry = 0;
            int i = 0;
            while (i < y.Length)
            {
                // Masking with 0xFFFFFFFFL reads each word as unsigned, and the 64-bit sum leaves
                // room for the carry in bit 32.
                long sum = (x[i] & 0xFFFFFFFFL) + (y[i] & 0xFFFFFFFFL) + carry;
                result[i] = (int) (sum & 0xFFFFFFFF);
                carry = (long) ((ulong) sum >> 32);
                i++;
            }

            while (i < x.Length)
            {
                long sum = (x[i] & 0xFFFFFFFFL) + carry;
                result[i] = (int) (sum & 0xFFFFFFFF);
                carry = (long) ((ulong) sum >> 32);
                i++;
            }

            // A final carry adds one word: {0xFFFFFFFF} + {1} sums to 2^32, which leaves {0} with
            // carry 1, so the result becomes {0, 1}.
            if (carry != 0)
            {
                int[] newResult = new int[result.Length + 1];
                System.Array.Copy(result, 0, newResult, 0, result.Length);
                result = newResult;
                result[x.Length] = (int) carry;
            }

            return result;
        }

        /// <summary>
        /// Subtracts unsigned word arrays; w and nQ call it only after COMPARE has shown that x has
        /// the larger magnitude, so high words may end as zeros, which the LLg constructor trims.
        /// </summary>
        private static int[] SUB(int[] x, int[] y)
        {
            // assumes x>y
            int[] result = new int[x.Length];
            long borrow = 0;
            int i = 0;
            while (i < y.Length)
            {
                long difference = (x[i] & 0xFFFFFFFFL) - (y[i] & 0xFFFFFFFFL) - borrow;
                result[i] = (int) (difference & 0xFFFFFFFF);
                // A negative 64-bit difference has bit 63 set, which gives borrow 1: {0, 1} - {1}
                // makes word 0 equal 0xFFFFFFFF with borrow 1, word 1 then becomes 0, and the
                // trimmed result is {0xFFFFFFFF}.
                borrow = (long) ((ulong) difference >> 63);
                i++;
            }

            while (i < x.Length)
            {
                long difference = (x[i] & 0xFFFFFFFFL) - borrow;
                result[i] = (int) (difference & 0xFFFFFFFF);
                borrow = (long) ((ulong) difference >> 63);
                i++;
            }

            if (borrow != 0)
            {
                result[x.Length] = (int) borrow;
            }

            return result;
        }

        /// <summary>
        /// Multiplies in base 2^16: the words of this value become 16-bit digits, and each word i
        /// of val adds its low half at digit offset 2i and its high half at 2i + 1 through o. The
        /// sign is the product of both signs, and a zero operand returns the shared zero.
        /// </summary>
        public LLg nI(LLg val)
        {
            if (sign == 0)
            {
                return brp;
            }

            if (val.sign == 0)
            {
                return brp;
            }

            int[] x = magnitude;

            int[] xbits = WORDS2BITS(x);

            // Sized for the longest possible product: for n words of val, the last call to o
            // starts at digit 2n - 1 and writes through digit 2n - 1 + xbits.Length.
            int[] product = new int[xbits.Length + 2 * val.magnitude.Length];
            for (int i = 0; i < val.magnitude.Length; i++)
            {
                o(val.magnitude[i] & 0xFFFF, i*2, xbits, product);
                o((int) ((uint) (val.magnitude[i] & unchecked((int) 0xFFFF0000)) >> 16), i*2 + 1, xbits, product);
            }

            return new LLg(sign*val.sign, BITS2WORDS(product));
        }

        /// <summary>
        /// Splits each word into two 16-bit digits, low first, with an unsigned shift for the high
        /// half: 0x12345678 becomes 0x5678 then 0x1234.
        /// </summary>
        private static int[] WORDS2BITS(int[] words)
        {
            int[] bits = new int[words.Length*2];
            for (int i = 0; i < words.Length; i++)
            {
                bits[i*2] = words[i] & 0xFFFF;
                bits[i*2 + 1] = (int) ((uint) (words[i] & unchecked((int) 0xFFFF0000)) >> 16);
            }

            return bits;
        }

        /// <summary>
        /// Packs 16-bit digits back into words after dropping high zero digits; with an odd count
        /// the top word holds a single digit, e.g. {0x5678, 0x1234, 0x9} becomes {0x12345678, 0x9}.
        /// </summary>
        private static int[] BITS2WORDS(int[] bits)
        {
            int bits_len = PRIVATE_SIZE(bits);

            bool even = bits_len%2 == 0;

            int[] magnitude = new int[(bits_len + 1)/2];

            if (even)
            {
                for (int i = 0; i < magnitude.Length; i++)
                {
                    int limb = i*2;
                    magnitude[i] = (bits[limb + 1] << 16) + bits[limb];
                }
            }
            else
            {
                for (int i = 0; i < magnitude.Length - 1; i++)
                {
                    int limb = i*2;
                    magnitude[i] = (bits[limb + 1] << 16) + bits[limb];
                }

                magnitude[magnitude.Length - 1] = bits[bits_len - 1];
            }
            return magnitude;
        }

        /// <summary>
        /// Multiplies x by y, where y is a single "bit" (must be less than 2^16)
        /// adds the result to z, starting at zindex
        /// </summary>
        internal static void o(int y, int zindex, int[] x, int[] z)
        {
            // assume zindex has extra space for 1, and carry
            int carry = 0;
            for (int xindex = 0; xindex < x.Length; xindex++)
            {
                // Each term is at most (2^16 - 1)^2 + 2(2^16 - 1) = 2^32 - 1, so it fits in 32
                // unsigned bits and the carry is read with an unsigned shift, while each stored
                // digit stays below 2^16.
                int temp = x[xindex]*y + z[zindex + xindex] + carry;
                z[zindex + xindex] = temp & 0xFFFF;
                carry = (int) ((uint) temp >> 16);
            }

            // Assigned rather than added: calls run with increasing zindex and each writes no
            // further than its own zindex + x.Length, so this slot is still zero.
            z[zindex + x.Length] = carry;
        }

        /// <summary>
        /// The negated value shares the magnitude array with this one.
        /// </summary>
        public LLg y()
        {
            return new LLg(-sign, magnitude);
        }

        public LLg N()
        {
            return nI(this);
        }

        /// <summary>
        /// Raises to a non-negative power by binary exponentiation: for exponent 5 (binary 101),
        /// bit 0 multiplies y by z, z is squared twice, and bit 2 multiplies in z^4, which gives
        /// z^5. Exponent 0 returns one, even for a zero base.
        /// </summary>
        public LLg nQ(int exponent)
        {
            if (exponent < 0)
            {
                throw new ArithmeticException("Negative exponent");
            }

            if (exponent == 0)
            {
                return u;
            }

            if (exponent == 1)
            {
                return this;
            }

            LLg y = u;
            LLg z = this;

            while (exponent != 0)
            {
                if ((exponent & 1) == 1)
                {
                    y = y.nI(z);
                }

                z = z.N();

                exponent >>= 1;
            }

            return y;
        }

        public int U()
        {
            return sign;
        }

        /// <summary>
        /// Returns this value as a double.
        /// (Does not do anything smart about preventing or reducing precision 
        /// loss during conversion, neither does it throw any exceptions
        /// if the value isn't representable as a double.) 
        /// </summary>
        public double p()
        {
            if (sign == 0)
            {
                return 0.0;
            }

            double val = 0;
            // Only the top three words are summed; they already hold at least 65 significant bits,
            // more than the 53 a double keeps, so lower words are dropped.
            int i = Math.Max(0, magnitude.Length - 3);
            while (i < magnitude.Length)
            {
                int temp = magnitude[i];
                double int2double;
                if (temp < 0)
                {
                    // A negative int here is a word with its top bit set, so adding 2^32 restores
                    // its unsigned value.
                    int2double = (double) temp + 4.294967296e9;
                }
                else
                {
                    int2double = temp;
                }

                val += int2double*BIT2POWER(i);
                i++;
            }

            if (sign < 0)
            {
                return -val;
            }

            return val;
        }

        /// <summary>
        /// Returns 2^(32·i): indices past the table use Math.Pow without caching; otherwise a
        /// missing entry is built from the one below when that is present, or by Math.Pow when it
        /// is not, and then stored.
        /// </summary>
        private static double BIT2POWER(int i)
        {
            if (i >= bit2powerCache.Length)
            {
                return Math.Pow(bit2powerCache[1], i);
            }

            if (bit2powerCache[i] != 0)
            {
                return bit2powerCache[i];
            }

            if (bit2powerCache[i - 1] == 0)
            {
                double p = Math.Pow(bit2powerCache[1], i);
                bit2powerCache[i] = p;
                return p;
            }

            double val = bit2powerCache[i - 1]*bit2powerCache[1];
            bit2powerCache[i] = val;
            return val;
        }

        /// <summary>
        /// Returns this value as a long. 
        /// If this value won't fit in a long, then just the least significant 
        /// 64 bits will be returned.
        /// </summary>
        public long m()
        {
            // Combines at most the two lowest words: {5, 1} with sign -1 gives -((1 << 32) + 5) =
            // -4294967301.
            switch (magnitude.Length)
            {
                case 1:
                    return sign*UNSIGNED2SIGNEDLONG(magnitude[0]);
                case 0:
                    return 0;
                default:
                    return sign*(((long) magnitude[1] << 32) + UNSIGNED2SIGNEDLONG(magnitude[0]));
            }
        }

        private static long UNSIGNED2SIGNEDLONG(int val)
        {
            // Zero-extends a word, so -1 becomes 4294967295.
            return 0xFFFFFFFFL & val;
        }

        public override string ToString()
        {
            return l();
        }

        /// <summary>
        /// Builds lowercase hexadecimal text in reverse: each word below the top emits exactly
        /// eight digits, zeros included, the top word emits only up to its highest nonzero digit,
        /// the minus sign goes last, and then the whole string is reversed. For {5, 1} the builder
        /// holds 50000000 then 1, and the result is 100000005.
        /// </summary>
        internal string l()
        {
            if (sign == 0)
            {
                return "0";
            }

            StringBuilder sb = new StringBuilder(magnitude.Length*11);
            for (int i = 0; i < magnitude.Length - 1; i++)
            {
                int tmp = magnitude[i];
                for (int j = 0; j < 8; j++)
                {
                    sb.Append(digit2string(tmp & 0xF));
                    tmp >>= 4;
                }
            }

            int last = magnitude[magnitude.Length - 1];
            while (last != 0)
            {
                sb.Append(digit2string(last & 0xF));
                // An unsigned shift lets a top word with its high bit set still reach zero and end
                // the loop.
                last = (int) ((uint) last >> 4);
            }

            if (sign < 0)
            {
                sb.Append('-');
            }

            char[] chars = sb.ToString().ToCharArray();
            StringBuilder sb2 = new StringBuilder();
            for (int i = chars.Length - 1; i >= 0; i--)
            {
                char c = chars[i];
                sb2.Append(c);
            }

            return sb2.ToString();
        }

        private static string digit2string(int d)
        {
            switch (d)
            {
                case 0:
                    return "0";
                case 1:
                    return "1";
                case 2:
                    return "2";
                case 3:
                    return "3";
                case 4:
                    return "4";
                case 5:
                    return "5";
                case 6:
                    return "6";
                case 7:
                    return "7";
                case 8:
                    return "8";
                case 9:
                    return "9";
                case 10:
                    return "a";
                case 11:
                    return "b";
                case 12:
                    return "c";
                case 13:
                    return "d";
                case 14:
                    return "e";
                case 15:
                    return "f";
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Casts obj to LLg before comparing, so any other type throws InvalidCastException.
        /// </summary>
        public int nI(object obj)
        {
            return uN((LLg) obj);
        }

        /// <summary>
        /// Orders by value: when Lj.u on the two signs is nonzero, that result decides; otherwise a
        /// zero sign gives 0, and the magnitude order is multiplied by the sign so that among
        /// negatives -7 sorts before -3.
        /// </summary>
        public int uN(LLg val)
        {
            int tmpSignum = Lj.u(sign, val.sign);
            if (tmpSignum != 0)
            {
                return tmpSignum;
            }

            if (sign == 0)
            {
                return 0;
            }

            return sign*COMPARE(this, val);
        }

        /// <summary>
        /// Compares magnitudes only. Because no magnitude has leading zero words, more words means
        /// a larger value, and equal lengths are compared word by word from the most significant.
        /// </summary>
        private static int COMPARE(LLg a, LLg b)
        {
            int ret = Lj.u(a.magnitude.Length, b.magnitude.Length);
            if (ret != 0)
            {
                return ret;
            }

            int i = a.magnitude.Length - 1;
            while (i >= 0)
            {
                ret = CompareTo(a.magnitude[i], b.magnitude[i]);
                if (ret != 0)
                {
                    return ret;
                }

                i--;
            }

            return 0;
        }

        /// <summary>
        /// Compares two words as unsigned: a negative int has its top bit set and so ranks above
        /// every non-negative one, e.g. 0x80000000 ranks above 0x7FFFFFFF.
        /// </summary>
        private static int CompareTo(int a, int b)
        {
            if (a >= 0)
            {
                if (b >= 0)
                {
                    return Lj.u(a, b);
                }

                return -1;
            }

            if (b < 0)
            {
                return Lj.u(a, b);
            }

            return 1;
        }

        // true iff this.bitLength() <= 63
        internal bool z()
        {
            if (magnitude.Length < 2)
            {
                return true;
            }

            if (magnitude.Length > 2)
            {
                return false;
            }

            // With exactly two words, the value fits in 63 bits when bit 31 of the top word is
            // clear, which is when m returns it without losing bits.
            return (magnitude[1] & unchecked((int) 0x80000000)) == 0;
        }

        public override bool Equals(object x)
        {
            if (this == x)
            {
                return true;
            }

            if (x == null)
            {
                return false;
            }

            if (GetType() != x.GetType())
            {
                return false;
            }

            LLg val = (LLg) x;
            if (sign != val.sign)
            {
                return false;
            }

            if (magnitude.Length != val.magnitude.Length)
            {
                return false;
            }

            // Sign and word count already match here, and the word-by-word decision is left to
            // Og.r.
            return Og.r(magnitude, val.magnitude);
        }

        /// <summary>
        /// Folds the words from least significant with factor 31 and then applies the sign, so zero
        /// hashes to 0 and {5, 1} hashes to 31·5 + 1 = 156, or -156 when negative.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            for (int i = 0; i < magnitude.Length; i++)
            {
                hash = 31*hash + magnitude[i];
            }

            return sign*hash;
        }

        /// <summary>
        /// package private method, will return magnitude without copying,
        /// watch yourself.
        /// </summary>
        internal int[] Ny()
        {
            return magnitude;
        }

        internal static int ut(long x)
        {
            if (x == 0)
            {
                return 0;
            }

            if (x < 0)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Counts digits up to the highest nonzero one; the loop needs at least one nonzero entry,
        /// and nI calls it only after returning early for a zero sign.
        /// </summary>
        private static int PRIVATE_SIZE(int[] val)
        {
            int size = val.Length;
            while (val[size - 1] == 0)
            {
                size--;
            }

            return size;
        }

        /// <summary>
        /// Returns the index of the highest nonzero word, or -1 when all words are zero, so it is
        /// one less than the trimmed length that COPY allocates.
        /// </summary>
        private static int COMPUTED_SIZE(int[] val)
        {
            int size = val.Length - 1;
            while (size >= 0 && val[size] == 0)
            {
                size--;
            }

            return size;
        }

        private static int[] COPY(int[] val, int size)
        {
            int[] result = new int[size + 1];
            System.Array.Copy(val, 0, result, 0, result.Length);
            return result;
        }
    }
}
