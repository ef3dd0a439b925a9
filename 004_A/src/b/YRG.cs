using System;
using System.Text;

namespace b
{
/// <summary>
/// Provides a limited amount of arbitrary precision integer arithmetic.
///
/// This code is really not supposed to be used by any one else because of its inefficiency.
///
/// The magnitude is stored as an integer array, whereby the lowest-order integer stores the
/// first 32 bits of the magnitude. Each integer is read as an unsigned 32-bit value.
/// </summary>
internal sealed class YRG
{
    internal static readonly YRG t;

    internal static readonly YRG M;

    private static readonly double[] basePowers;

    private readonly int signum;

    private readonly int[] magnitude;

    /// <summary>
    /// Order matters: t and M are built through l, which reads no static state, and basePowers must
    /// exist before Rf or PowerOfBase run.
    /// </summary>
    static YRG()
    {
        t = l(0L);
        M = l(1L);
        basePowers = new double[20];
        // Only slots 0 and 1 are seeded; PowerOfBase fills the rest on demand, treating 0.0 as
        // "not yet computed".
        basePowers[0] = 1;
        basePowers[1] = Ybi.FSm.h(2.0, 32.0, 903, 1012);
    }

    /// <summary>
    ///Creates an instance from a long value.
    ///@param value long
    /// </summary>
    public static YRG l(long value)
    {
        return new YRG(value);
    }

    /// <summary>
    ///private constructor from long.
    ///@param value long
    /// </summary>
    private YRG(long value)
    {
        // A zero value keeps an empty magnitude, so every zero instance has length 0 and compares
        // equal to t.
        signum = ao(value);
        if (signum == 0)
        {
            magnitude = new int[0];
            return;
        }
        // For long.MinValue the negation stays negative, but the mask and shift below still yield
        // its 2^63 magnitude as unsigned words.
        long absolute = value > 0L ? value : -value;

        int high = (int) (absolute >> 32);
        // The high word is dropped when zero so the magnitude never carries a leading zero word; 5
        // becomes {5}, 2^32 becomes {0, 1}.
        int[] words = high != 0
                ? new[]
                      {
                          (int) (absolute & 0xFFFFFFFF), high
                      }
                : new[]
                      {
                          (int) (absolute & 0xFFFFFFFF)
                      };
        magnitude = words;
    }

    /// <summary>
    ///constructor from signum and magnitude
    ///@param sign signum value
    ///@param words the magnitude of this YRG
    /// </summary>
    internal YRG(int sign, int[] words)
    {
        signum = sign;
        // Callers may pass arrays with trailing zero words; these are cut off so Length-based
        // comparison and equality stay valid.
        if (words.Length == 0 || words[words.Length - 1] != 0)
        {
            magnitude = words;
            return;
        }
        int last = LastNonZeroIndex(words);
        // If every word is zero, last is -1 and the result is an empty array, but signum is kept
        // as passed.
        magnitude = last == words.Length - 1 ? words : Truncate(words, last);
    }

    /// <summary>
    ///Returns a {@code YRG} whose value is {@code (this + val)}.
    ///
    ///@param  val value to be added to {@code this}.
    ///@return {@code this + val}
    /// </summary>
    public YRG H(YRG other)
    {
        if (signum == 0)
        {
            return other;
        }
        if (other.signum != 0)
        {
            if (signum != other.signum)
            {
                // The signs differ here, so the result takes the sign of whichever operand has the
                // larger magnitude.
                int resultSign;
                if (signum >= 0)
                {
                    resultSign = -other.signum;
                }
                else
                {
                    resultSign = signum;
                }
                int comparison = CompareMagnitudes(this, other);
                if (comparison >= 0)
                {
                    // Equal magnitudes with opposite signs cancel to the shared zero instance
                    // instead of an empty-magnitude value with a sign.
                    if (comparison <= 0)
                    {
                        return t;
                    }
                    return new YRG(resultSign, SubtractMagnitudes(magnitude, other.magnitude));
                }
                // The other magnitude is larger, so the operands are swapped to keep the
                // subtraction non-negative and the sign flipped.
                return new YRG(-resultSign, SubtractMagnitudes(other.magnitude, magnitude));
            }
            return new YRG(signum, AddMagnitudes(magnitude, other.magnitude));
        }
        return this;
    }

    /// <summary>
    ///Returns a {@code YRG} whose value is {@code (this - val)}.
    ///
    ///@param  val value to be subtracted from {@code this}.
    ///@return {@code this - val}
    /// </summary>
    public YRG qI(YRG other)
    {
        if (signum == 0)
        {
            return other.RM();
        }
        if (other.signum != 0)
        {
            // Same signs: the difference of magnitudes is taken, and the sign flips when the
            // right-hand magnitude is larger.
            if (signum == other.signum)
            {
                int comparison = CompareMagnitudes(this, other);
                if (comparison >= 0)
                {
                    if (comparison <= 0)
                    {
                        return t;
                    }
                    return new YRG(signum, SubtractMagnitudes(magnitude, other.magnitude));
                }
                return new YRG(-signum, SubtractMagnitudes(other.magnitude, magnitude));
            }
            // Opposite signs: magnitudes add and the sign of this is kept, e.g. 5 - (-3) = 8 and
            // -5 - 3 = -8.
            return new YRG(signum, AddMagnitudes(magnitude, other.magnitude));
        }
        return this;
    }

    /// <summary>
    ///Adds the parameters represented as int arrays.
    ///
    ///@param first first int array
    ///@param second second int array
    ///@return first + second
    /// </summary>
    private static int[] AddMagnitudes(int[] first, int[] second)
    {
        // The longer array goes first so the second loop only has to propagate the carry through
        // the remaining high words.
        if (first.Length < second.Length)
        {
            return AddMagnitudes(second, first);
        }
        int[] result = new int[first.Length];
        int carry = 0;
        int index = 0;
        for (;
             index < second.Length;
             index++)
        {
            int right = second[index];
            int left = first[index];
            int sum = right + left + carry;
            result[index] = sum;
            // Unsigned carry-out from the top bits: set when both inputs have bit 31 or either has
            // it and the sum lost it, e.g. 0xFFFFFFFF + 1 gives 0 with carry 1.
            carry = (int) ((uint) ((right & left) | ((right | left) & ~sum)) >> 31);
        }
        for (int rest = second.Length;
             rest < first.Length;
             rest++)
        {
            int word = first[rest];
            int sum = word + carry;
            result[rest] = sum;
            // The carry survives only while the word was 0xFFFFFFFF and wraps to 0.
            carry = (int) ((uint) (word & ~sum) >> 31);
        }
        // A final carry needs one more word; the result can never grow by more than one.
        if (carry != 0)
        {
            int[] extended = new int[result.Length + 1];
            Mp.D<Array, Array>(result, 0, extended, 0, result.Length, 480, 'ǉ');
            result = extended;
            result[first.Length] = carry;
        }
        return result;
    }

    /// <summary>
    ///subtracts the second int array from the first.
    ///
    ///@param minuend
    ///			first int array
    ///@param subtrahend
    ///			second int array
    ///@return minuend - subtrahend
    /// </summary>
    private static int[] SubtractMagnitudes(int[] minuend, int[] subtrahend)
    {
        // The minuend's magnitude must be at least the subtrahend's; callers check this with
        // CompareMagnitudes first.
        int[] result = new int[minuend.Length];
        int borrow = 0;
        int index = 0;
        for (;
             index < subtrahend.Length;
             index++)
        {
            int left = minuend[index];
            int right = subtrahend[index];
            int difference = left - right - borrow;
            result[index] = difference;
            // Unsigned borrow-out: set when right exceeds left, or when they share bit 31 and the
            // difference is negative, e.g. 0 - 1 gives 0xFFFFFFFF with borrow 1.
            borrow = (int) ((uint) (((~left) & right) | ((~(left ^ right)) & difference)) >> 31);
        }
        for (int rest = subtrahend.Length;
             rest < minuend.Length;
             rest++)
        {
            int word = minuend[rest];
            int difference = word - borrow;
            result[rest] = difference;
            borrow = (int) ((uint) ((~word) & difference) >> 31);
        }
        if (borrow != 0)
        {
            result[minuend.Length] = borrow;
        }
        return result;
    }

    /// <summary>
    ///Returns a {@code YRG} whose value is {@code (this *
    ///val)}.
    ///
    ///@param  val value to be multiplied by {@code this}.
    ///@return {@code this * val}
    /// </summary>
    public YRG qZ(YRG other)
    {
        if (signum == 0)
        {
            return t;
        }
        if (other.signum != 0)
        {
            int[] otherWords = other.magnitude;
            // The operands are cut into 16-bit pieces so each partial product, plus a 16-bit sum
            // and carry, fits in a 32-bit int.
            int[] halves = SplitToHalfWords(magnitude);
            // Sized for all half-word products plus one carry slot: 16-bit lengths n and 2m give n
            // + 2m.
            int[] product = new int[halves.Length + (2 * otherWords.Length)];
            for (int index = 0;
                 index < otherWords.Length;
                 index++)
            {
                // Each 32-bit word of the other operand contributes two 16-bit factors at
                // half-word offsets 2*index and 2*index + 1.
                l(otherWords[index] & 0xFFFF, 2 * index, halves, product);
                l((int) ((uint) (otherWords[index] & -0x10000) >> 16), (2 * index) + 1, halves, product);
            }
            return new YRG(signum * other.signum, JoinHalfWords(product));
        }
        return t;
    }

    /// <summary>
    ///splits each 32-bit value of the array into its lower and upper 16 bits
    ///@param words
    ///			array containing 32-bit numbers used to represent a larger number
    ///@return array of 16-bit values, little endian
    /// </summary>
    private static int[] SplitToHalfWords(int[] words)
    {
        int[] halves = new int[words.Length << 1];
        for (int index = 0;
             index < words.Length;
             index++)
        {
            halves[index << 1] = words[index] & 0xFFFF;
            halves[(index << 1) + 1] = (int) ((uint) (words[index] & -0x10000) >> 16);
        }
        return halves;
    }

    /// <summary>
    ///converts the parameter back to 32-bit representation
    ///@param halves
    ///			magnitude as 16-bit values
    ///@return an array of 32-bit integers, little endian
    /// </summary>
    private static int[] JoinHalfWords(int[] halves)
    {
        // Trailing zero half-words are ignored; the product of two non-zero values always has a
        // non-zero one, so this loop ends.
        int length = SignificantLength(halves);
        bool even = (length % 2) == 0;
        int[] words = new int[((length + 1) >> 1)];
        int fullWords;
        if (even)
        {
            fullWords = words.Length;
        }
        else
        {
            fullWords = words.Length - 1;
            // An odd count leaves one top half-word on its own, which becomes the low 16 bits of
            // the last 32-bit word.
            words[words.Length - 1] = halves[length - 1];
        }
        for (int index = 0;
             index < fullWords;
             index++)
        {
            int halfIndex = index << 1;
            words[index] = (halves[halfIndex + 1] << 16) + halves[halfIndex];
        }
        return words;
    }

    /// <summary>
    ///Multiplies an int by an int array element by element. The result is added to the result
    ///array starting at the given offset.
    ///@param factor
    ///			int
    ///@param offset
    ///			position in the result array
    ///@param halves
    ///			int array of 16-bit values
    ///@param result
    ///			int array that holds the result
    /// </summary>
    internal static void l(int factor, int offset, int[] halves, int[] result)
    {
        int carry = 0;
        for (int index = 0;
             index < halves.Length;
             index++)
        {
            // halves[index] and factor are below 2^16, so their product plus two 16-bit terms
            // stays under 2^32 and the unsigned shift keeps the carry exact.
            int value = (halves[index] * factor) + result[offset + index] + carry;
            result[offset + index] = value & 0xFFFF;
            carry = (int) ((uint) value >> 16);
        }
        // The carry goes to the next free slot; that slot is still zero because lower offsets are
        // processed first.
        result[offset + halves.Length] = carry;
    }

    /// <summary>
    ///Returns a {@code YRG} whose value is {@code -this}.
    ///
    ///@return {@code -this}.
    /// </summary>
    public YRG RM()
    {
        // The magnitude array is shared, not copied, which relies on no instance changing its
        // array.
        return new YRG(-signum, magnitude);
    }

    /// <summary>
    ///Returns a {@code YRG} whose value is {@code (this *
    ///this)}.
    ///@return {@code this * this}
    /// </summary>
    public YRG Rq()
    {
        return qZ(this);
    }

    /// <summary>
    ///Returns a {@code YRG} whose value is {@code (this ** exponent)}.
    ///
    ///@param exponent exponent to which {@code this} is raised.
    ///@return {@code this ** exponent}
    /// </summary>
    public YRG qI(int exponent)
    {
        if (exponent < 0)
        {
            throw new ArithmeticException("Negative exponent");
        }
        if (exponent == 0)
        {
            return M;
        }
        if (exponent == 1)
        {
            return this;
        }
        // Square-and-multiply: 3^5 uses 5 = 101b, so result = 3 * 3^4 = 243 with three squarings.
        YRG square = this;
        YRG result = M;
        int remaining = exponent;
        while (remaining != 0)
        {
            if ((remaining & 1) == 1)
            {
                result = result.qZ(square);
            }
            // The last iteration squares once more than needed; the extra square is thrown away.
            square = square.Rq();
            remaining >>= 1;
        }

        return result;
    }

    /// <summary>
    ///Returns the signum function of this {@code YRG}.
    ///
    ///@return -1, 0 or 1 as the value of this {@code YRG} is negative,
    ///        zero or positive.
    /// </summary>
    public int Rk()
    {
        return signum;
    }

    /// <summary>
    ///Returns the double representation of this {@code YRG}.
    ///
    ///@return The double representation of this YRG.
    /// </summary>
    public double Rf()
    {
        if (signum == 0)
        {
            return 0.0;
        }
        double result = 0.0;
        // Only the top three words are summed; lower words hardly affect the rounded double and
        // are skipped.
        int index = YCa.U(0, magnitude.Length - 3, '̩', 776);
        for (;
             index < magnitude.Length;
             index++)
        {
            int word = magnitude[index];
            double unsignedWord;
            if (word < 0)
            {
                // Negative ints hold words at or above 2^31, so adding basePowers[1] (2^32)
                // restores the unsigned value.
                unsignedWord = word + basePowers[1];
            }
            else
            {
                unsignedWord = word;
            }
            double value = unsignedWord;
            double weighted = value * PowerOfBase(index);
            result += weighted;
        }

        if (signum < 0)
        {
            return -result;
        }
        return result;
    }

    private static double PowerOfBase(int exponent)
    {
        if (exponent < basePowers.Length)
        {
            // A cached 0.0 marks an empty slot; it is filled from the previous slot or a direct
            // power and kept for later calls.
            if (basePowers[exponent] == 0.0)
            {
                if (basePowers[exponent - 1] == 0.0)
                {
                    double computed = Ybi.FSm.h(basePowers[1], exponent, 708, 695);
                    basePowers[exponent] = computed;
                    return computed;
                }
                double power = basePowers[exponent - 1] * basePowers[1];
                basePowers[exponent] = power;
                return power;
            }
            return basePowers[exponent];
        }
        // Exponents beyond the cache are computed each time and not stored.
        return Ybi.FSm.h(basePowers[1], exponent, 266, 377);
    }

    /// <summary>
    ///Returns the long representation of this {@code YRG}.
    ///
    ///@return The long representation of this {@code YRG}.
    /// </summary>
    public long RT()
    {
        switch (magnitude.Length)
        {
            case 1:
            // Magnitudes of one word fit without loss; ToUnsignedLong keeps values at or above
            // 2^31 positive.
            return signum * ToUnsignedLong(magnitude[0]);
            case 0:
            return 0;
            default:
            // Only the two low words are read; values failing Rj lose higher bits or overflow the
            // sign.
            return signum * ((((long) magnitude[1]) << 32) + ToUnsignedLong(magnitude[0]));
        }
    }

    /// <summary>
    ///Transforms a signed integer to a long.
    ///
    ///@param value value to convert
    ///@return unsigned long
    /// </summary>
    private static long ToUnsignedLong(int value)
    {
        // The mask keeps the low 32 bits, so -1 maps to 4294967295.
        return 4294967295L & value;
    }

    public override string ToString()
    {
        return RW();
    }

    /// <summary>
    ///converts this {@code YRG} to a string representation in hexadecimal.
    ///
    ///@return a string representation of {@code this} in base 16.
    /// </summary>
    internal string RW()
    {
        if (signum == 0)
        {
            return "0";
        }
        // Digits are collected least significant first and reversed at the end, so the minus sign
        // is appended last.
        StringBuilder digits = new StringBuilder(magnitude.Length*11);
        for (int index = 0;
             index < magnitude.Length - 1;
             index++)
        {
            int word = magnitude[index];
            // Lower words give exactly eight hex digits each, including leading zeros, to keep
            // place values right.
            for (int digit = 0;
                 digit < 8;
                 digit++)
            {
                digits.Append(HexDigit(word & 0xF));
                word = (int) ((uint) word >> 4);
            }
        }

        int highest = magnitude[magnitude.Length - 1];
        // Only the highest word drops its leading zeros; it is non-zero, so at least one digit is
        // written.
        while (true)
        {
            digits.Append(HexDigit(highest & 0xF));
            highest = (int) ((uint) highest >> 4);
            if (highest == 0)
            {
                break;
            }
        }
        if (signum < 0)
        {
            digits.Append('-');
        }

        char[] chars = YOM.e<string>(Cs.R<object>(digits, 'ɝ', 571), 'ò', 220);
        StringBuilder reversed = new StringBuilder();
        for (int position = chars.Length - 1;
             position >= 0;
             position--)
        {
            char character = chars[position];
            reversed.Append(character);
        }

        return reversed.ToString();
    }

    /// <summary>
    ///Returns the hexadecimal digit for a value between 0 and 15.
    ///
    ///@param value value of the digit.
    ///@return the digit as a string.
    /// </summary>
    private static string HexDigit(int value)
    {
        if (value < 10)
        {
            return YbY.E(value, 'ϛ', 1021);
        } else
        if (value == 10)
        {
            return "a";
        } else
        if (value == 11)
        {
            return "b";
        } else
        if (value == 12)
        {
            return "c";
        } else
        if (value == 13)
        {
            return "d";
        } else
        if (value == 14)
        {
            return "e";
        } else
        if (value == 15)
        {
            return "f";
        } else
        {
            throw new System.ArgumentException();
        }
    }

    public int qZ(object other)
    {
        return aE((YRG) other);
    }

    /// <summary>
    ///Compares this {@code YRG} with the given one.
    ///
    ///@return -1, 0 or 1 as this value is less than, equal to or greater than the parameter.
    /// </summary>
    public int aE(YRG other)
    {
        // Different signs decide the order by themselves; the magnitude is only compared when the
        // signs match.
        int comparison = YM.h(signum, other.signum);
        if (comparison != 0)
        {
            return comparison;
        }
        if (signum == 0)
        {
            return 0;
        }
        // For negatives a larger magnitude means a smaller value, hence the product with signum.
        return signum * CompareMagnitudes(this, other);
    }

    /// <summary>
    ///Compares the magnitudes of the given values.
    /// </summary>
    private static int CompareMagnitudes(YRG first, YRG second)
    {
        // With no leading zero words, a longer magnitude is always the larger one.
        int comparison = YM.h(first.magnitude.Length, second.magnitude.Length);
        if (comparison != 0)
        {
            return comparison;
        }
        for (int index = first.magnitude.Length - 1;
             index >= 0;
             index--)
        {
            int wordComparison = CompareUnsigned(first.magnitude[index], second.magnitude[index]);
            if (wordComparison != 0)
            {
                return wordComparison;
            }
        }
        return 0;
    }

    /// <summary>
    ///Compares two ints as unsigned 32-bit values.
    /// </summary>
    private static int CompareUnsigned(int first, int second)
    {
        // A negative int is a word at or above 2^31, so it is larger than any non-negative one.
        if (first < 0)
        {
            if (second >= 0)
            {
                return 1;
            }
            return YM.h(first, second);
        }
        if (second >= 0)
        {
            return YM.h(first, second);
        }
        return -1;
    }

    /// <summary>
    ///Returns whether the magnitude fits into a long.
    /// </summary>
    internal bool Rj()
    {
        if (magnitude.Length < 2)
        {
            return true;
        }
        if (magnitude.Length != 2)
        {
            return false;
        }
        // Two words fit a signed long only while bit 63 is clear.
        return (magnitude[1] & int.MinValue) == 0;
    }

    /// <summary>
    ///compare this to an {@code Object x}.  Returns {@code true}
    ///if {@code this}=={@code x} and {@code false} if
    ///{@code this!=x}.  {@code x} must be a {@code YRG} whose value is equal
    ///to {@code this}'s for this predicate to be true.
    ///
    ///@param x {@code Object} to which this {@code YRG} is to be
    ///         checked for equality
    ///@return {@code true} if {@code this} = {@code x}
    /// </summary>
    public override bool Equals(Object obj)
    {
        if (this == obj)
        {
            return true;
        }

        if (obj is YRG)
        {
            YRG other = (YRG) obj;
            return ((signum == other.signum) && (magnitude.Length == other.magnitude.Length) && (YNI.F<int[]>
                                                                   (magnitude, other.magnitude,
                                                                    'α')));
        } else
        {
            return false;
        }
    }

    /// <summary>
    ///Returns the hash code for this {@code YRG}.
    ///
    ///@return hash code for this {@code YRG}.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 0;
        for (int index = 0;
             index < magnitude.Length;
             index++)
        {
            // The sign is applied afterwards, so x and -x hash to negated values; zero always
            // hashes to 0.
            hash = (31*hash + magnitude[index]);
        }

        return signum*hash;
    }

    /// <summary>
    ///returns the magnitude of this {@code YRG}
    ///
    ///@return magnitude of this {@code YRG}
    /// </summary>
    internal int[] RE()
    {
        return magnitude;
    }

    /// <summary>
    ///Return -1 if parameter is negative, 1 if it is positive, 0 otherwise
    ///@param value long value
    ///@return signum
    /// </summary>
    internal static int ao(long value)
    {
        if (value != 0)
        {
            if (value < 0)
            {
                return -1;
            }
            return 1;
        }
        return 0;
    }

    /// <summary>
    ///Returns the length of the given magnitude ignoring leading 0's
    ///
    ///@return length of the magnitude
    /// </summary>
    private static int SignificantLength(int[] words)
    {
        // Assumes at least one non-zero entry; an all-zero array would run past index 0.
        int length = words.Length;
        while (words[length - 1] == 0)
        {
            length--;
        }
        return length;
    }

    /// <summary>
    ///Returns the index of the highest non-zero int
    ///@param words
    ///			int array
    ///@return index, or -1 if all ints are zero
    /// </summary>
    private static int LastNonZeroIndex(int[] words)
    {
        int index = words.Length - 1;
        while (index >= 0)
        {
            if (words[index] != 0)
            {
                return index;
            }
            index--;
        }
        return -1;
    }

    /// <summary>
    ///Returns a new int array of right length and contents as the parameter
    ///@param words
    ///			source array
    ///@param last
    ///			index up to which the old values are to be copied
    ///@return new array with correct length and contents
    /// </summary>
    private static int[] Truncate(int[] words, int last)
    {
        int[] result = new int[last + 1];
        Mp.D<Array, Array>(words, 0, result, 0, result.Length, 350, 'ŷ');
        return result;
    }
}
} // namespace b
