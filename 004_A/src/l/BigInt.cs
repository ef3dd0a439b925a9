/*
 * Exact signed integers held as a sign (-1, 0 or 1) and a magnitude of 32-bit words, least
 * significant first, each read as unsigned. Construction from a long splits it into one or two
 * words, and the array constructor drops high zero words so equal values get equal arrays. Add and
 * Subtract first reduce to a magnitude add or subtract chosen by the signs, and Multiply works in
 * 16-bit half words so that each partial product fits in an int. Conversions to double, long and a
 * hexadecimal string read the magnitude back out, and the double conversion caches factors in the
 * static wordPowers table.
 */
using System;
using System.Text;

namespace l
{
	internal sealed class BigInt
	{
		/// <summary>
		/// Zero and One are built before wordPowers is assigned, which is fine because ValueOf
		/// never reads the table.
		/// </summary>
		internal static readonly BigInt Zero;
		internal static readonly BigInt One;
		private static readonly double[] wordPowers;
		private readonly int sign;
		private readonly int[] magnitude;
		static BigInt()
		{
			BigInt.Zero = BigInt.ValueOf(0L);
			BigInt.One = BigInt.ValueOf(1L);
			BigInt.wordPowers = new double[20];
			BigInt.wordPowers[0] = 1d;
			BigInt.wordPowers[1] = FuK.u(2d, 32d, 820, '̃');
		}
		public static BigInt ValueOf(long value) {
			return new BigInt(value);
		}
		/// <summary>
		/// Example: 2^32 + 5 gives high 1 and low 5, so the magnitude is {5, 1}; -7 gives sign -1
		/// and {7}.
		/// </summary>
		private BigInt(long value) {
			this.sign = BigInt.SignOf(value);
			int[] words;
			if (this.sign == 0) {
				this.magnitude = new int[0];
				return;
			}
			ulong absolute = (ulong)((value > 0L) ? value : (-value));
			int high = (int)(absolute >> 32);
			if (high != 0) {
				int[] pair = new int[]
				{
					(int)absolute,
					high
				};
				words = pair;
			}
			else {
				words = new int[]
				{
					(int)absolute
				};
			}
			this.magnitude = words;
		}
		/// <summary>
		/// Callers may pass high zero words; they are trimmed here, and an all-zero array gives
		/// index -1 and so an empty magnitude.
		/// </summary>
		internal BigInt(int sign, int[] magnitude) {
			this.sign = sign;
			if (magnitude.Length == 0 || magnitude[magnitude.Length - 1] != 0) {
				this.magnitude = magnitude;
				return;
			}
			int highest = BigInt.HighestNonZeroIndex(magnitude);
			this.magnitude = ((highest == magnitude.Length - 1) ? magnitude : BigInt.Truncate(magnitude, highest));
		}
		public BigInt Add(BigInt other) {
			if (this.sign == 0) {
				return other;
			}
			if (other.sign == 0) {
				return this;
			}
			if (this.sign != other.sign) {
				// In both branches this works out to this.sign; the larger magnitude decides the
				// result's sign, which flips when other is larger.
				int resultSign = (this.sign >= 0) ? -other.sign : this.sign;
				int comparison = BigInt.CompareMagnitudes(this, other);
				if (comparison < 0) {
					return new BigInt(-resultSign, BigInt.SubtractMagnitudes(other.magnitude, this.magnitude));
				}
				if (comparison > 0) {
					return new BigInt(resultSign, BigInt.SubtractMagnitudes(this.magnitude, other.magnitude));
				}
				return BigInt.Zero;
			}
			return new BigInt(this.sign, BigInt.AddMagnitudes(this.magnitude, other.magnitude));
		}
		public BigInt Subtract(BigInt other) {
			if (this.sign == 0) {
				return other.Negate();
			}
			if (other.sign == 0) {
				return this;
			}
			if (this.sign == other.sign) {
				int comparison = BigInt.CompareMagnitudes(this, other);
				if (comparison < 0) {
					return new BigInt(-this.sign, BigInt.SubtractMagnitudes(other.magnitude, this.magnitude));
				}
				if (comparison > 0) {
					return new BigInt(this.sign, BigInt.SubtractMagnitudes(this.magnitude, other.magnitude));
				}
				return BigInt.Zero;
			}
			else
			{
				return new BigInt(this.sign, BigInt.AddMagnitudes(this.magnitude, other.magnitude));
			}
		}
		/// <summary>
		/// Loops over the shorter array with the carry, then lets the carry run through the rest of
		/// the longer one, and grows the result by one word if a carry remains.
		/// </summary>
		private static int[] AddMagnitudes(int[] first, int[] second) {
			if (first.Length < second.Length) {
				return BigInt.AddMagnitudes(second, first);
			}
			int[] result = new int[first.Length];
			int carry = 0;
			int i = 0;
			while (i < second.Length) {
				int x = second[i];
				int y = first[i];
				int sum = x + y + carry;
				result[i] = sum;
				// Unsigned carry out, read from the top bits of the operands and the sum. Example:
				// x = 0xFFFFFFFF, y = 1, so sum = 0; (x | y) & ~sum has its top bit set, giving
				// carry 1.
				carry = (int)((uint)(x & y | (x | y) & ~sum) >> 31);
				i++;
			}
			for (i = second.Length; i < first.Length; i++) {
				int x = first[i];
				int sum = x + carry;
				result[i] = sum;
				carry = (int)((uint)(x & ~sum) >> 31);
			}
			if (carry != 0) {
				int[] grown = new int[result.Length + 1];
				Array.Copy(result, 0, grown, 0, result.Length);
				result = grown;
				result[first.Length] = carry;
			}
			return result;
		}
		/// <summary>
		/// The caller must pass the larger magnitude first, as Add and Subtract do after
		/// CompareMagnitudes.
		/// </summary>
		private static int[] SubtractMagnitudes(int[] larger, int[] smaller) {
			int[] result = new int[larger.Length];
			int borrow = 0;
			int i = 0;
			while (i < smaller.Length) {
				int x = larger[i];
				int y = smaller[i];
				int difference = x - y - borrow;
				result[i] = difference;
				// Unsigned borrow, taken from the top bit: set when y exceeds x, or when they have
				// equal top bits and the difference came out negative.
				borrow = (int)((uint)(~x & y | ~(x ^ y) & difference) >> 31);
				i++;
			}
			for (i = smaller.Length; i < larger.Length; i++) {
				int x = larger[i];
				int difference = x - borrow;
				result[i] = difference;
				borrow = (int)((uint)(~x & difference) >> 31);
			}
			if (borrow != 0) {
				result[larger.Length] = borrow;
			}
			return result;
		}
		public BigInt Multiply(BigInt other) {
			if (this.sign == 0) {
				return BigInt.Zero;
			}
			if (other.sign == 0) {
				return BigInt.Zero;
			}
			int[] otherWords = other.magnitude;
			// Only this operand is split; each word of other is fed in as two 16-bit factors at
			// half-word offsets 2i and 2i+1.
			int[] halfWords = BigInt.SplitToHalfWords(this.magnitude);
			// Enough half words for every offset: the top write is at (2n - 1) + halfWords.Length,
			// where n is otherWords.Length.
			int[] product = new int[halfWords.Length + 2 * otherWords.Length];
			for (int i = 0; i < otherWords.Length; i++) {
				BigInt.MultiplyAccumulate(otherWords[i] & 65535, 2 * i, halfWords, product);
				BigInt.MultiplyAccumulate((int)((uint)(otherWords[i] & -65536) >> 16), 2 * i + 1, halfWords, product);
			}
			return new BigInt(this.sign * other.sign, BigInt.JoinHalfWords(product));
		}
		private static int[] SplitToHalfWords(int[] words) {
			int[] halfWords = new int[words.Length * 2];
			for (int i = 0; i < words.Length; i++) {
				halfWords[i * 2] = (words[i] & 65535);
				halfWords[i * 2 + 1] = (int)((uint)(words[i] & -65536) >> 16);
			}
			return halfWords;
		}
		/// <summary>
		/// Packs pairs of 16-bit halves back into words after skipping high zero halves; with an
		/// odd count, for example 3, the last word is the lone top half.
		/// </summary>
		private static int[] JoinHalfWords(int[] halfWords) {
			int count = BigInt.UsedLength(halfWords);
			bool even = count % 2 == 0;
			int[] words = new int[(count + 1) / 2];
			if (even) {
				for (int index = 0; index < words.Length; index++) {
					int position = index * 2;
					words[index] = (halfWords[position + 1] << 16) + halfWords[position];
				}
			}
			else {
				for (int index = 0; index < words.Length - 1; index++) {
					int position = index * 2;
					words[index] = (halfWords[position + 1] << 16) + halfWords[position];
				}
				words[words.Length - 1] = halfWords[count - 1];
			}
			return words;
		}
		/// <summary>
		/// Adds factor times halfWords into target at offset, one half word at a time, keeping the
		/// low 16 bits and carrying the rest.
		/// </summary>
		internal static void MultiplyAccumulate(int factor, int offset, int[] halfWords, int[] target) {
			int carry = 0;
			for (int i = 0; i < halfWords.Length; i++) {
				// The largest value is 0xFFFF * 0xFFFF + 0xFFFF + 0xFFFF = 0xFFFFFFFF, so it may
				// wrap negative as an int, but the unsigned shift below still gives the right
				// carry.
				int value = halfWords[i] * factor + target[offset + i] + carry;
				target[offset + i] = (value & 65535);
				carry = (int)((uint)value >> 16);
			}
			// This cell can be assigned rather than added to, because earlier calls have smaller
			// offsets and never reach it.
			target[offset + halfWords.Length] = carry;
		}
		public BigInt Negate() {
			return new BigInt(-this.sign, this.magnitude);
		}
		public BigInt Square() {
			return this.Multiply(this);
		}
		/// <summary>
		/// Square and multiply over the exponent's bits. Example: for 5 (binary 101), result takes
		/// b, power becomes b^2 and then b^4, and the third bit multiplies in b^4, giving b^5.
		/// </summary>
		public BigInt Pow(int exponent) {
			if (exponent < 0) {
				throw new ArithmeticException("Negative exponent");
			}
			if (exponent == 0) {
				return BigInt.One;
			}
			if (exponent == 1) {
				return this;
			}
			BigInt power = this;
			BigInt result = BigInt.One;
			while (exponent != 0) {
				if ((exponent & 1) != 0) {
					result = result.Multiply(power);
				}
				power = power.Square();
				exponent >>= 1;
			}
			return result;
		}
		public int Signum() {
			return this.sign;
		}
		public double ToDouble() {
			if (this.sign == 0) {
				return 0d;
			}
			double result = 0d;
			// Only the top three words are summed; lower words are too small to change a double.
			int index = Math.Max(0, this.magnitude.Length - 3);
			while (index < this.magnitude.Length) {
				double word;
				if (this.magnitude[index] >= 0) {
					word = (double)this.magnitude[index];
				}
				else {
					// A negative int is a word with its top bit set, so wordPowers[1] is added to
					// bring it back to its unsigned value.
					word = (double)this.magnitude[index] + BigInt.wordPowers[1];
				}
				double term = word * BigInt.PowerOfWordBase(index);
				result += term;
				index++;
			}
			if (this.sign < 0) {
				return -result;
			}
			return result;
		}
		/// <summary>
		/// Indices below 20 are filled once, from the previous entry times wordPowers[1], or
		/// through FuK.u when that entry is empty too; higher indices are computed on every call
		/// and not stored.
		/// </summary>
		private static double PowerOfWordBase(int exponent) {
			if (exponent < BigInt.wordPowers.Length) {
				if (BigInt.wordPowers[exponent] == 0d) {
					if (BigInt.wordPowers[exponent - 1] == 0d) {
						double computed = FuK.u(BigInt.wordPowers[1], (double)exponent, 749, '˚');
						BigInt.wordPowers[exponent] = computed;
						return computed;
					}
					double result = BigInt.wordPowers[exponent - 1] * BigInt.wordPowers[1];
					BigInt.wordPowers[exponent] = result;
					return result;
				}
				return BigInt.wordPowers[exponent];
			}
			else {
				return FuK.u(BigInt.wordPowers[1], (double)exponent, 337, 'Ŧ');
			}
		}
		public long ToLong() {
			// Words above the second are ignored; FitsInLong tells whether the result is exact.
			switch (this.magnitude.Length) {
			case 0:
				return 0L;
			case 1:
				return this.sign * BigInt.ToUnsignedLong(this.magnitude[0]);
			default:
				return this.sign * (((long)this.magnitude[1] << 32) + BigInt.ToUnsignedLong(this.magnitude[0]));
			}
		}
		/// <summary>
		/// Widens the word as unsigned, so -1 becomes 4294967295.
		/// </summary>
		private static long ToUnsignedLong(int value) {
			return (long)((ulong)((uint)value) & 4294967295uL);
		}
		public override string ToString() {
			return this.ToHexString();
		}
		/// <summary>
		/// Digits are appended least significant first and the string is then reversed. Lower words
		/// give exactly 8 digits each and the top word has no leading zeros, so {1, 2} gives
		/// "200000001"; the '-' is appended last so that it ends up in front.
		/// </summary>
		internal string ToHexString() {
			if (this.sign == 0) {
				return "0";
			}
			StringBuilder digits = new StringBuilder(this.magnitude.Length * 11);
			for (int i = 0; i < this.magnitude.Length - 1; i++) {
				int word = this.magnitude[i];
				for (int j = 0; j < 8; j++) {
					digits.Append(BigInt.HexDigit(word & 15));
					word = (int)((uint)word >> 4);
				}
			}
			int lastWord = this.magnitude[this.magnitude.Length - 1];
			while (lastWord != 0) {
				digits.Append(BigInt.HexDigit(lastWord & 15));
				lastWord = (int)((uint)lastWord >> 4);
			}
			if (this.sign < 0) {
				digits.Append('-');
			}
			char[] characters = digits.ToString().ToCharArray();
			StringBuilder result = new StringBuilder();
			for (int i = characters.Length - 1; i >= 0; i--) {
				char c = characters[i];
				result.Append(c);
			}
			return result.ToString();
		}
		private static string HexDigit(int value) {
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
				if (value < 10) {
					return value.ToString();
				}
				throw new ArgumentException();
			}
		}
		public int CompareTo(object other) {
			return this.CompareTo((BigInt)other);
		}
		/// <summary>
		/// Different signs decide at once; for equal nonzero signs the magnitude order is flipped
		/// for negatives.
		/// </summary>
		public int CompareTo(BigInt other) {
			int comparison = Fr.j(this.sign, other.sign);
			if (comparison != 0) {
				return comparison;
			}
			if (this.sign == 0) {
				return 0;
			}
			return this.sign * BigInt.CompareMagnitudes(this, other);
		}
		/// <summary>
		/// A longer magnitude is larger because high zero words are trimmed; with equal lengths the
		/// words are compared from the most significant down.
		/// </summary>
		private static int CompareMagnitudes(BigInt first, BigInt second) {
			int comparison = Fr.j(first.magnitude.Length, second.magnitude.Length);
			if (comparison != 0) {
				return comparison;
			}
			for (int i = first.magnitude.Length - 1; i >= 0; i--) {
				int wordComparison = BigInt.CompareUnsigned(first.magnitude[i], second.magnitude[i]);
				if (wordComparison != 0) {
					return wordComparison;
				}
			}
			return 0;
		}
		/// <summary>
		/// A negative int has its top bit set, so as unsigned it is larger than any non-negative
		/// int.
		/// </summary>
		private static int CompareUnsigned(int first, int second) {
			if (first < 0) {
				if (second >= 0) {
					return 1;
				}
				return Fr.j(first, second);
			}
			else {
				if (second < 0) {
					return -1;
				}
				return Fr.j(first, second);
			}
		}
		internal bool FitsInLong() {
			// Two words fit only if the top bit of the high word is clear, which keeps ToLong's
			// result non-negative before the sign is applied.
			return this.magnitude.Length < 2 || (this.magnitude.Length == 2 && (this.magnitude[1] & int.MinValue) == 0);
		}
		public override bool Equals(object other) {
			if (this == other) {
				return true;
			}
			if (other == null) {
				return false;
			}
			if (this.GetType() != other.GetType()) {
				return false;
			}
			BigInt value = (BigInt)other;
			return this.sign == value.sign && this.magnitude.Length == value.magnitude.Length && Yp.t(this.magnitude, value.magnitude);
		}
		public override int GetHashCode() {
			int hash = 0;
			for (int i = 0; i < this.magnitude.Length; i++) {
				hash = 31 * hash + this.magnitude[i];
			}
			// Multiplying by the sign makes a value and its negation hash to opposite numbers, and
			// zero hashes to 0.
			return this.sign * hash;
		}
		internal int[] GetMagnitude() {
			return this.magnitude;
		}
		internal static int SignOf(long value) {
			if (value == 0L) {
				return 0;
			}
			return (value > 0L) ? 1 : (-1);
		}
		/// <summary>
		/// Expects at least one nonzero half word; Multiply only calls it with nonzero operands.
		/// </summary>
		private static int UsedLength(int[] halfWords) {
			int length = halfWords.Length;
			while (halfWords[length - 1] == 0) {
				length--;
			}
			return length;
		}
		private static int HighestNonZeroIndex(int[] words) {
			int index = words.Length - 1;
			while (index >= 0 && words[index] == 0) {
				index--;
			}
			return index;
		}
		private static int[] Truncate(int[] words, int highestIndex) {
			int[] truncated = new int[highestIndex + 1];
			Array.Copy(words, 0, truncated, 0, truncated.Length);
			return truncated;
		}
	}
}
