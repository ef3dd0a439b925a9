/*
 * Immutable integer of any size, stored as a sign (-1, 0 or 1) and a little-endian array of 32-bit
 * words read as unsigned, with no zero words at the high end. Add and Subtract branch on the signs
 * and then call AddMagnitudes or SubtractMagnitudes, which ripple a carry or borrow word by word.
 * Multiply works in 16-bit half-words so that every partial product fits in 32 bits. Comparison,
 * hashing and equality depend on the trimmed form that the array constructor enforces, and the
 * conversions to double, long and hex text read the words directly.
 */
using System;

internal class LargeInteger {
    /// <summary>
    /// Static field initializers run before the static constructor body, but FromLong never reads
    /// wordPowers, so building these two values first does not depend on that table.
    /// </summary>
    internal static readonly LargeInteger Zero = FromLong(0L);
    internal static readonly LargeInteger One = FromLong(1L);
    /// <summary>
    /// Caches 2^(32*i) for i below 20. Only entries 0 and 1 are filled up front; GetWordPower fills
    /// the others on demand, and 0.0 marks an entry not yet computed.
    /// </summary>
    private static readonly double[] wordPowers;
    private readonly int sign;
    private readonly int[] magnitude;
    private const long WordMask = 0xffffffffL;

    static LargeInteger() {
        double[] numArray = new double[20];
        numArray[0] = 1.0;
        numArray[1] = Math.Pow(2.0, (double) 0x20);
        wordPowers = numArray;
    }

    public static LargeInteger FromLong(long value) {
        return new LargeInteger(value);
    }

    private LargeInteger(long value) {
        this.sign = SignOf(value);
        if (this.sign == 0) {
            this.magnitude = new int[0];
        } else {
            // Splits the absolute value into a low and a high 32-bit word and leaves out a zero
            // high word, e.g. 0x1_0000_0002 becomes [2, 1] and 7 becomes [7].
            long num = (value > 0L) ? value : -value;
            int num2 = (int) (num >> 0x20);
            this.magnitude = (num2 == 0) ? new int[] { (int) (num & WordMask) } : new int[] { (int) (num & WordMask), num2 };
        }
    }

    internal LargeInteger(int sign, int[] magnitude) {
        int num;
        this.sign = sign;
        // Drops zero words at the high end so that word counts can be compared directly. The given
        // array is stored without copying unless trimming is needed, and an all-zero array becomes
        // empty because HighestNonZeroIndex returns -1.
        if ((magnitude.Length != 0) && (magnitude[magnitude.Length - 1] == 0)) {
            num = HighestNonZeroIndex(magnitude);
            this.magnitude = (num == (magnitude.Length - 1)) ? magnitude : Truncate(magnitude, num);
        } else {
            this.magnitude = magnitude;
        }
    }

    public virtual LargeInteger Add(LargeInteger other) {
        if (this.sign == 0) {
            return other;
        }
        if (other.sign == 0) {
            return this;
        }
        // With mixed signs the result takes this.sign, negated when the other magnitude is larger.
        // For 3 + (-5), 3 < 5 yields -(5 - 3) = -2; equal magnitudes give Zero.
        if (this.sign != other.sign) {
            int resultSign;
            if (this.sign < 0) {
                resultSign = this.sign;
            }
            else {
                resultSign = -other.sign;
            }
            int num = CompareMagnitudes(this, other);
            if (num < 0) {
                return new LargeInteger(-resultSign, SubtractMagnitudes(other.magnitude, this.magnitude));
            }
            if (num > 0) {
                return new LargeInteger(resultSign, SubtractMagnitudes(this.magnitude, other.magnitude));
            }
            return Zero;
        }
        return new LargeInteger(this.sign, AddMagnitudes(this.magnitude, other.magnitude));
    }

    public virtual LargeInteger Subtract(LargeInteger other) {
        if (this.sign == 0) {
            return other.Negate();
        }
        if (other.sign == 0) {
            return this;
        }
        // Different signs mean the magnitudes add and the result keeps this sign: 3 - (-5) = 8 and
        // -3 - 5 = -8.
        if (this.sign != other.sign) {
            return new LargeInteger(this.sign, AddMagnitudes(this.magnitude, other.magnitude));
        }
        // Same signs: the smaller magnitude is taken from the larger, and the sign is negated when
        // the other value is bigger, e.g. 3 - 5 = -(5 - 3).
        int num = CompareMagnitudes(this, other);
        if (num < 0) {
            return new LargeInteger(-this.sign, SubtractMagnitudes(other.magnitude, this.magnitude));
        }
        if (num > 0) {
            return new LargeInteger(this.sign, SubtractMagnitudes(this.magnitude, other.magnitude));
        }
        return Zero;
    }

    /// <summary>
    /// Swaps the arguments so the first is never shorter. The result gains one extra word only when
    /// a carry leaves the top word.
    /// </summary>
    private static int[] AddMagnitudes(int[] longer, int[] shorter) {
        if (longer.Length < shorter.Length) {
            return AddMagnitudes(shorter, longer);
        }
        int[] numArray = new int[longer.Length];
        int num = 0;
        for (int i = 0; i < shorter.Length; i++) {
            int num3 = shorter[i];
            int num4 = longer[i];
            int num2 = (num3 + num4) + num;
            numArray[i] = num2;
            // Finds the carry out of bit 31 without wider arithmetic: it is set when both inputs
            // have that bit, or when either has it and the sum does not. The uint shift turns that
            // bit into 0 or 1.
            num = (int) ((uint) ((num3 & num4) | ((num3 | num4) & ~num2)) >> 0x1f);
        }
        for (int j = shorter.Length; j < longer.Length; j++) {
            int num5 = longer[j];
            int num2 = num5 + num;
            numArray[j] = num2;
            // Past the shorter array only the word plus the carry remains, so a carry occurs
            // exactly when the word's top bit is set and the sum's is clear, as in 0xFFFFFFFF + 1
            // = 0.
            num = (int) ((uint) (num5 & ~num2) >> 0x1f);
        }
        if (num != 0) {
            int[] numArray2 = new int[numArray.Length + 1];
            Array.Copy(numArray, 0, numArray2, 0, numArray.Length);
            numArray = numArray2;
            numArray[longer.Length] = num;
        }
        return numArray;
    }

    /// <summary>
    /// Expects the minuend's magnitude to be at least the subtrahend's, which Add and Subtract
    /// check with CompareMagnitudes first. Zero high words in the result are trimmed afterwards by
    /// the constructor.
    /// </summary>
    private static int[] SubtractMagnitudes(int[] minuend, int[] subtrahend) {
        int[] numArray = new int[minuend.Length];
        int num = 0;
        for (int i = 0; i < subtrahend.Length; i++) {
            int num3 = minuend[i];
            int num4 = subtrahend[i];
            int num2 = (num3 - num4) - num;
            numArray[i] = num2;
            // Finds the borrow out of bit 31: it is set when the subtrahend has the top bit and
            // the minuend does not, or when both top bits agree and the difference has the bit
            // set.
            num = (int) ((uint) ((~num3 & num4) | (~(num3 ^ num4) & num2)) >> 0x1f);
        }
        for (int j = subtrahend.Length; j < minuend.Length; j++) {
            int num5 = minuend[j];
            int num2 = num5 - num;
            numArray[j] = num2;
            num = (int) ((uint) (~num5 & num2) >> 0x1f);
        }
        if (num != 0) {
            numArray[minuend.Length] = num;
        }
        return numArray;
    }

    public virtual LargeInteger Multiply(LargeInteger other) {
        if ((this.sign != 0) && (other.sign != 0)) {
            int[] otherMagnitude = other.magnitude;
            // Splits this value into 16-bit half-words and passes each half of every word of the
            // other value to MultiplyAddShifted at half-word offset 2*i or 2*i+1, so tmp builds up
            // the product as half-words. A zero on either side returns Zero at once.
            int[] numArray = SplitToHalfWords(this.magnitude);
            // Twice the word count of each factor is enough room: the last row starts at offset
            // 2m-1 and writes up to index 2m-1+2n, where m is the other value's word count and n
            // is this value's.
            int[] tmp = new int[numArray.Length + (2 * otherMagnitude.Length)];
            for (int i = 0; i < otherMagnitude.Length; i++) {
                MultiplyAddShifted(otherMagnitude[i] & 0xffff, 2 * i, numArray, tmp);
                MultiplyAddShifted((int) ((uint) (otherMagnitude[i] & -65536) >> 0x10), (2 * i) + 1, numArray, tmp);
            }
            return new LargeInteger(this.sign * other.sign, JoinHalfWords(tmp));
        }
        return Zero;
    }

    private static int[] SplitToHalfWords(int[] words) {
        int[] numArray = new int[words.Length * 2];
        for (int i = 0; i < words.Length; i++) {
            numArray[i * 2] = words[i] & 0xffff;
            numArray[(i * 2) + 1] = (int) ((uint) (words[i] & -65536) >> 0x10);
        }
        return numArray;
    }

    /// <summary>
    /// Trims zero half-words, then joins pairs of 16-bit digits into 32-bit words. With an odd
    /// count the last word holds one half, e.g. [0x1234, 0x5678, 0x9] becomes [0x56781234, 0x9].
    /// </summary>
    private static int[] JoinHalfWords(int[] halfWords) {
        int num = TrimmedLength(halfWords);
        bool flag = (num % 2) == 0;
        int[] array = new int[(num + 1) / 2];
        int num2 = flag ? array.Length : (array.Length - 1);
        for (int i = 0; i < num2; i++) {
            int num3 = i * 2;
            array[i] = (halfWords[num3 + 1] << 0x10) + halfWords[num3];
        }
        if (!flag) {
            array[array.Length - 1] = halfWords[num - 1];
        }
        return array;
    }

    /// <summary>
    /// Adds factor times halfWords into result from offset onward, keeping each slot below 2^16 and
    /// carrying the upper 16 bits forward. The largest step is 0xFFFF*0xFFFF + 0xFFFF + 0xFFFF =
    /// 2^32 - 1, which fits only as unsigned, hence the uint shift.
    /// </summary>
    internal static void MultiplyAddShifted(int factor, int offset, int[] halfWords, int[] result) {
        int num2 = 0;
        for (int i = 0; i < halfWords.Length; i++) {
            int num = ((halfWords[i] * factor) + result[offset + i]) + num2;
            result[offset + i] = num & 0xffff;
            num2 = (int) ((uint) num >> 0x10);
        }
        // This slot lies past everything that earlier rows wrote, so assigning instead of adding
        // loses nothing.
        result[offset + halfWords.Length] = num2;
    }

    public virtual LargeInteger Negate() {
        return new LargeInteger(-this.sign, this.magnitude);
    }

    public virtual LargeInteger Square() {
        return this.Multiply(this);
    }

    public virtual LargeInteger Pow(int exponent) {
        if (exponent < 0) {
            throw new ArithmeticException("Negative exponent");
        }
        if (exponent == 0) {
            return One;
        }
        if (exponent == 1) {
            return this;
        }
        // Square-and-multiply over the exponent's bits. For 5 (binary 101) result becomes x while
        // the power goes to x^2 and then x^4, and the last set bit gives x * x^4 = x^5.
        LargeInteger power = this;
        LargeInteger result = One;
        for (int i = exponent; i != 0; i = i >> 1) {
            if ((i & 1) != 0) {
                result = result.Multiply(power);
            }
            power = power.Square();
        }
        return result;
    }

    public virtual int Signum() {
        return this.sign;
    }

    public virtual double ToDouble() {
        if (this.sign == 0) {
            return 0.0;
        }
        double num = 0.0;
        // Only the three most significant words contribute, e.g. for magnitude [a, b, c, d] the
        // sum uses b, c and d scaled by 2^32, 2^64 and 2^96.
        for (int i = Math.Max(0, this.magnitude.Length - 3); i < this.magnitude.Length; i++) {
            int num3 = this.magnitude[i];
            // A word with its top bit set is negative as an int, so 2^32 is added back to read it
            // as unsigned.
            double num2 = ((num3 < 0) ? (num3 + wordPowers[1]) : ((double) num3)) * GetWordPower(i);
            num += num2;
        }
        if (this.sign < 0) {
            return -num;
        }
        return num;
    }

    /// <summary>
    /// Returns 2^(32*index). Beyond the table it is computed on every call; inside the table an
    /// entry is filled from the previous one when that is known, otherwise with Math.Pow.
    /// </summary>
    private static double GetWordPower(int index) {
        if (index >= wordPowers.Length) {
            return Math.Pow(wordPowers[1], (double) index);
        }
        if (wordPowers[index] != 0.0) {
            return wordPowers[index];
        }
        if (wordPowers[index - 1] != 0.0) {
            wordPowers[index] = wordPowers[index - 1] * wordPowers[1];
            return wordPowers[index];
        }
        double num = Math.Pow(wordPowers[1], (double) index);
        wordPowers[index] = num;
        return num;
    }

    /// <summary>
    /// Combines at most the two lowest words; any higher words are not read.
    /// </summary>
    public virtual long ToLong() {
        switch (this.magnitude.Length) {
            case 0:
                return 0L;

            case 1:
                return (this.sign * ToUnsignedLong(this.magnitude[0]));
        }
        return (this.sign * ((((long) this.magnitude[1]) << 0x20) + ToUnsignedLong(this.magnitude[0])));
    }

    /// <summary>
    /// Masks to the low 32 bits so that a negative int reads as its unsigned value.
    /// </summary>
    private static long ToUnsignedLong(int word) {
        return (WordMask & ((long) word));
    }

    public override string ToString() {
        return this.ToHexString();
    }

    /// <summary>
    /// Builds the digits least significant first: each lower word gives exactly eight zero-padded
    /// digits, the top word only its significant ones, then '-' if negative, and the buffer is
    /// reversed. For [0xA, 0x1] the buffer is a0000000 followed by 1, which reverses to 10000000a.
    /// </summary>
    internal virtual string ToHexString() {
        if (this.sign == 0) {
            return "0";
        }
        int num;
        int num2;
        System.Text.StringBuilder builder = new System.Text.StringBuilder(this.magnitude.Length * 11);
        for (num = 0; num < (this.magnitude.Length - 1); num++) {
            num2 = this.magnitude[num];
            for (int i = 0; i < 8; i++) {
                builder.Append(HexDigit(num2 & 15));
                num2 = (int) ((uint) num2 >> 4);
            }
        }
        for (num = this.magnitude[this.magnitude.Length - 1]; num != 0; num = (int) ((uint) num >> 4)) {
            builder.Append(HexDigit(num & 15));
        }
        if (this.sign < 0) {
            builder.Append('-');
        }
        char[] array = builder.ToString().ToCharArray();
        System.Text.StringBuilder builder2 = new System.Text.StringBuilder();
        for (int j = array.Length - 1; j >= 0; j--) {
            char ch = array[j];
            builder2.Append(ch);
        }
        return builder2.ToString();
    }

    /// <summary>
    /// Maps 0 to 15 to a lower-case digit and throws for any other value; both callers mask with 15
    /// first.
    /// </summary>
    private static string HexDigit(int value) {
        if (value < 10) {
            return Convert.ToString(value);
        }
        if (value == 10) {
            return "a";
        }
        if (value == 11) {
            return "b";
        }
        if (value == 12) {
            return "c";
        }
        if (value == 13) {
            return "d";
        }
        if (value == 14) {
            return "e";
        }
        if (value != 15) {
            throw new ArgumentException();
        }
        return "f";
    }

    public virtual int CompareTo(object other) {
        return this.CompareValue((LargeInteger) other);
    }

    /// <summary>
    /// The signs decide first. With equal non-zero signs the magnitude result is multiplied by the
    /// sign, so -7 compares below -3.
    /// </summary>
    public virtual int CompareValue(LargeInteger other) {
        int num = zaldaNia.Algorithms.Util.Comparers.CompareInts(this.sign, other.sign);
        if (num != 0) {
            return num;
        }
        if (this.sign == 0) {
            return 0;
        }
        return (this.sign * CompareMagnitudes(this, other));
    }

    /// <summary>
    /// The word count decides first, which works only because the constructors trim zero high
    /// words. Equal lengths are compared word by word from the most significant down, as unsigned.
    /// </summary>
    private static int CompareMagnitudes(LargeInteger first, LargeInteger second) {
        int num = zaldaNia.Algorithms.Util.Comparers.CompareInts(first.magnitude.Length, second.magnitude.Length);
        if (num != 0) {
            return num;
        }
        for (int i = first.magnitude.Length - 1; i >= 0; i--) {
            int num3 = CompareUnsigned(first.magnitude[i], second.magnitude[i]);
            if (num3 != 0) {
                return num3;
            }
        }
        return 0;
    }

    /// <summary>
    /// A negative int has its top bit set and so is the larger unsigned value. When both top bits
    /// agree, signed order matches unsigned order.
    /// </summary>
    private static int CompareUnsigned(int first, int second) {
        if (first < 0) {
            if (second >= 0) {
                return 1;
            }
            return zaldaNia.Algorithms.Util.Comparers.CompareInts(first, second);
        }
        if (second < 0) {
            return -1;
        }
        return zaldaNia.Algorithms.Util.Comparers.CompareInts(first, second);
    }

    /// <summary>
    /// True for zero or one word, or for two words whose high word has its top bit clear.
    /// </summary>
    internal virtual bool FitsInInt32() {
        return ((this.magnitude.Length < 2) || ((this.magnitude.Length == 2) && ((this.magnitude[1] & 0x80000000L) == 0L)));
    }

    public override bool Equals(object other) {
        if (this == other) {
            return true;
        }
        if ((other == null) || (base.GetType() != other.GetType())) {
            return false;
        }
        LargeInteger otherInteger = (LargeInteger) other;
        return ((this.sign == otherInteger.sign) && ((this.magnitude.Length == otherInteger.magnitude.Length) && ArrayUtilities.IntArraysEqual(this.magnitude, otherInteger.magnitude)));
    }

    /// <summary>
    /// Folds the words with multiplier 31 and scales by the sign, so zero hashes to 0 and negating
    /// a value negates its hash.
    /// </summary>
    public override int GetHashCode() {
        int num = 0;
        for (int i = 0; i < this.magnitude.Length; i++) {
            num = (0x1f * num) + this.magnitude[i];
        }
        return (this.sign * num);
    }

    /// <summary>
    /// Returns the internal array itself, so changing it changes this value.
    /// </summary>
    internal virtual int[] GetMagnitude() {
        return this.magnitude;
    }

    internal static int SignOf(long value) {
        if (value == 0L) {
            return 0;
        }
        if (value >= 0L) {
            return 1;
        }
        return -1;
    }

    /// <summary>
    /// Counts back past trailing zero entries. The array must hold a non-zero entry, which
    /// Multiply's product of two non-zero values provides.
    /// </summary>
    private static int TrimmedLength(int[] words) {
        int num = words.Length;
        while (words[num - 1] == 0) {
            num--;
        }
        return num;
    }

    private static int HighestNonZeroIndex(int[] words) {
        int num = words.Length - 1;
        while (num >= 0) {
            if (words[num] != 0) {
                return num;
            }
            num--;
        }
        return -1;
    }

    /// <summary>
    /// Copies the words up to and including lastIndex into a new array.
    /// </summary>
    private static int[] Truncate(int[] words, int lastIndex) {
        int[] destinationArray = new int[lastIndex + 1];
        Array.Copy(words, 0, destinationArray, 0, destinationArray.Length);
        return destinationArray;
    }
}
