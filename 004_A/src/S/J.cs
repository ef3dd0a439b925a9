/*
 * Exact integer arithmetic, and exact segment geometry built on it. ExactInteger holds a long
 * while the value fits and switches to LargeInteger (a sign plus little-endian unsigned 32-bit
 * words) when a sum, difference or product could overflow. Results coming back from LargeInteger
 * are folded into the long form whenever FitsInLong allows. HomogeneousPoint stores (x/w, y/w) and
 * makes w positive by negating all three when it is not. It compares points by cross-multiplying,
 * so no division is needed. ExactSegment uses these points, plus the comparer and tests of its DLK
 * object, to decide containment and intersection and to build the crossing point exactly.
 */
using System;
using System.Collections;
using System.Text;

namespace S
{
	internal sealed class ExactInteger : DLL
	{
		/// <summary>
		/// Equal to 2^62 - 1. Two same-signed longs whose magnitudes are both below it sum to less
		/// than 2^63 in magnitude, so the fast paths in bG and bV cannot overflow.
		/// </summary>
		private const long SafeLimit = 4611686018427387903L;

		/// <summary>
		/// True when the number lives in value; a LargeInteger input sets it only when FitsInLong
		/// holds.
		/// </summary>
		internal readonly bool isSmall;

		/// <summary>
		/// The number itself when isSmall; the large form fixes it at 1, and it carries no meaning
		/// there.
		/// </summary>
		internal readonly long value;

		/// <summary>
		/// -1, 0 or 1 for the long form; left at 0 for the large form, whose sign comes from large
		/// instead.
		/// </summary>
		private readonly int sign;

		/// <summary>
		/// Big-integer form, kept from the constructor for large values and created lazily by
		/// ToLarge for small ones.
		/// </summary>
		internal LargeInteger large;

		/// <summary>
		/// Cache for LeadingZeroCount; -1 means not yet computed.
		/// </summary>
		internal int leadingZeros = -1;

		internal ExactInteger(long value)
		{
			this.large = null;
			this.isSmall = true;
			this.value = value;
			this.sign = value != 0L ? (value > 0L ? 1 : -1) : 0;
		}

		/// <summary>
		/// Keeps the LargeInteger in either case, so a later ToLarge reuses it. The value is folded
		/// into a long only when its magnitude is below 2^63; a magnitude of exactly 2^63
		/// (long.MinValue) stays in the large form here.
		/// </summary>
		internal ExactInteger(LargeInteger large)
		{
			this.large = large;
			if (large.FitsInLong())
			{
				this.isSmall = true;
				this.value = large.ToLong();
				this.sign = this.value != 0L ? (this.value > 0L ? 1 : -1) : 0;
				return;
			}
			this.isSmall = false;
			this.value = 1L;
			this.sign = 0;
		}

		/// <summary>
		/// Builds the LargeInteger on first use and caches it; this writes a field, so an instance
		/// can change after construction.
		/// </summary>
		private LargeInteger ToLarge()
		{
			if (this.large == null)
			{
				this.large = LargeInteger.ValueOf(this.value);
			}
			return this.large;
		}

		/// <summary>
		/// Prefers large whenever it is set, which also covers the large form, where the sign field
		/// is 0.
		/// </summary>
		internal int GetSign()
		{
			if (this.large == null)
			{
				return this.sign;
			}
			return this.large.Signum();
		}

		/// <summary>
		/// Addition. Differing signs, including one zero, cannot overflow. Same-signed values below
		/// SafeLimit in magnitude cannot overflow either. Two zeros and every other case go through
		/// LargeInteger; for example, 2^62 + 2^62 gives 2^63, which stays large.
		/// </summary>
		public DLL bG(DLL a)
		{
			ExactInteger other = (ExactInteger)a;
			if (this.isSmall && other.isSmall)
			{
				if (this.sign != other.sign)
				{
					return new ExactInteger(this.value + other.value);
				}
				if (this.sign > 0 && this.value < SafeLimit && other.value < SafeLimit)
				{
					return new ExactInteger(this.value + other.value);
				}
				if (this.sign < 0 && this.value > -SafeLimit && other.value > -SafeLimit)
				{
					return new ExactInteger(this.value + other.value);
				}
			}
			return new ExactInteger(this.ToLarge().Add(other.ToLarge()));
		}

		/// <summary>
		/// Subtraction. Equal signs, including two zeros, cannot overflow, and opposite signs are
		/// fine when both magnitudes are below SafeLimit. A zero minuend with a nonzero subtrahend
		/// matches no fast branch, so it is computed in LargeInteger.
		/// </summary>
		public DLL bV(DLL a)
		{
			ExactInteger other = (ExactInteger)a;
			if (this.isSmall && other.isSmall)
			{
				if (this.sign == other.sign)
				{
					return new ExactInteger(this.value - other.value);
				}
				if (this.sign > 0 && this.value < SafeLimit && other.value > -SafeLimit)
				{
					return new ExactInteger(this.value - other.value);
				}
				if (this.sign < 0 && this.value > -SafeLimit && other.value < SafeLimit)
				{
					return new ExactInteger(this.value - other.value);
				}
			}
			return new ExactInteger(this.ToLarge().Subtract(other.ToLarge()));
		}

		/// <summary>
		/// If the leading-zero counts a and b sum to at least 65, the magnitudes are below 2^(64-a)
		/// and 2^(64-b), so the product is below 2^63 and fits. For example, 2^30 (33 zeros) times
		/// 2^31 (32 zeros) gives 65 and uses the long path; 2^31 times 2^31 gives 64 and uses
		/// LargeInteger.
		/// </summary>
		public DLL bT(DLL a)
		{
			ExactInteger other = (ExactInteger)a;
			if (this.isSmall && other.isSmall && this.LeadingZeroCount() + other.LeadingZeroCount() > 64)
			{
				return new ExactInteger(this.value * other.value);
			}
			return new ExactInteger(this.ToLarge().Multiply(other.ToLarge()));
		}

		/// <summary>
		/// Counts leading zero bits of |value| by narrowing with shifts of 32, 16, 8, 4 and 2, then
		/// caches the count. Afterwards x is 1, 2 or 3: 2 and 3 take two bits, 1 takes one. For 5
		/// (binary 101) the 2-shift leaves 1, so count becomes 62, and the result is 62 - 1 = 61.
		/// </summary>
		private int LeadingZeroCount()
		{
			if (this.leadingZeros >= 0)
			{
				return this.leadingZeros;
			}
			long x = Math.Abs(this.value);
			// Zero is handled up front because the final step assumes x is at least 1.
			if (x == 0L)
			{
				this.leadingZeros = 64;
				return this.leadingZeros;
			}
			int count = 64;
			long y = x >> 32;
			if (y != 0L)
			{
				count -= 32;
				x = y;
			}
			y = x >> 16;
			if (y != 0L)
			{
				count -= 16;
				x = y;
			}
			y = x >> 8;
			if (y != 0L)
			{
				count -= 8;
				x = y;
			}
			y = x >> 4;
			if (y != 0L)
			{
				count -= 4;
				x = y;
			}
			y = x >> 2;
			if (y != 0L)
			{
				count -= 2;
				x = y;
			}
			y = x >> 1;
			this.leadingZeros = y != 0L ? count - 2 : (int)(count - x);
			return this.leadingZeros;
		}

		public int wu()
		{
			if (!this.isSmall)
			{
				return this.ToLarge().Signum();
			}
			return this.sign;
		}

		/// <summary>
		/// Negation; long.MinValue has no positive long counterpart, so it and the large form
		/// negate in LargeInteger.
		/// </summary>
		public DLL wm()
		{
			if (!this.isSmall || this.value == long.MinValue)
			{
				return new ExactInteger(this.ToLarge().Negate());
			}
			return new ExactInteger(-this.value);
		}

		/// <summary>
		/// The cast throws if a is not an ExactInteger; mixed forms are compared as LargeInteger.
		/// </summary>
		public int bx(object a)
		{
			ExactInteger other = (ExactInteger)a;
			if (this.isSmall && other.isSmall)
			{
				return this.value.CompareTo(other.value);
			}
			return this.ToLarge().CompareTo(other.ToLarge());
		}

		public double wk()
		{
			if (this.isSmall)
			{
				return this.value;
			}
			return this.ToLarge().ToDouble();
		}

		/// <summary>
		/// Compares the forms first, then either the longs or the LargeInteger words.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == (object)this)
			{
				return true;
			}
			if (!(obj is ExactInteger))
			{
				return false;
			}
			ExactInteger other = (ExactInteger)obj;
			if (this.isSmall != other.isSmall)
			{
				return false;
			}
			if (this.isSmall)
			{
				return this.value == other.value;
			}
			return this.ToLarge().Equals(other.ToLarge());
		}

		/// <summary>
		/// Hashes through LargeInteger in both forms so small and large values share one scheme;
		/// for small values this creates and caches large.
		/// </summary>
		public override int GetHashCode()
		{
			return this.ToLarge().GetHashCode();
		}

		/// <summary>
		/// Lowercase hex with no prefix. Negative longs are negated first because Convert.ToString
		/// in base 16 would give the two's-complement bits; -255 gives "-ff".
		/// </summary>
		public override string ToString()
		{
			if (!this.isSmall)
			{
				return this.ToLarge().ToString();
			}
			if (this.sign >= 0)
			{
				return Convert.ToString(this.value, 16);
			}
			return "-" + Convert.ToString(-this.value, 16);
		}
	}

	/// <summary>
	/// Arbitrary-size integer stored as a sign (-1, 0, 1) and magnitude words, least significant
	/// first, each read as unsigned. Magnitudes carry no high zero words, so zero has an empty
	/// array; CompareMagnitudes and Equals rely on this.
	/// </summary>
	internal sealed class LargeInteger
	{
		internal static readonly LargeInteger Zero;

		internal static readonly LargeInteger One;

		/// <summary>
		/// Holds 2^(32k) for k below 20. Only entries 0 and 1 are set up front; a 0 entry means not
		/// yet filled by BasePower.
		/// </summary>
		private static readonly double[] basePowers;

		private readonly int sign;

		private readonly int[] magnitude;

		static LargeInteger()
		{
			Zero = ValueOf(0L);
			One = ValueOf(1L);
			basePowers = new double[20];
			basePowers[0] = 1d;
			basePowers[1] = Math.Pow(2d, 32d);
		}

		public static LargeInteger ValueOf(long value)
		{
			return new LargeInteger(value);
		}

		/// <summary>
		/// long.MinValue negates to itself, but the arithmetic shift still yields high word
		/// 0x80000000 and low word 0, which gives magnitude 2^63. Values below 2^32 get a single
		/// word.
		/// </summary>
		private LargeInteger(long value)
		{
			this.sign = SignOf(value);
			if (this.sign == 0)
			{
				this.magnitude = new int[0];
				return;
			}
			long abs = value > 0L ? value : -value;
			int high = (int)(abs >> 32);
			if (high != 0)
			{
				this.magnitude = new int[] { (int)(abs & 4294967295L), high };
			}
			else
			{
				this.magnitude = new int[] { (int)(abs & 4294967295L) };
			}
		}

		/// <summary>
		/// Stores the given array itself unless its top word is zero. In that case it copies the
		/// words up to the highest nonzero one; an all-zero array becomes empty because
		/// HighestNonZeroIndex returns -1. The sign is taken as given.
		/// </summary>
		internal LargeInteger(int sign, int[] magnitude)
		{
			this.sign = sign;
			if (magnitude.Length == 0 || magnitude[magnitude.Length - 1] != 0)
			{
				this.magnitude = magnitude;
				return;
			}
			int top = HighestNonZeroIndex(magnitude);
			this.magnitude = top == magnitude.Length - 1 ? magnitude : Truncate(magnitude, top);
		}

		/// <summary>
		/// With differing signs, resultSign always equals this.sign; the smaller magnitude is
		/// subtracted from the larger, and the larger operand's sign wins. For 5 + (-7): |5| &lt;
		/// |7|, so the result has sign -1 and magnitude 2.
		/// </summary>
		public LargeInteger Add(LargeInteger other)
		{
			if (this.sign == 0)
			{
				return other;
			}
			if (other.sign == 0)
			{
				return this;
			}
			if (this.sign == other.sign)
			{
				return new LargeInteger(this.sign, AddMagnitudes(this.magnitude, other.magnitude));
			}
			int resultSign = this.sign >= 0 ? -other.sign : this.sign;
			int cmp = CompareMagnitudes(this, other);
			if (cmp < 0)
			{
				return new LargeInteger(-resultSign, SubtractMagnitudes(other.magnitude, this.magnitude));
			}
			if (cmp > 0)
			{
				return new LargeInteger(resultSign, SubtractMagnitudes(this.magnitude, other.magnitude));
			}
			return Zero;
		}

		/// <summary>
		/// Differing signs add the magnitudes under this sign. Equal signs subtract the smaller
		/// magnitude from the larger and flip the sign when other is larger; equal values give
		/// Zero.
		/// </summary>
		public LargeInteger Subtract(LargeInteger other)
		{
			if (this.sign == 0)
			{
				return other.Negate();
			}
			if (other.sign == 0)
			{
				return this;
			}
			if (this.sign != other.sign)
			{
				return new LargeInteger(this.sign, AddMagnitudes(this.magnitude, other.magnitude));
			}
			int cmp = CompareMagnitudes(this, other);
			if (cmp < 0)
			{
				return new LargeInteger(-this.sign, SubtractMagnitudes(other.magnitude, this.magnitude));
			}
			if (cmp > 0)
			{
				return new LargeInteger(this.sign, SubtractMagnitudes(this.magnitude, other.magnitude));
			}
			return Zero;
		}

		/// <summary>
		/// Unsigned word-wise addition after swapping the longer array into first place; the result
		/// grows by one word only when a final carry remains.
		/// </summary>
		private static int[] AddMagnitudes(int[] longer, int[] shorter)
		{
			if (longer.Length < shorter.Length)
			{
				return AddMagnitudes(shorter, longer);
			}
			int[] result = new int[longer.Length];
			int carry = 0;
			for (int i = 0; i < shorter.Length; i++)
			{
				int x = shorter[i];
				int y = longer[i];
				int sum = x + y + carry;
				result[i] = sum;
				// The unsigned carry-out is bit 31 of this expression: it is set when both inputs
				// have bit 31, or when either has it and the sum does not.
				carry = (int)((uint)(x & y | (x | y) & ~sum) >> 31);
			}
			for (int i = shorter.Length; i < longer.Length; i++)
			{
				int x = longer[i];
				int sum = x + carry;
				result[i] = sum;
				carry = (int)((uint)(x & ~sum) >> 31);
			}
			if (carry != 0)
			{
				int[] expanded = new int[result.Length + 1];
				Array.Copy(result, 0, expanded, 0, result.Length);
				result = expanded;
				result[longer.Length] = carry;
			}
			return result;
		}

		/// <summary>
		/// Callers pass the larger magnitude first, as decided by CompareMagnitudes; the
		/// constructor then strips any high zero words from the result.
		/// </summary>
		private static int[] SubtractMagnitudes(int[] larger, int[] smaller)
		{
			int[] result = new int[larger.Length];
			int borrow = 0;
			for (int i = 0; i < smaller.Length; i++)
			{
				int x = larger[i];
				int y = smaller[i];
				int diff = x - y - borrow;
				result[i] = diff;
				// The borrow is set when y's top bit exceeds x's, or when the top bits match and
				// the difference has bit 31 set.
				borrow = (int)((uint)(~x & y | ~(x ^ y) & diff) >> 31);
			}
			for (int i = smaller.Length; i < larger.Length; i++)
			{
				int x = larger[i];
				int diff = x - borrow;
				result[i] = diff;
				borrow = (int)((uint)(~x & diff) >> 31);
			}
			if (borrow != 0)
			{
				result[larger.Length] = borrow;
			}
			return result;
		}

		/// <summary>
		/// Schoolbook multiply in 16-bit digits. This operand is split into halves, and each 16-bit
		/// half of every word of other is multiply-added at its digit offset. The buffer has room
		/// for the digits of both operands, which bounds the product.
		/// </summary>
		public LargeInteger Multiply(LargeInteger other)
		{
			if (this.sign == 0 || other.sign == 0)
			{
				return Zero;
			}
			int[] factor = other.magnitude;
			int[] halves = SplitToHalfWords(this.magnitude);
			int[] product = new int[halves.Length + 2 * factor.Length];
			for (int i = 0; i < factor.Length; i++)
			{
				MultiplyAndAdd(factor[i] & 65535, 2 * i, halves, product);
				MultiplyAndAdd((int)((uint)factor[i] >> 16), 2 * i + 1, halves, product);
			}
			return new LargeInteger(this.sign * other.sign, JoinHalfWords(product));
		}

		private static int[] SplitToHalfWords(int[] words)
		{
			int[] halves = new int[words.Length * 2];
			for (int i = 0; i < words.Length; i++)
			{
				halves[i * 2] = words[i] & 65535;
				halves[i * 2 + 1] = (int)((uint)words[i] >> 16);
			}
			return halves;
		}

		/// <summary>
		/// Packs 16-bit digits back into 32-bit words after dropping zero high digits; an odd count
		/// leaves the top word holding one digit. At least one digit must be nonzero.
		/// </summary>
		private static int[] JoinHalfWords(int[] halves)
		{
			int count = SignificantLength(halves);
			bool even = count % 2 == 0;
			int[] words = new int[(count + 1) / 2];
			int pairs = even ? words.Length : words.Length - 1;
			for (int i = 0; i < pairs; i++)
			{
				int k = i * 2;
				words[i] = (halves[k + 1] << 16) + halves[k];
			}
			if (!even)
			{
				words[words.Length - 1] = halves[count - 1];
			}
			return words;
		}

		/// <summary>
		/// The worst case, 65535*65535 + 65535 + 65535, equals 2^32 - 1, so the sum fits when read
		/// as unsigned; the mask and the unsigned shift read it that way. The last carry is
		/// assigned rather than added, since the row at offset - 1 wrote only up to offset - 1 +
		/// halves.Length.
		/// </summary>
		internal static void MultiplyAndAdd(int factor, int offset, int[] halves, int[] result)
		{
			int carry = 0;
			for (int i = 0; i < halves.Length; i++)
			{
				int sum = halves[i] * factor + result[offset + i] + carry;
				result[offset + i] = sum & 65535;
				carry = (int)((uint)sum >> 16);
			}
			result[offset + halves.Length] = carry;
		}

		/// <summary>
		/// The result shares this magnitude array.
		/// </summary>
		public LargeInteger Negate()
		{
			return new LargeInteger(-this.sign, this.magnitude);
		}

		public LargeInteger Square()
		{
			return this.Multiply(this);
		}

		/// <summary>
		/// Square-and-multiply: factor is multiplied in for each set exponent bit while it is
		/// squared each round. For 5 (binary 101), x and x^4 are multiplied in, giving x^5.
		/// </summary>
		public LargeInteger Pow(int exponent)
		{
			if (exponent < 0)
			{
				throw new ArithmeticException("Negative exponent");
			}
			if (exponent == 0)
			{
				return One;
			}
			if (exponent == 1)
			{
				return this;
			}
			LargeInteger factor = this;
			LargeInteger result = One;
			int remaining = exponent;
			while (remaining != 0)
			{
				if ((remaining & 1) != 0)
				{
					result = result.Multiply(factor);
				}
				factor = factor.Square();
				remaining >>= 1;
			}
			return result;
		}

		public int Signum()
		{
			return this.sign;
		}

		/// <summary>
		/// Uses only the top three words, which already hold more bits than a double keeps. Each
		/// word is read as unsigned (2^32 is added when it is negative) and scaled by 2^(32i).
		/// </summary>
		public double ToDouble()
		{
			if (this.sign == 0)
			{
				return 0d;
			}
			double result = 0d;
			for (int i = Math.Max(0, this.magnitude.Length - 3); i < this.magnitude.Length; i++)
			{
				int word = this.magnitude[i];
				double unsignedWord = word >= 0 ? word : word + basePowers[1];
				result += unsignedWord * BasePower(i);
			}
			if (this.sign < 0)
			{
				return -result;
			}
			return result;
		}

		/// <summary>
		/// Returns 2^(32*exponent). Exponents of 20 and up call Math.Pow each time. Smaller ones
		/// are cached in the shared static array, built from the previous entry when that entry is
		/// filled.
		/// </summary>
		private static double BasePower(int exponent)
		{
			if (exponent >= basePowers.Length)
			{
				return Math.Pow(basePowers[1], exponent);
			}
			if (basePowers[exponent] != 0d)
			{
				return basePowers[exponent];
			}
			if (basePowers[exponent - 1] == 0d)
			{
				double power = Math.Pow(basePowers[1], exponent);
				basePowers[exponent] = power;
				return power;
			}
			double next = basePowers[exponent - 1] * basePowers[1];
			basePowers[exponent] = next;
			return next;
		}

		/// <summary>
		/// Reads at most the two low words, so the result holds only when FitsInLong does, as
		/// ExactInteger's constructor checks.
		/// </summary>
		public long ToLong()
		{
			switch (this.magnitude.Length)
			{
			case 0:
				return 0L;
			case 1:
				return this.sign * ToUnsigned(this.magnitude[0]);
			default:
				return this.sign * (((long)this.magnitude[1] << 32) + ToUnsigned(this.magnitude[0]));
			}
		}

		private static long ToUnsigned(int word)
		{
			return 4294967295L & word;
		}

		public override string ToString()
		{
			return this.ToHexString();
		}

		/// <summary>
		/// Builds digits least significant first, then reverses them. Lower words emit exactly
		/// eight digits each, so inner zeros keep their place; the top word stops once its
		/// remaining bits are zero, so no leading zeros appear. The '-' is appended last so it ends
		/// up in front. Magnitude {1, 2} builds "100000002", which reverses to "200000001".
		/// </summary>
		internal string ToHexString()
		{
			if (this.sign == 0)
			{
				return "0";
			}
			StringBuilder builder = new StringBuilder(this.magnitude.Length * 11);
			for (int i = 0; i < this.magnitude.Length - 1; i++)
			{
				int word = this.magnitude[i];
				for (int j = 0; j < 8; j++)
				{
					builder.Append(HexDigit(word & 15));
					word = (int)((uint)word >> 4);
				}
			}
			int top = this.magnitude[this.magnitude.Length - 1];
			while (top != 0)
			{
				builder.Append(HexDigit(top & 15));
				top = (int)((uint)top >> 4);
			}
			if (this.sign < 0)
			{
				builder.Append('-');
			}
			char[] chars = builder.ToString().ToCharArray();
			StringBuilder reversed = new StringBuilder();
			for (int i = chars.Length - 1; i >= 0; i--)
			{
				reversed.Append(chars[i]);
			}
			return reversed.ToString();
		}

		private static string HexDigit(int digit)
		{
			if (digit < 10)
			{
				return digit.ToString();
			}
			switch (digit)
			{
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

		public int CompareTo(object obj)
		{
			return this.CompareTo((LargeInteger)obj);
		}

		/// <summary>
		/// Orders by sign first. For equal nonzero signs, the magnitude comparison is multiplied by
		/// the sign, so among negatives the larger magnitude sorts lower.
		/// </summary>
		public int CompareTo(LargeInteger other)
		{
			int cmp = this.sign.CompareTo(other.sign);
			if (cmp != 0)
			{
				return cmp;
			}
			if (this.sign == 0)
			{
				return 0;
			}
			return this.sign * CompareMagnitudes(this, other);
		}

		/// <summary>
		/// Relies on normalized magnitudes, where more words means larger. Equal lengths are
		/// compared word by word from the top, as unsigned.
		/// </summary>
		private static int CompareMagnitudes(LargeInteger x, LargeInteger y)
		{
			int cmp = x.magnitude.Length.CompareTo(y.magnitude.Length);
			if (cmp != 0)
			{
				return cmp;
			}
			for (int i = x.magnitude.Length - 1; i >= 0; i--)
			{
				int wordCmp = CompareUnsigned(x.magnitude[i], y.magnitude[i]);
				if (wordCmp != 0)
				{
					return wordCmp;
				}
			}
			return 0;
		}

		/// <summary>
		/// A negative int has bit 31 set, so as unsigned it is above any non-negative one; pairs on
		/// the same side keep their signed order.
		/// </summary>
		private static int CompareUnsigned(int x, int y)
		{
			if (x < 0)
			{
				if (y >= 0)
				{
					return 1;
				}
				return x.CompareTo(y);
			}
			if (y >= 0)
			{
				return x.CompareTo(y);
			}
			return -1;
		}

		/// <summary>
		/// True when the magnitude is below 2^63: at most one word, or two words with the high
		/// word's top bit clear.
		/// </summary>
		internal bool FitsInLong()
		{
			if (this.magnitude.Length < 2)
			{
				return true;
			}
			if (this.magnitude.Length != 2)
			{
				return false;
			}
			return (this.magnitude[1] & int.MinValue) == 0;
		}

		public override bool Equals(object obj)
		{
			if ((object)this == obj)
			{
				return true;
			}
			if (obj == null || this.GetType() != obj.GetType())
			{
				return false;
			}
			LargeInteger other = (LargeInteger)obj;
			if (this.sign != other.sign || this.magnitude.Length != other.magnitude.Length)
			{
				return false;
			}
			for (int i = 0; i < this.magnitude.Length; i++)
			{
				if (this.magnitude[i] != other.magnitude[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Base-31 polynomial over the words, times the sign, so zero hashes to 0 and a value and
		/// its negation hash to opposite values.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 0;
			for (int i = 0; i < this.magnitude.Length; i++)
			{
				hash = 31 * hash + this.magnitude[i];
			}
			return this.sign * hash;
		}

		/// <summary>
		/// Returns the internal array itself.
		/// </summary>
		internal int[] GetMagnitude()
		{
			return this.magnitude;
		}

		internal static int SignOf(long value)
		{
			if (value == 0L)
			{
				return 0;
			}
			return value < 0L ? -1 : 1;
		}

		/// <summary>
		/// The loop has no lower bound, so at least one word must be nonzero.
		/// </summary>
		private static int SignificantLength(int[] words)
		{
			int length = words.Length;
			while (words[length - 1] == 0)
			{
				length--;
			}
			return length;
		}

		/// <summary>
		/// Returns -1 when every word is zero.
		/// </summary>
		private static int HighestNonZeroIndex(int[] words)
		{
			for (int i = words.Length - 1; i >= 0; i--)
			{
				if (words[i] != 0)
				{
					return i;
				}
			}
			return -1;
		}

		private static int[] Truncate(int[] words, int topIndex)
		{
			int[] result = new int[topIndex + 1];
			Array.Copy(words, 0, result, 0, result.Length);
			return result;
		}
	}

	/// <summary>
	/// A point in homogeneous form, (x/w, y/w); different scales can describe one point, such as
	/// (1,1,1) and (2,2,2).
	/// </summary>
	internal sealed class HomogeneousPoint
	{
		private readonly DLL x;

		private readonly DLL y;

		private readonly DLL w;

		/// <summary>
		/// The double copies are computed once, in the constructor, from the normalized triple.
		/// </summary>
		private readonly double xDouble;

		private readonly double yDouble;

		private readonly double wDouble;

		public HomogeneousPoint(DLL x, DLL y, DLL w)
		{
			// Negating all three leaves the point unchanged and turns a negative w positive; sign
			// tests such as GetHashCode depend on this.
			if (w.wu() > 0)
			{
				this.x = x;
				this.y = y;
				this.w = w;
			}
			else
			{
				this.x = x.wm();
				this.y = y.wm();
				this.w = w.wm();
			}
			this.xDouble = this.x.wk();
			this.yDouble = this.y.wk();
			this.wDouble = this.w.wk();
		}

		public DLL X
		{
			get { return this.x; }
		}

		public DLL Y
		{
			get { return this.y; }
		}

		public DLL W
		{
			get { return this.w; }
		}

		public double XDouble
		{
			get { return this.xDouble; }
		}

		public double YDouble
		{
			get { return this.yDouble; }
		}

		public double WDouble
		{
			get { return this.wDouble; }
		}

		/// <summary>
		/// Cross-multiplies, comparing x*other.W with other.X*w and doing the same for y; with
		/// positive weights this decides equality without division. Both comparisons run before
		/// either result is checked.
		/// </summary>
		public sealed override bool Equals(object obj)
		{
			if (obj == (object)this)
			{
				return true;
			}
			if (!(obj is HomogeneousPoint))
			{
				return false;
			}
			HomogeneousPoint other = (HomogeneousPoint)obj;
			int xCmp = this.x.bT(other.W).bx(other.X.bT(this.w));
			int yCmp = this.y.bT(other.W).bx(other.Y.bT(this.w));
			if (xCmp != 0)
			{
				return false;
			}
			return yCmp == 0;
		}

		/// <summary>
		/// Hashes only the signs of x and y, which do not depend on the scale since w is positive,
		/// so equal points such as (1,1,1) and (2,2,2) hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = this.x.wu();
			hash = 31 * hash + this.y.wu();
			return hash;
		}

		public override string ToString()
		{
			return string.Concat(new object[] { "X: ", this.x, " Y: ", this.y, " W: ", this.w });
		}
	}

	/// <summary>
	/// A directed segment between two homogeneous points, keeping scaled coordinate differences and
	/// its endpoints ordered by the DLK's comparer.
	/// </summary>
	internal sealed class ExactSegment
	{
		private readonly DLK geometry;

		private readonly HomogeneousPoint source;

		private readonly HomogeneousPoint target;

		private readonly HomogeneousPoint minPoint;

		private readonly HomogeneousPoint maxPoint;

		/// <summary>
		/// target.X*source.W - source.X*target.W, which is (xt/wt - xs/ws) times both weights; with
		/// positive weights its sign matches the real difference. From (1,0,1) to (6,0,2): 6*1 -
		/// 1*2 = 4, which is (3 - 1) * 2.
		/// </summary>
		private readonly DLL dx;

		private readonly DLL dy;

		public ExactSegment(HomogeneousPoint source, HomogeneousPoint target, DLK geometry)
		{
			this.source = source;
			this.target = target;
			this.dx = this.target.X.bT(this.source.W).bV(this.source.X.bT(this.target.W));
			this.dy = this.target.Y.bT(this.source.W).bV(this.source.Y.bT(this.target.W));
			this.geometry = geometry;
			// On a tie from geometry.at()'s comparer, target becomes minPoint.
			if (this.geometry.at().Compare((object)this.source, (object)this.target) < 0)
			{
				this.minPoint = this.source;
				this.maxPoint = this.target;
				return;
			}
			this.minPoint = this.target;
			this.maxPoint = this.source;
		}

		public HomogeneousPoint Source
		{
			get { return this.source; }
		}

		public HomogeneousPoint Target
		{
			get { return this.target; }
		}

		public DLL Dx
		{
			get { return this.dx; }
		}

		public DLL Dy
		{
			get { return this.dy; }
		}

		/// <summary>
		/// Both differences are zero exactly when the endpoints are the same point.
		/// </summary>
		public bool IsDegenerate
		{
			get { return this.dx.wu() == 0 && this.dy.wu() == 0; }
		}

		/// <summary>
		/// A degenerate segment contains only a point equal to its source. Otherwise the point must
		/// give 0 from geometry.Sh with the endpoints, and lie between minPoint and maxPoint in
		/// comparer order, both ends inclusive.
		/// </summary>
		public bool Contains(HomogeneousPoint point)
		{
			if (this.IsDegenerate)
			{
				return this.source.Equals(point);
			}
			if (this.geometry.Sh(this.Source, this.Target, point) != 0)
			{
				return false;
			}
			IComparer comparer = this.geometry.at();
			if (comparer.Compare((object)this.minPoint, (object)point) > 0)
			{
				return false;
			}
			return comparer.Compare((object)point, (object)this.maxPoint) <= 0;
		}

		/// <summary>
		/// Degenerate segments reduce to Contains. When wj gives 0 for both ends of other, the
		/// answer comes from endpoint containment in either direction. Otherwise other's ends must
		/// give different wj values against this, and this's ends different values against other.
		/// </summary>
		public bool Intersects(ExactSegment other)
		{
			if (this.IsDegenerate)
			{
				return other.Contains(this.source);
			}
			if (other.IsDegenerate)
			{
				return this.Contains(other.Source);
			}
			int otherSourceSide = this.geometry.wj(this, other.Source);
			int otherTargetSide = this.geometry.wj(this, other.Target);
			int sourceSide = this.geometry.wj(other, this.Source);
			int targetSide = this.geometry.wj(other, this.Target);
			if (otherSourceSide == 0 && otherTargetSide == 0)
			{
				return other.Contains(this.Source) || other.Contains(this.Target) || this.Contains(other.Source) || this.Contains(other.Target);
			}
			if (otherSourceSide == otherTargetSide)
			{
				return false;
			}
			return sourceSide != targetSide;
		}

		/// <summary>
		/// Same case split as Intersects, but it returns a point. In the case where wj gives 0 for
		/// both ends of other, it returns the first contained endpoint in the order s, t,
		/// otherSource, otherTarget; otherwise it returns null.
		/// </summary>
		public HomogeneousPoint GetIntersection(ExactSegment other)
		{
			HomogeneousPoint s = this.source;
			HomogeneousPoint t = this.target;
			HomogeneousPoint otherSource = other.Source;
			HomogeneousPoint otherTarget = other.Target;
			if (this.IsDegenerate)
			{
				return other.Contains(s) ? s : null;
			}
			if (other.IsDegenerate)
			{
				return this.Contains(otherSource) ? otherSource : null;
			}
			int otherSourceSide = this.geometry.wj(this, other.Source);
			int otherTargetSide = this.geometry.wj(this, other.Target);
			int sourceSide = this.geometry.wj(other, this.Source);
			int targetSide = this.geometry.wj(other, this.Target);
			if (otherSourceSide == 0 && otherTargetSide == 0)
			{
				if (other.Contains(s))
				{
					return s;
				}
				if (other.Contains(t))
				{
					return t;
				}
				if (this.Contains(otherSource))
				{
					return otherSource;
				}
				if (this.Contains(otherTarget))
				{
					return otherTarget;
				}
				return null;
			}
			if (otherSourceSide != otherTargetSide && sourceSide != targetSide)
			{
				return this.GetLineIntersection(other);
			}
			return null;
		}

		/// <summary>
		/// Intersection of the two infinite lines, or null when they are parallel or coincident.
		/// With ExactInteger values, (-dy, dx, -cross) is the cross product of the endpoint
		/// triples, and (x, y, denominator) is the two lines' cross product with all signs flipped.
		/// For (0,0)-(2,2) against (0,2)-(2,0) with weights 1: denominator 8, cross 0, otherCross
		/// 4, x = y = 8, which is (1,1).
		/// </summary>
		public HomogeneousPoint GetLineIntersection(ExactSegment other)
		{
			HomogeneousPoint s = this.source;
			HomogeneousPoint t = this.target;
			HomogeneousPoint otherSource = other.Source;
			HomogeneousPoint otherTarget = other.Target;
			DLL denominator = this.dy.bT(other.Dx).bV(other.Dy.bT(this.dx));
			if (denominator.wu() == 0)
			{
				return null;
			}
			DLL cross = t.X.bT(s.Y).bV(s.X.bT(t.Y));
			DLL otherCross = otherTarget.X.bT(otherSource.Y).bV(otherSource.X.bT(otherTarget.Y));
			DLL x = otherCross.bT(this.dx).bV(cross.bT(other.Dx));
			DLL y = otherCross.bT(this.dy).bV(cross.bT(other.Dy));
			return new HomogeneousPoint(x, y, denominator);
		}

		/// <summary>
		/// Equality is directed: the same endpoints in reverse order are not equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == (object)this)
			{
				return true;
			}
			if (!(obj is ExactSegment))
			{
				return false;
			}
			ExactSegment other = (ExactSegment)obj;
			if (!other.Source.Equals(this.source))
			{
				return false;
			}
			return other.Target.Equals(this.target);
		}

		public override int GetHashCode()
		{
			return 31 * this.source.GetHashCode() + this.target.GetHashCode();
		}

		public override string ToString()
		{
			return string.Concat(new object[] { "[S: ", this.source, " - T:", this.target, ']' });
		}
	}
}
