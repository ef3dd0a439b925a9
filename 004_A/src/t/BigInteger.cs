using System;

namespace T {
    internal sealed class BigInteger {
        internal static readonly BigInteger Zero;
        
        internal static readonly BigInteger One;
        
        private static readonly double[] WordPowers;
        
        private readonly int sign;
        
        private readonly int[] magnitude;
        
        /// <summary>
        /// Zero and One come from ValueOf, which never reads WordPowers, so they can be built
        /// before the table is assigned.
        /// </summary>
        static BigInteger() {
            Zero = BigInteger.ValueOf(0L);
            One = BigInteger.ValueOf(1L);
            WordPowers = new double[20];
            WordPowers[0] = 1;
            double wordBase = Ac.h(2, 32, 'ȉ', 'ȓ');
            WordPowers[1] = wordBase;
        }
        
        /// <summary>
        /// Создает BigInteger из long
        /// </summary>
        public static BigInteger ValueOf(long value) {
            BigInteger result = new BigInteger(value);
            return result;
        }
        
        /// <summary>
        /// Splits the absolute value into one word when it fits in 32 bits, and otherwise into two
        /// words with the low half first; zero gets an empty array. Example: 5000000000 gives high
        /// 1 and low 705032704, so the magnitude is {705032704, 1}.
        /// </summary>
        private BigInteger(long value) {
            this.sign = BigInteger.SignOf(value);
            if ((this.sign == 0)) {
                this.magnitude = new int[0];
            }
            else {
                // For long.MinValue the negation wraps back to the same value in an unchecked
                // context, yet the words taken from its bits are still 0 and 0x80000000, which is
                // the magnitude 2^63.
                long absolute = ((value > 0L) 
                            ? value
                            : (-value));
                int high = ((int)(absolute >> 32));
                int[] words;
                if ((high != 0)) {
                    int[] pair = new int[2];
                    pair[0] = ((int)(absolute & 4294967295L));
                    pair[1] = high;
                    words = pair;
                }
                else {
                    int[] single = new int[1];
                    single[0] = ((int)(absolute & 4294967295L));
                    words = single;
                }
                this.magnitude = words;
            }
        }
        
        /// <summary>
        /// Создает BigInteger из массива бит
        /// </summary>
        internal BigInteger(int sign, int[] magnitude) {
            // Keeps the given array itself when it is empty or its top word is nonzero; otherwise
            // high zero words are dropped. Example: {7, 0, 0} becomes {7}, and an all-zero array
            // becomes empty because LastNonZeroIndex returns -1.
            this.sign = sign;
            if (((magnitude.Length == 0) 
                        || (magnitude[(magnitude.Length - 1)] != 0))) {
                this.magnitude = magnitude;
            }
            else {
                int last = BigInteger.LastNonZeroIndex(magnitude);
                this.magnitude = ((last == (magnitude.Length - 1)) 
                            ? magnitude
                            : BigInteger.Truncate(magnitude, last));
            }
        }
        
        /// <summary>
        /// A zero operand returns the other operand itself. Equal signs add the magnitudes under
        /// the shared sign; opposite signs subtract the smaller magnitude from the larger and take
        /// the larger one's sign. Example: -5 + 3 compares 5 with 3 and gives -(5 - 3) = -2, while
        /// 3 + (-5) reaches the final subtraction with sign -1 and 5 - 3, also giving -2.
        /// </summary>
        public BigInteger Add(BigInteger other) {
            int resultSign;
            if ((this.sign == 0)) {
                return other;
            }
            else {
                if ((other.sign == 0)) {
                    return this;
                }
                else {
                    if ((this.sign == other.sign)) {
                        BigInteger sum = new BigInteger(this.sign, BigInteger.AddMagnitudes(this.magnitude, other.magnitude));
                        return sum;
                    }
                    else {
                        int comparison = BigInteger.CompareMagnitudes(this, other);
                        if ((comparison == 0)) {
                            BigInteger zero = BigInteger.Zero;
                            return zero;
                        }
                        else if ((comparison > 0)) {
                            BigInteger larger = new BigInteger(this.sign, BigInteger.SubtractMagnitudes(this.magnitude, other.magnitude));
                            return larger;
                        }
                        // Reached only when this magnitude is the smaller one, so the result below
                        // takes the opposite of this sign.
                        resultSign = this.sign;
                    }
                }
            }
            BigInteger smaller = new BigInteger(-resultSign, BigInteger.SubtractMagnitudes(other.magnitude, this.magnitude));
            return smaller;
        }
        
        /// <summary>
        /// Mirrors Add with the second operand's sign flipped: opposite signs add the magnitudes
        /// under this sign, and equal signs subtract the smaller magnitude from the larger.
        /// Example: 3 - 5 has equal signs and 3 &lt; 5, so the result is -(5 - 3) = -2; 0 - x
        /// returns Negate of x.
        /// </summary>
        public BigInteger Subtract(BigInteger other) {
            if ((this.sign == 0)) {
                return other.Negate();
            }
            else {
                if ((other.sign == 0)) {
                    return this;
                }
                if ((this.sign != other.sign)) {
                    BigInteger sum = new BigInteger(this.sign, BigInteger.AddMagnitudes(this.magnitude, other.magnitude));
                    return sum;
                }
                else {
                    int comparison = BigInteger.CompareMagnitudes(this, other);
                    if ((comparison == 0)) {
                        BigInteger zero = BigInteger.Zero;
                        return zero;
                    }
                    else if ((comparison > 0)) {
                        BigInteger larger = new BigInteger(this.sign, BigInteger.SubtractMagnitudes(this.magnitude, other.magnitude));
                        return larger;
                    }
                    else {
                        BigInteger smaller = new BigInteger(-this.sign, BigInteger.SubtractMagnitudes(other.magnitude, this.magnitude));
                        return smaller;
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds two unsigned word arrays, swapping them first so that longer really is the longer
        /// one; the result has the longer length, plus one word when a carry leaves the top.
        /// </summary>
        private static int[] AddMagnitudes(int[] longer, int[] shorter) {
            if ((longer.Length < shorter.Length)) {
                return BigInteger.AddMagnitudes(shorter, longer);
            }
            else {
                int[] result = new int[longer.Length];
                int carry = 0;
                int index = 0;
                for (; (index < shorter.Length); index = (index + 1)) {
                    int left = shorter[index];
                    int right = longer[index];
                    int sum = ((left + right) + carry);
                    result[index] = sum;
                    // Carry out of bit 31 without wider arithmetic: it is set when both top bits
                    // are set, or when either top bit is set and the sum's top bit is clear.
                    // Example: 0xFFFFFFFF + 1 gives sum 0 and carry 1.
                    carry = ((int)(((uint)((left & right) 
                                    | ((left | right) & ~sum))) >> 31));
                }
                int rest = shorter.Length;
                for (; (rest < longer.Length); rest = (rest + 1)) {
                    int word = longer[rest];
                    int sum = (word + carry);
                    result[rest] = sum;
                    // In the tail only the longer array's words remain, and a carry passes on only
                    // when the word was 0xFFFFFFFF and wrapped to 0.
                    carry = ((int)(((uint)(word & ~sum)) >> 31));
                }
                // A final carry grows the result by one word, which holds 1.
                if ((carry != 0)) {
                    int[] grown = new int[(result.Length + 1)];
                    Array.Copy(result, grown, result.Length);
                    result = grown;
                    result[longer.Length] = carry;
                }
                return result;
            }
        }
        
        /// <summary>
        /// Subtracts unsigned word arrays; callers pass the larger magnitude first, as decided by
        /// CompareMagnitudes. The result keeps the larger length, and the constructor it is passed
        /// to trims any high zero words.
        /// </summary>
        private static int[] SubtractMagnitudes(int[] larger, int[] smaller) {
            int[] result = new int[larger.Length];
            int borrow = 0;
            int index = 0;
            for (; (index < smaller.Length); index = (index + 1)) {
                int left = larger[index];
                int right = smaller[index];
                int difference = ((left - right) - borrow);
                result[index] = difference;
                // Borrow out of bit 31: it is set when right's top bit is set and left's is clear,
                // or when the two top bits match and the difference's top bit is set. Example: 0 -
                // 1 gives 0xFFFFFFFF with borrow 1.
                borrow = ((int)(((uint)((~left & right) 
                                | (~(left ^ right) 
                                & difference))) >> 31));
            }
            int rest = smaller.Length;
            for (; (rest < larger.Length); rest = (rest + 1)) {
                int word = larger[rest];
                int difference = (word - borrow);
                result[rest] = difference;
                // In the tail a borrow passes on only when the word was 0 and wrapped to
                // 0xFFFFFFFF.
                borrow = ((int)(((uint)(~word & difference)) >> 31));
            }
            if ((borrow != 0)) {
                result[larger.Length] = borrow;
            }
            return result;
        }
        
        /// <summary>
        /// Schoolbook multiplication in 16-bit pieces. This magnitude is split into half-words, and
        /// each word of other contributes its low and high halves as factors at half-word offsets
        /// 2i and 2i+1. The half-word product is then joined back into 32-bit words. The sign is
        /// the product of both signs, and a zero operand returns Zero.
        /// </summary>
        public BigInteger Multiply(BigInteger other) {
            if ((this.sign == 0)) {
                return BigInteger.Zero;
            }
            else {
                if ((other.sign == 0)) {
                    return BigInteger.Zero;
                }
                int[] otherWords = other.magnitude;
                int[] halves = BigInteger.SplitToHalfWords(this.magnitude);
                // Leaves room for every write: the last factor has offset 2n-1 and writes its
                // final carry at that offset plus the half count, one below this length.
                int[] product = new int[(halves.Length + (2 * otherWords.Length))];
                int index = 0;
                for (; (index < otherWords.Length); index = (index + 1)) {
                    BigInteger.MultiplyAccumulate((otherWords[index] & 65535), (2 * index), halves, product);
                    // Masking with -65536 and shifting as uint takes the top 16 bits without sign
                    // extension.
                    BigInteger.MultiplyAccumulate(((int)(((uint)(otherWords[index] & -65536)) >> 16)), ((2 * index) 
                                    + 1), halves, product);
                }
                BigInteger result = new BigInteger((this.sign * other.sign), BigInteger.JoinHalfWords(product));
                return result;
            }
        }
        
        /// <summary>
        /// Each 32-bit word becomes two entries, low half first; 0x12345678 becomes 0x5678 and then
        /// 0x1234.
        /// </summary>
        private static int[] SplitToHalfWords(int[] words) {
            int[] halves = new int[(words.Length * 2)];
            int index = 0;
            for (; (index < words.Length); index = (index + 1)) {
                halves[(index * 2)] = (words[index] & 65535);
                int high = ((int)(((uint)(words[index] & -65536)) >> 16));
                int highIndex = ((index * 2) + 1);
                halves[highIndex] = high;
            }
            return halves;
        }
        
        /// <summary>
        /// Packs 16-bit pieces back into words after dropping high zero pieces; an odd count leaves
        /// a last word made of a single low half. Example: pieces {0x5678, 0x1234, 0x9} give words
        /// {0x12345678, 0x9}.
        /// </summary>
        private static int[] JoinHalfWords(int[] halves) {
            int length = BigInteger.NonZeroLength(halves);
            bool even = ((length % 2) == 0);
            int[] words = new int[((length + 1) / 2)];
            int fullWords;
            if (even) {
                fullWords = words.Length;
            }
            else {
                fullWords = (words.Length - 1);
            }
            int index = 0;
            for (; (index < fullWords); index = (index + 1)) {
                int halfIndex = (index * 2);
                // The low piece is below 65536, so adding it to the shifted high piece fills the
                // low 16 bits exactly as an OR would.
                words[index] = ((halves[(halfIndex + 1)] << 16) 
                            + halves[halfIndex]);
            }
            if (!even) {
                words[(words.Length - 1)] = halves[(length - 1)];
            }
            return words;
        }
        
        /// <summary>
        /// Adds halves times a 16-bit factor into product, starting at offset, and leaves every
        /// touched entry below 65536. Each term is at most 65535 * 65535 + 65535 + 65535 =
        /// 4294967295, which wraps the int in an unchecked context but fits in 32 unsigned bits, so
        /// the uint shift still yields the right carry.
        /// </summary>
        internal static void MultiplyAccumulate(int factor, int offset, int[] halves, int[] product) {
            int carry = 0;
            int index = 0;
            for (; (index < halves.Length); index = (index + 1)) {
                int value = (((halves[index] 
                            * factor) 
                            + product[(offset + index)]) 
                            + carry);
                product[(offset + index)] = (value & 65535);
                carry = ((int)(((uint)(value)) >> 16));
            }
            // Offsets rise by one per call in Multiply, so no earlier call reaches this slot; the
            // carry is therefore stored rather than added.
            product[(offset + halves.Length)] = carry;
        }
        
        public BigInteger Negate() {
            BigInteger negated = new BigInteger(-this.sign, this.magnitude);
            return negated;
        }
        
        public BigInteger Square() {
            BigInteger square = this.Multiply(this);
            return square;
        }
        
        /// <summary>
        /// Square-and-multiply over the exponent's bits from lowest to highest. Example: exponent 5
        /// (binary 101) multiplies result by x, squares power to x^2 and then x^4, multiplies
        /// result by x^4 to get x^5, and stops. Exponent 0 returns One, 1 returns this, and a
        /// negative exponent throws.
        /// </summary>
        public BigInteger Pow(int exponent) {
            if ((exponent < 0)) {
                ArithmeticException error = new ArithmeticException("Negative exponent");
                throw error;
            }
            else if ((exponent == 0)) {
                return BigInteger.One;
            }
            else if ((exponent == 1)) {
                return this;
            }
            BigInteger power = this;
            BigInteger result = BigInteger.One;
            for (; (exponent != 0); exponent = (exponent >> 1)) {
                if (((exponent & 1) != 0)) {
                    result = result.Multiply(power);
                }
                power = power.Square();
            }
            return result;
        }
        
        public int Signum() {
            return this.sign;
        }
        
        /// <summary>
        /// Sums each word, read as non-negative, times WordPower of its index, starting at the
        /// index that sA.wR.a gives for 0 and the length minus 3; the sign is applied at the end,
        /// and zero returns 0.
        /// </summary>
        public double ToDouble() {
            if ((this.sign == 0)) {
                return 0;
            }
            double result = 0;
            int index = sA.wR.a(0, (this.magnitude.Length - 3), 917, 976);
            for (; (index < this.magnitude.Length); index = (index + 1)) {
                int word = this.magnitude[index];
                double value;
                if ((word >= 0)) {
                    value = word;
                }
                else {
                    // A negative int here is a word with its top bit set, so WordPowers[1] is
                    // added to it before scaling.
                    value = (word + BigInteger.WordPowers[1]);
                }
                double scaled = (value * BigInteger.WordPower(index));
                result = (result + scaled);
            }
            if ((this.sign < 0)) {
                return -result;
            }
            return result;
        }
        
        /// <summary>
        /// Checks the cache first; an index past the table is computed with Ac.h on each call and
        /// never stored. Inside the table, an empty slot is filled from the slot below when that
        /// one is filled, otherwise with Ac.h, and is stored either way.
        /// </summary>
        private static double WordPower(int exponent) {
            if ((exponent < BigInteger.WordPowers.Length)) {
                if ((BigInteger.WordPowers[exponent] != 0)) {
                    double cached = BigInteger.WordPowers[exponent];
                    return cached;
                }
            }
            else {
                double uncached = Ac.h(BigInteger.WordPowers[1], exponent, '̞', '̄');
                return uncached;
            }
            // Filling upward one slot at a time lets each power come from one multiplication of
            // the previous power by WordPowers[1].
            if ((BigInteger.WordPowers[(exponent - 1)] != 0)) {
                double next = (BigInteger.WordPowers[(exponent - 1)] * BigInteger.WordPowers[1]);
                BigInteger.WordPowers[exponent] = next;
                return next;
            }
            double computed = Ac.h(BigInteger.WordPowers[1], exponent, '͐', '͊');
            BigInteger.WordPowers[exponent] = computed;
            return computed;
        }
        
        /// <summary>
        /// Combines the lowest two words as an unsigned 64-bit value and applies the sign; higher
        /// words are not read, and FitsInLong tells whether the value is small enough. Example:
        /// sign -1 with words {5, 1} gives -(4294967296 + 5) = -4294967301.
        /// </summary>
        public long ToLong() {
            switch (this.magnitude.Length) {
                case 1:
                    return (this.sign * BigInteger.UnsignedToLong(this.magnitude[0]));
                case 0:
                    return 0L;
                default:
                    return (this.sign 
                                * ((((long)(this.magnitude[1])) << 32) 
                                + BigInteger.UnsignedToLong(this.magnitude[0])));
            }
        }
        
        /// <summary>
        /// Masks off the sign extension, so -1 becomes 4294967295.
        /// </summary>
        private static long UnsignedToLong(int value) {
            return (4294967295L & value);
        }
        
        /// Интерпритирует масив ints как BigInteger с основаниемint 16
        /// и возвращает его строковое представление.
        public override string ToString() {
            string text = this.ToHexString();
            return text;
        }
        
        /// Интерпритирует масив ints как BigInteger с основаниемint 16
        /// и возвращает его строковое представление.
        internal string ToHexString() {
            // Zero returns "0" without touching the words. Every word below the top is walked
            // through exactly eight 4-bit nibbles, lowest first, so inner zero digits are kept;
            // the top word's loop stops once its remaining bits are zero.
            if ((this.sign == 0)) {
                return "0";
            }
            System.Text.StringBuilder digits = new System.Text.StringBuilder((this.magnitude.Length 
                                    * 11));
            int index = 0;
            for (; (index < (this.magnitude.Length - 1)); index = (index + 1)) {
                int word = this.magnitude[index];
                int nibble = 0;
                for (; (nibble < 8); nibble = (nibble + 1)) {
                    Ypt.boI.boM.m<System.Text.StringBuilder, string>(digits, BigInteger.HexDigit((word & 15)), 'ŭ', 286);
                    word = ((int)(((uint)(word)) >> 4));
                }
            }
            int top = this.magnitude[(this.magnitude.Length - 1)];
            for (; (top != 0); top = ((int)(((uint)(top)) >> 4))) {
                Ypt.boI.boM.m<System.Text.StringBuilder, string>(digits, BigInteger.HexDigit((top & 15)), 'ę', 362);
            }
            if ((this.sign < 0)) {
                OJ.L<System.Text.StringBuilder>(digits, '-', 576, 632);
            }
            // The characters gathered in digits are walked from last to first into reversed, which
            // turns the lowest-first collection order around.
            char[] characters = Ds.bTV.T<string>(Bm.D<object>(digits, 975, 946), 394, 508);
            System.Text.StringBuilder reversed = new System.Text.StringBuilder();
            int position = characters.Length - 1;
            for (; (position >= 0); position = (position - 1)) {
                char character = characters[position];
                OJ.L<System.Text.StringBuilder>(reversed, character, 528, 552);
            }
            return reversed.ToString();
        }
        
        /// <summary>
        /// Maps 0 to 15 to one hex digit, with values below 10 going through Ytl.t; callers mask
        /// with 15, so only other values such as 16 reach the ArgumentException.
        /// </summary>
        private static string HexDigit(int value) {
            if ((value < 10)) {
                return Ytl.t(value, 517, 527);
            }
            else if ((value == 10)) {
                return "a";
            }
            else if ((value == 11)) {
                return "b";
            }
            else if ((value == 12)) {
                return "c";
            }
            else if ((value == 13)) {
                return "d";
            }
            else if ((value == 14)) {
                return "e";
            }
            else if ((value == 15)) {
                return "f";
            }
            ArgumentException error = new ArgumentException();
            throw error;
        }
        
        /// <summary>
        /// Casts and delegates. An argument that is not a BigInteger throws InvalidCastException,
        /// and null fails inside CompareTo when its sign is read.
        /// </summary>
        public int CompareTo(object other) {
            BigInteger value = ((BigInteger)(other));
            int result = this.CompareTo(value);
            return result;
        }
        
        public int CompareTo(BigInteger other) {
            // Signs decide first through YJ.r. With equal nonzero signs the magnitude result is
            // multiplied by the sign, so comparing -7 with -3 yields the negation of comparing
            // magnitudes 7 and 3.
            int signComparison = YJ.r(this.sign, other.sign);
            if ((signComparison != 0)) {
                return signComparison;
            }
            else if ((this.sign == 0)) {
                return 0;
            }
            int result = (this.sign 
                        * BigInteger.CompareMagnitudes(this, other));
            return result;
        }
        
        /// <summary>
        /// Word count decides first, which holds only because magnitudes are kept free of high zero
        /// words; equal counts compare from the top word down and stop at the first difference.
        /// </summary>
        private static int CompareMagnitudes(BigInteger left, BigInteger right) {
            int lengthComparison = YJ.r(left.magnitude.Length, right.magnitude.Length);
            if ((lengthComparison == 0)) {
                int index = (left.magnitude.Length - 1);
                for (; (index >= 0); index = (index - 1)) {
                    int wordComparison = BigInteger.CompareUnsigned(left.magnitude[index], right.magnitude[index]);
                    if ((wordComparison != 0)) {
                        return wordComparison;
                    }
                }
                return 0;
            }
            else {
                return lengthComparison;
            }
        }
        
        /// <summary>
        /// Orders ints as unsigned 32-bit values. A negative int has its top bit set, so it
        /// outranks any non-negative one, and when both top bits match the signed order equals the
        /// unsigned order. Example: -1 (0xFFFFFFFF) compared with 5 gives 1.
        /// </summary>
        private static int CompareUnsigned(int left, int right) {
            if ((left < 0)) {
                if ((right >= 0)) {
                    return 1;
                }
                else {
                    int bothHigh = YJ.r(left, right);
                    return bothHigh;
                }
            }
            else if ((right >= 0)) {
                int bothLow = YJ.r(left, right);
                return bothLow;
            }
            return -1;
        }
        
        /// <summary>
        /// One word or none always fits; two words fit only while the top bit of the high word is
        /// clear, which keeps the magnitude below 2^63.
        /// </summary>
        internal bool FitsInLong() {
            if ((this.magnitude.Length < 2)) {
                return true;
            }
            bool fits = ((this.magnitude.Length == 2) 
                        && ((this.magnitude[1] & int.MinValue) == 0));
            return fits;
        }
        
        public override bool Equals(object obj) {
            if ((this == obj)) {
                return true;
            }
            if ((obj == null)) {
                return false;
            }
            // After the reference and null checks, the YxB.n and Em.h results for the two objects
            // must match before the cast; then the sign, the word count and vl.k on the two arrays
            // decide.
            if ((YxB.n<object>(this, 971, 1005) == Em.h<object>(obj, 789, 882))) {
                BigInteger other = ((BigInteger)(obj));
                if ((this.sign == other.sign)) {
                    if ((this.magnitude.Length == other.magnitude.Length)) {
                        bool equal = vl.k(this.magnitude, other.magnitude);
                        return equal;
                    }
                }
                return false;
            }
            return false;
        }
        
        public override int GetHashCode() {
            // Folds the words lowest first as hash * 31 + word, wrapping in an unchecked context,
            // and then multiplies by the sign, so Zero hashes to 0. Example: words {2, 1} with
            // sign 1 give 31 * 2 + 1 = 63.
            int hash = 0;
            int index = 0;
            for (; (index < this.magnitude.Length); index = (index + 1)) {
                hash = ((31 * hash) 
                            + this.magnitude[index]);
            }
            int result = (this.sign * hash);
            return result;
        }
        
        /// <summary>
        /// Returns the stored array itself, not a copy.
        /// </summary>
        internal int[] GetMagnitude() {
            return this.magnitude;
        }
        
        internal static int SignOf(long value) {
            if ((value < 0)) {
                return -1;
            }
            else if ((value == 0)) {
                return 0;
            }
            return 1;
        }
        
        /// <summary>
        /// Counts down from the end past zero entries. The array must contain a nonzero entry,
        /// because an all-zero one drives the index below zero and throws IndexOutOfRangeException.
        /// </summary>
        private static int NonZeroLength(int[] words) {
            int length = words.Length;
            for (; (words[(length - 1)] == 0); length = (length - 1)) {}
            return length;
        }
        
        /// <summary>
        /// Returns -1 for an empty or all-zero array, which Truncate then turns into an empty
        /// magnitude.
        /// </summary>
        private static int LastNonZeroIndex(int[] words) {
            int index = (words.Length - 1);
            for (; ((index >= 0) 
                        && (words[index] == 0)); index = (index - 1)) {}
            return index;
        }
        
        /// <summary>
        /// Copies entries 0 through lastIndex into a new array of lastIndex + 1 entries.
        /// </summary>
        private static int[] Truncate(int[] words, int lastIndex) {
            int[] truncated = new int[(lastIndex + 1)];
            Array.Copy(words, truncated, truncated.Length);
            int[] result = truncated;
            return result;
        }
    }
}
