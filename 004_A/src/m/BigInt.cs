/*
 * Arbitrary-size signed integers kept as a sign of -1, 0 or 1 and a magnitude of 32-bit words,
 * least significant first, each read as unsigned, with no zero words at the top. Arithmetic works
 * on bare magnitudes and builds its results through the (sign, words) constructor, which trims the
 * top zero words. Comparison and equality depend on that trimmed form. Arrays are shared rather
 * than copied: the constructor keeps the array it is given, Negate reuses the magnitude, and
 * GetMagnitude hands it out.
 */
using System;
using System.Text;

namespace m {
    internal sealed class BigInt {
        internal static readonly BigInt Zero;
        internal static readonly BigInt One;
        private static readonly double[] wordPowers;
        private readonly int sign;
        private readonly int[] magnitude;
        static BigInt() {
            Zero = ValueOf(0L);
            One = ValueOf(1L);
            wordPowers = new double[20];
            wordPowers[0] = 1d;
            wordPowers[1] = TU.B(2d, 32d, 'Ņ', 'ġ');
        }
        public static BigInt ValueOf(long value) {
            return new BigInt(value);
        }
        /// <summary>
        /// Splits the absolute value into a low and a high word and leaves out a zero high word, so
        /// the result is already trimmed: -(2^32 + 5) gives sign -1 and magnitude {5, 1}.
        /// </summary>
        private BigInt(long value) {
            sign = SignOf(value);
            if (sign == 0) {
                magnitude = new int[0];
                return;
            }
            long abs = value > 0 ? value : -value;
            int high = (int)(abs >> 32);
            magnitude = high != 0 ? new int[] { (int)(abs & 0xffffffffL), high } : new int[] { (int)(abs & 0xffffffffL) };
        }
        /// <summary>
        /// Trailing zero words are removed by copying up to the highest nonzero index, and an
        /// all-zero array becomes empty. Otherwise words is stored as it is, so the caller must not
        /// change it afterwards.
        /// </summary>
        internal BigInt(int sign, int[] words) {
            this.sign = sign;
            if (words.Length == 0 || words[words.Length - 1] != 0) {
                magnitude = words;
            } else {
                int highest = HighestNonZeroIndex(words);
                magnitude = highest == (words.Length - 1) ? words : Truncate(words, highest);
            }
        }
        /// <summary>
        /// With unlike signs the smaller magnitude is taken from the larger and the larger
        /// operand's sign is kept, so 3 + (-5) gives -(5 - 3) = -2. Equal magnitudes give Zero.
        /// </summary>
        public BigInt Add(BigInt other) {
            if (sign == 0) {
                return other;
            }
            if (other.sign == 0) {
                return this;
            }
            if (sign == other.sign) {
                return new BigInt(sign, AddMagnitudes(magnitude, other.magnitude));
            }
            int resultSign = sign;
            int comparison = CompareMagnitudes(this, other);
            if (comparison < 0) {
                return new BigInt(-resultSign, SubtractMagnitudes(other.magnitude, magnitude));
            }
            if (comparison == 0) {
                return Zero;
            }
            return new BigInt(resultSign, SubtractMagnitudes(magnitude, other.magnitude));
        }
        /// <summary>
        /// Mirrors Add: unlike signs add the magnitudes under this value's sign, so 5 - (-3) = 8.
        /// Like signs subtract the smaller magnitude and flip the sign when the other's magnitude
        /// is bigger.
        /// </summary>
        public BigInt Subtract(BigInt other) {
            if (sign == 0) {
                return other.Negate();
            }
            if (other.sign == 0) {
                return this;
            }
            if (sign != other.sign) {
                return new BigInt(sign, AddMagnitudes(magnitude, other.magnitude));
            }
            int comparison = CompareMagnitudes(this, other);
            return comparison == 0 ? Zero : comparison < 0 ? new BigInt(-sign, SubtractMagnitudes(other.magnitude, magnitude)) : new BigInt(sign, SubtractMagnitudes(magnitude, other.magnitude));
        }
        private static int[] AddMagnitudes(int[] longer, int[] shorter) {
            if (longer.Length < shorter.Length) {
                return AddMagnitudes(shorter, longer);
            }
            var result = new int[longer.Length];
            var carry = 0;
            var index = 0;
            while (index < shorter.Length) {
                var left = shorter[index];
                var right = longer[index];
                var sum = left + right + carry;
                result[index] = sum;
                // Unsigned carry out of bit 31 happens when both top bits are set, or when one is
                // set and the sum's top bit is clear; 0xFFFFFFFF + 1 gives sum 0 and carry 1.
                carry = (((left & right) | (left | right) & ~sum) >> 31) & 1;
                index++;
            }
            for (var rest = shorter.Length; rest < longer.Length; ++rest) {
                var word = longer[rest];
                var sum = word + carry;
                result[rest] = sum;
                carry = ((word & ~sum) >> 31) & 1;
            }
            if (carry != 0) {
                var extended = new int[result.Length + 1];
                Array.Copy(result, 0, extended, 0, result.Length);
                result = extended;
                result[longer.Length] = carry;
            }
            return result;
        }
        /// <summary>
        /// Needs the minuend's magnitude to be at least the subtrahend's, which Add and Subtract
        /// check with CompareMagnitudes first. Any zero words left at the top are trimmed by the
        /// constructor.
        /// </summary>
        private static int[] SubtractMagnitudes(int[] minuend, int[] subtrahend) {
            var result = new int[minuend.Length];
            var borrow = 0;
            var index = 0;
            while (index < subtrahend.Length) {
                var left = minuend[index];
                var right = subtrahend[index];
                var difference = left - right - borrow;
                result[index] = difference;
                // Unsigned borrow out of bit 31 happens when right's top bit is set and left's is
                // clear, or when the top bits are equal and the difference's top bit is set; 0 - 1
                // gives 0xFFFFFFFF and borrow 1.
                borrow = (((~left & right) | ~(left ^ right) & difference) >> 31) & 1;
                index++;
            }
            for (var rest = subtrahend.Length; rest < minuend.Length; ++rest) {
                var word = minuend[rest];
                var difference = word - borrow;
                result[rest] = difference;
                borrow = ((~word & difference) >> 31) & 1;
            }
            if (borrow != 0) {
                result[minuend.Length] = borrow;
            }
            return result;
        }
        /// <summary>
        /// Schoolbook product in base 65536: this value becomes 16-bit digits, and each word of the
        /// other is fed in as its low and high halves at digit offsets 2*index and 2*index+1. For
        /// 0x10000 squared, halfWords is {0, 1}, the high half 1 at offset 1 leaves product {0, 0,
        /// 1, 0}, and that packs to {0, 1}, which is 2^32.
        /// </summary>
        public BigInt Multiply(BigInt other) {
            if (sign == 0 || other.sign == 0) {
                return Zero;
            }
            int[] factor = other.magnitude;
            int[] halfWords = ToHalfWords(magnitude);
            var product = new int[halfWords.Length + (2 * factor.Length)];
            for (var index = 0; index < factor.Length; ++index) {
                MultiplyAdd(factor[index] & 0x0000FFFF, 2 * index, halfWords, product);
                MultiplyAdd((int) ((uint) factor[index] >> 16), (2 * index) + 1, halfWords, product);
            }
            return new BigInt(sign * other.sign, FromHalfWords(product));
        }
        private static int[] ToHalfWords(int[] words) {
            var halfWords = new int[words.Length * 2];
            for (var index = 0; index < words.Length; ++index) {
                halfWords[index * 2] = words[index] & 0x0000FFFF;
                halfWords[(index * 2) + 1] = (int) ((uint) words[index] >> 16);
            }
            return halfWords;
        }
        /// <summary>
        /// Packs digit pairs into words, low digit first, up to the last nonzero digit. An odd
        /// count leaves the final digit alone as the top word.
        /// </summary>
        private static int[] FromHalfWords(int[] halfWords) {
            var length = UsedLength(halfWords);
            var even = length % 2 == 0;
            var words = new int[(length + 1) / 2];
            for (int pairs = even ? words.Length : words.Length - 1, index = 0; index < pairs; ++index) {
                var low = index * 2;
                words[index] = (halfWords[low + 1] << 16) + halfWords[low];
            }
            if (!even) {
                words[words.Length - 1] = halfWords[length - 1];
            }
            return words;
        }
        /// <summary>
        /// Adds halfWords times a 16-bit factor into product, starting at offset, and keeps each
        /// cell to 16 bits. A step can reach 0xFFFF * 0xFFFF + 0xFFFF + 0xFFFF = 0xFFFFFFFF, which
        /// is past int.MaxValue, so the value wraps and the carry is read with an unsigned shift.
        /// The last carry is assigned, not added, because Multiply's rising offsets leave that cell
        /// still zero.
        /// </summary>
        internal static void MultiplyAdd(int factor, int offset, int[] halfWords, int[] product) {
            var carry = 0;
            for (var index = 0; index < halfWords.Length; ++index) {
                var value = halfWords[index] * factor + product[offset + index] + carry;
                product[offset + index] = value & 0x0000FFFF;
                carry = (int) ((uint) value >> 16);
            }
            product[offset + halfWords.Length] = carry;
        }
        public BigInt Negate() {
            return new BigInt(-sign, magnitude);
        }
        public BigInt Square() {
            return Multiply(this);
        }
        /// <summary>
        /// Binary exponentiation, lowest bit first: exponent 5 (binary 101) multiplies in x and x^4
        /// while power is squared to x^2, x^4 and x^8.
        /// </summary>
        public BigInt Pow(int exponent) {
            if (exponent < 0) {
                throw new ArithmeticException("Negative exponent");
            }
            if (exponent == 0) {
                return One;
            }
            if (exponent == 1) {
                return this;
            }
            BigInt power = this;
            BigInt result = One;
            int remaining = exponent;
            while (remaining != 0) {
                if ((remaining & 1) != 0) {
                    result = result.Multiply(power);
                }
                power = power.Square();
                remaining >>= 1;
            }
            return result;
        }
        public int Signum() {
            return sign;
        }
        /// <summary>
        /// Sums the words from the index Ji.Sj.J gives, each weighted by WordPower(index), then
        /// applies the sign. A word with bit 31 set is negative as an int, so wordPowers[1] is
        /// added to it first.
        /// </summary>
        public double ToDouble() {
            if (sign == 0) {
                return 0d;
            }
            double sum = 0d;
            for (var index = Ji.Sj.J(0, magnitude.Length - 3, '͍', 826); index < magnitude.Length; ++index) {
                int word = magnitude[index];
                double unsignedWord;
                if (word < 0) {
                    double corrected = word + wordPowers[1];
                    unsignedWord = corrected;
                }
                else {
                    unsignedWord = word;
                }
                double term = unsignedWord * WordPower(index);
                sum += term;
            }
            return sign < 0 ? -sum : sum;
        }
        /// <summary>
        /// Exponents beyond the 20-entry table go to TU.B on every call. Inside the table, a
        /// missing entry (0d) becomes the previous entry times wordPowers[1] when that one is
        /// known, or TU.B otherwise, and it is stored either way.
        /// </summary>
        private static double WordPower(int exponent) {
            if (exponent >= wordPowers.Length) {
                return TU.B(wordPowers[1], exponent, 'ċ', 'ů');
            }
            if (wordPowers[exponent] == 0d) {
                if (wordPowers[exponent - 1] == 0d) {
                    return wordPowers[exponent] = TU.B(wordPowers[1], exponent, 'ž', 'Ě');
                }
                double power = wordPowers[exponent - 1] * wordPowers[1];
                wordPowers[exponent] = power;
                return power;
            }
            return wordPowers[exponent];
        }
        /// <summary>
        /// Only the two lowest words are read, so larger values are cut off. FitsInLong tells
        /// whether the result is exact, which means a magnitude below 2^63.
        /// </summary>
        public long ToLong() {
            switch (magnitude.Length) {
            case 0:
                return 0L;
            case 1:
                return sign * ToUnsigned(magnitude[0]);
            default:
                return sign * (((long) magnitude[1] << 32) + ToUnsigned(magnitude[0]));
            }
        }
        private static long ToUnsigned(int word) {
            return 0xffffffffL & word;
        }
        public override string ToString() {
            return ToHexString();
        }
        /// <summary>
        /// Nibbles are taken lowest first. Each word below the top gives exactly eight nibbles,
        /// zeros included, so inner zeros keep their place. The top word stops once its remaining
        /// bits are zero, which leaves no leading zeros. The final loop copies the characters in
        /// reverse order.
        /// </summary>
        internal string ToHexString() {
            if (sign == 0) {
                return "0";
            }
            var digits = new StringBuilder(magnitude.Length * 11);
            for (var index = 0; index < (magnitude.Length - 1); ++index) {
                int word = magnitude[index];
                for (var digit = 0; digit < 8; ++digit) {
                    Wp.NN.q<StringBuilder, string>(digits, HexDigit(word & 15), 944, 'Ε');
                    word = (int) ((uint) word >> 4);
                }
            }
            int last = magnitude[magnitude.Length - 1];
            while (last != 0) {
                Wp.NN.q<StringBuilder, string>(digits, HexDigit(last & 15), 162, '\u0087');
                // The unsigned shift lets a word with bit 31 set reach zero; a signed shift would
                // keep refilling the top bit and the loop would not end.
                last = (int) ((uint) last >> 4);
            }
            if (sign < 0) {
                DO.L<StringBuilder>(digits, '-', 65, 3);
            }
            char[] reversed = eLf.RcF.w<string>(evH.i<object>(digits, 550, 546), '͊', 792);
            var result = new StringBuilder();
            for (var index = reversed.Length - 1; index >= 0; --index) {
                DO.L<StringBuilder>(result, reversed[index], 750, 684);
            }
            return result.ToString();
        }
        private static string HexDigit(int value) {
            if (value < 10) {
                return iB.Wh.I(value, 262, 279);
            }
            switch (value) {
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
            default:
                throw new ArgumentException();
            }
        }
        public int CompareTo(object other) {
            return CompareTo((BigInt) other);
        }
        public int CompareTo(BigInt other) {
            int comparison = WD.I(sign, other.sign);
            if (comparison != 0) {
                return comparison;
            }
            if (sign == 0) {
                return 0;
            }
            return sign * CompareMagnitudes(this, other);
        }
        private static int CompareMagnitudes(BigInt first, BigInt second) {
            int comparison = WD.I(first.magnitude.Length, second.magnitude.Length);
            if (comparison != 0) {
                return comparison;
            }
            for (var index = first.magnitude.Length - 1; index >= 0; --index) {
                int wordComparison = CompareUnsigned(first.magnitude[index], second.magnitude[index]);
                if (wordComparison != 0) {
                    return wordComparison;
                }
            }
            return 0;
        }
        /// <summary>
        /// Bit 31 set makes an int the larger unsigned value, so first = -1 (0xFFFFFFFF) against
        /// second = 1 returns 1. When the top bits are equal, signed and unsigned order agree and
        /// WD.I decides.
        /// </summary>
        private static int CompareUnsigned(int first, int second) {
            if (first < 0) {
                if (second >= 0) {
                    return 1;
                }
            }
            else {
                if (second < 0) {
                    return -1;
                }
            }
            return WD.I(first, second);
        }
        internal bool FitsInLong() {
            return magnitude.Length < 2 || (magnitude.Length == 2 && (magnitude[1] & 0x80000000) == 0);
        }
        public override bool Equals(object other) {
            if (other == this) {
                return true;
            }
            if (other == null || eeD.f<object>(this, 206, 204) != zO.M<object>(other, 15, 6)) {
                return false;
            }
            var number = (BigInt) other;
            return sign == number.sign && magnitude.Length == number.magnitude.Length && Tf.k(magnitude, number.magnitude);
        }
        /// <summary>
        /// Words fold as 31 * hash + word, so {5, 1} gives 31 * 5 + 1 = 156. The sign factor gives
        /// Zero the hash 0 and gives a negated value the negated hash.
        /// </summary>
        public override int GetHashCode() {
            var hash = 0;
            for (var index = 0; index < magnitude.Length; ++index) {
                hash = 31 * hash + magnitude[index];
            }
            return sign * hash;
        }
        internal int[] GetMagnitude() {
            return magnitude;
        }
        internal static int SignOf(long value) {
            if (value == 0) {
                return 0;
            }
            return value < 0 ? -1 : 1;
        }
        private static int UsedLength(int[] words) {
            int length;
            for (length = words.Length; words[length - 1] == 0; --length) {
            }
            return length;
        }
        private static int HighestNonZeroIndex(int[] words) {
            int index;
            for (index = words.Length - 1; index >= 0 && words[index] == 0; --index) {
            }
            return index;
        }
        private static int[] Truncate(int[] words, int highestIndex) {
            var result = new int[highestIndex + 1];
            Array.Copy(words, 0, result, 0, result.Length);
            return result;
        }
    }
}
