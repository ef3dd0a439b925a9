namespace zaldaNia.Algorithms.Geometry
{

	using System;

	/// <summary>
	/// Immutable representation for an integer of arbitrary size that allows to perform basic arithmetic operations
	/// without loss of precision.
	/// </summary>

	sealed class Fraction
	{
		/*
		 * The value is stored as its signum and its magnitude. The magnitude is the absolute value written as a
		 * linear combination of powers of 2^32; the int array holds the coefficients, least significant first.
		 */

		internal static readonly Fraction ZERO;

		/// <summary>
		/// The constant 1 represented as a fraction.
		/// </summary>
		internal static readonly Fraction ONE;

		static readonly double[] WordPowers;

		readonly int _signum;
		/// <summary>
		/// Little-endian 32-bit words of the absolute value. Every word is treated as unsigned, so
		/// a negative int here only means its top bit is set. Zero is the empty array.
		/// </summary>
		readonly int[] _mag;

		/// <summary>
		/// Initializes the static fields of the class.
		/// </summary>
		static Fraction()
		{
			ZERO = Create(0);
			ONE = Create(1);
			WordPowers = new double[20];
			WordPowers[0] = 1;
			WordPowers[1] = Math.Pow(2, 32);
		}

		/// <summary>
		/// Creates a fraction that represents the given long value.
		/// </summary>
		public static Fraction Create(long val)
		{
			return new Fraction(val);
		}

		/// <summary>
		/// Initializes this instance to represent the given long integer.
		/// </summary>
		/// <param name="val">The value to represent.</param>
		Fraction(long val)
		{
			_signum = SignumOfInt(val);

			if (_signum == 0)
			{
				_mag = new int[0];
				return;
			}

			// For long.MinValue the negation wraps back to itself, but the later shift and mask
			// read the same bits as the unsigned 2^63, so the magnitude is still correct.
			long v = val > 0 ? val : -val;
			int highWord = (int)(v >> 32);

			int[] magnitude;
			if (highWord != 0)
			{
				// Example: 2^32 + 5 gives { 5, 1 }, low word first.
				magnitude = new[] { (int)(v & 0xFFFFFFFF), highWord };
			}
			else
			{
				magnitude = new[] { (int)(v & 0xFFFFFFFF) };
			}

			_mag = magnitude;
		}

		/// <summary>
		/// Initializes this instance to represent the given integer given by its absolute value and signum.
		/// </summary>
		/// <param name="signum">The signum of the value, either +1, 0 or -1.</param>
		/// <param name="mag">The absolute value of the number.</param>
		internal Fraction(int signum, int[] mag)
		{
			_signum = signum;

			// Trailing zero words are trimmed so that comparison by length stays valid. The array
			// is kept without a copy when its top word is already nonzero.
			if (mag.Length == 0 || mag[mag.Length - 1] != 0)
			{
				_mag = mag;
				return;
			}

			// Strip the zero words at the end of the magnitude.
			int n = FirstNonzeroIntIndex(mag);
			// When every word is zero, n is -1 and the result is an empty magnitude.
			_mag = n == mag.Length - 1 ? mag : Copy(mag, n);
		}


		/// <summary>
		/// Returns the sum of this value and the given value.
		/// </summary>
		/// <param name="diminutive">The addend.</param>
		public Fraction Add(Fraction diminutive)
		{
			if (_signum == 0)
			{
				return diminutive;
			}

			if (diminutive._signum == 0)
			{
				return this;
			}

			if (_signum != diminutive._signum)
			{
				// The signs differ here, so the magnitude with the larger absolute value decides
				// the sign of the sum and is the one the other is subtracted from.
				int n = Compare(this, diminutive);
				if (n >= 0)
				{
					// Here n is both >= 0 and <= 0, that is equal magnitudes, so the sum is
					// exactly zero.
					if (n <= 0)
					{
						return ZERO;
					}

					return new Fraction(_signum, Subtract(_mag, diminutive._mag));
				}

				int tempSigNum = diminutive._signum;
				return new Fraction(tempSigNum, Subtract(diminutive._mag, _mag));
			}

			return new Fraction(_signum, Add(_mag, diminutive._mag));
		}

		/// <summary>
		/// Returns the difference of this value and the given value.
		/// </summary>
		/// <param name="diminutive">The subtrahend.</param>
		public Fraction Subtract(Fraction diminutive)
		{
			if (_signum == 0)
			{
				return diminutive.Negate();
			}

			if (diminutive._signum == 0)
			{
				return this;
			}

			if (_signum != diminutive._signum)
			{
				// Opposite signs: subtracting means adding the magnitudes, and the result keeps
				// this value's sign.
				return new Fraction(_signum, Add(_mag, diminutive._mag));
			}

			int n = Compare(this, diminutive);
			if (n < 0)
			{
				// |this| < |diminutive| with equal signs, so the difference has the opposite sign
				// of the subtrahend.
				return new Fraction(-diminutive._signum, Subtract(diminutive._mag, _mag));
			}

			return n > 0 ? new Fraction(_signum, Subtract(_mag, diminutive._mag)) : ZERO;
		}

		/// <summary>
		/// Returns the sum of the two given magnitudes.
		/// </summary>
		static int[] Add(int[] big, int[] little)
		{
			if (big.Length < little.Length)
			{
				return Add(little, big);
			}

			var result = new int[big.Length];

			int carry = 0;
			for (int i = 0; i < little.Length; i++)
			{
				int littleI = little[i];
				int bigI = big[i];
				int sum = littleI + bigI + carry;
				result[i] = sum;
				// Unsigned carry-out from the top bit. A carry occurs when both operands have the
				// top bit set, or when either has it set and the sum does not.
				carry = (int)((uint)(littleI & bigI | (littleI | bigI) & ~sum) >> 31);
			}
			for (int i = little.Length; i < big.Length; i++)
			{
				int bigI = big[i];
				int sum = bigI + carry;
				result[i] = sum;
				// A carry leaves the word only when bigI has its top bit set and the sum no longer
				// does.
				carry = (int)((uint)(bigI & ~sum) >> 31);
			}

			if (carry != 0)
			{
				// Result must grow in length
				int[] temp = new int[result.Length + 1];
				Array.Copy(result, 0, temp, 0, result.Length);
				result = temp;
				result[big.Length] = carry;
			}
			return result;
		}

		/// <summary>
		/// Returns the difference big - little of two magnitudes where big is not smaller than little.
		/// </summary>
		static int[] Subtract(int[] big, int[] little)
		{
			var difference = new int[big.Length];

			int borrow = 0;
			for (int i = 0; i < little.Length; i++)
			{
				int bigI = big[i];
				int littleI = little[i];

				int minuend = bigI - littleI - borrow;
				difference[i] = minuend;
				// Unsigned borrow: it occurs when little has the top bit and big does not, or when
				// both tops are equal and the result has the top bit set.
				borrow = (int)((uint)(~bigI & littleI | ~(bigI ^ littleI) & minuend) >> 31);
			}
			for (int i = little.Length; i < big.Length; i++)
			{
				int bigI = big[i];

				int minuend = bigI - borrow;
				difference[i] = minuend;
				// A borrow propagates only when bigI is 0 and wraps to 0xFFFFFFFF.
				borrow = (int)((uint)(~bigI & minuend) >> 31);
			}

			if (borrow != 0)
			{
				difference[big.Length] = borrow;
			}

			return difference;
		}

		/// <summary>
		/// Returns the product of this fraction and v.
		/// </summary>
		/// <param name="v">The second factor.</param>
		public Fraction Multiply(Fraction v)
		{
			if (_signum == 0 || v._signum == 0)
			{
				return ZERO;
			}
			return new Fraction(_signum * v._signum, Multiply(_mag, v._mag));
		}

		static int[] Multiply(int[] x, int[] y)
		{
			// The words are split into 16-bit digits, so that digit * digit + digit + carry fits
			// in 32 bits without losing the carry.
			int[] a = Copy(x);

			// Each y word adds two 16-bit digit rows at offsets 2i and 2i + 1, plus one carry
			// digit per row, so 2 * y.Length extra digits cover the product.
			int[] result = new int[a.Length + 2 * y.Length];

			for (int i = 0; i < y.Length; i++)
			{
				// Both digit rows are accumulated into result. ImultAdd overwrites the single slot
				// after its row, which is safe only because the rows are applied in increasing
				// offset order and that slot was still zero.
				ImultAdd(y[i] & 0xFFFF, 2 * i, a, result);
				ImultAdd((int)((uint)y[i] >> 16), 2 * i + 1, a, result);
			}
			return Splice(result);
		}

		static int[] Copy(int[] y)
		{
			var result = new int[y.Length * 2];
			for (int i = 0; i < y.Length; i++)
			{
				result[2 * i] = y[i] & 0xFFFF;
				result[2 * i + 1] = (int)((uint)y[i] >> 16);
			}
			return result;
		}

		/*
		 * Compress 16-bit numbers back to 32-bit processor words.
		 */
		static int[] Splice(int[] y)
		{
			int realLength = Normalize(y);
			bool even = realLength % 2 == 0;
			// Example: 5 significant 16-bit digits give 3 words, and the odd last digit becomes
			// the top word on its own.
			int length = (realLength + 1) >> 1;
			var result = new int[length];
			if (even)
			{
				for (int i = 0; i < length; i++)
				{
					int n = i << 1;
					result[i] = ((y[n + 1] << 16) + y[n]);
				}
			}
			else
			{
				for (int i = 0; i < result.Length - 1; i++)
				{
					int n = i << 1;
					result[i] = ((y[n + 1] << 16) + y[n]);
				}
				result[result.Length - 1] = y[realLength - 1];
			}
			return result;
		}

		/// <summary>
		/// Performs an internal large multiplication with a scalar.
		/// </summary>
		/// <param name="factor0">The scalar factor.</param>
		/// <param name="offset">The offset to the big array at which to start multiplication.</param>
		/// <param name="factors">The 16-bit digits to multiply.</param>
		/// <param name="product">The existing partial product.</param>
		internal static void ImultAdd(int factor0, int offset, int[] factors, int[] product)
		{
			int carry = 0;

			for (int i = 0; i < factors.Length; i++)
			{
				// Every term is below 2^16, so the value is at most (2^16-1)^2 + 2*(2^16-1) = 2^32
				// - 1. It can set the sign bit, which is why the carry is read with an unsigned
				// shift.
				int temp = factors[i] * factor0 + product[offset + i] + carry;

				product[offset + i] = temp & 0xFFFF;
				carry = (int)((uint)temp >> 16);
			}
			product[offset + factors.Length] = carry;
		}

		/// <summary>
		/// Returns this*(-1).
		/// </summary>
		public Fraction Negate()
		{
			return new Fraction(-_signum, _mag);
		}

		/// <summary>
		/// Returns this * this.
		/// </summary>
		public Fraction Square()
		{
			return Multiply(this);
		}

		/// <summary>
		/// Returns this raised to the <c>exp</c>th power.
		/// </summary>
		public Fraction Pow(int exp)
		{
			if (exp < 0)
			{
				throw new ArithmeticException("Negative exponent");
			}
			if (exp == 0)
			{
				return ONE;
			}
			else if (exp == 1)
			{
				return this;
			}

			Fraction y = ONE;
			Fraction x = this;
			// Square-and-multiply: y collects x^(2^k) for every set bit k of exp. Example: exp 5 =
			// 101b gives x * x^4.
			while (exp != 0)
			{
				if ((exp & 1) != 0)
				{
					y = y.Multiply(x);
				}
				x = x.Square();
				exp >>= 1;
			}

			return y;
		}

		/// <summary>
		/// Returns the signum of this value, either +1, 0 or -1.
		/// </summary>
		public int Signum()
		{
			return _signum;
		}

		/// <summary>
		/// Converts this fraction to a double. Note that this involves a loss of precision if this value cannot be
		/// exactly represented as a double.
		/// </summary>
		public double ToDouble()
		{
			if (_signum == 0)
			{
				return 0;
			}

			double d = 0;
			// Only the top three words are summed. Together they hold 96 bits, more than a
			// double's mantissa, so the lower words cannot change the result.
			for (int i = Math.Max(0, _mag.Length - 3); i < _mag.Length; i++)
			{
				int m = _mag[i];
				// The stored word is unsigned, so a negative int is shifted up by 2^32.
				double v = m >= 0 ? m : m + WordPowers[1];
				double f = v * WordPower(i);
				d += f;
			}

			return _signum >= 0 ? d : -d;
		}

		private static double WordPower(int power)
		{
			if (power >= WordPowers.Length)
			{
				// Powers beyond the cache are computed each time and not stored.
				return Math.Pow(WordPowers[1], power);
			}

			if (WordPowers[power] != 0)
			{
				return WordPowers[power];
			}

			if (WordPowers[power - 1] == 0)
			{
				double x = Math.Pow(WordPowers[1], power);
				WordPowers[power] = x;
				return x;
			}

			double asn = WordPowers[power - 1] * WordPowers[1];
			WordPowers[power] = asn;
			return asn;
		}

		/// <summary>
		/// Converts this fraction to a long.
		/// </summary>
		public long ToLong()
		{
			switch (_mag.Length)
			{
				case 0:
					return 0;
				case 1:
					// This is exact only when IsInteger holds. Any words above the second are
					// ignored.
					return _signum * LongIntReinterpret(_mag[0]);
				default:
					long n = ((long)_mag[1] << 32) | LongIntReinterpret(_mag[0]);
					return _signum * n;
			}
		}

		static long LongIntReinterpret(int x)
		{
			return 0xFFFFFFFFL & x;
		}

		public override string ToString()
		{
			return ToBase16();
		}

		internal string ToBase16()
		{
			if (_signum == 0)
			{
				return "0";
			}

			var sb = new System.Text.StringBuilder(_mag.Length * 11);

			for (int i = 0; i < _mag.Length - 1; i++)
			{
				int v = _mag[i];
				// Each lower word is written as exactly 8 hex digits, zero-padded, least
				// significant digit first. The string is reversed at the end.
				for (int j = 0; j < 8; j++)
				{
					sb.Append(HexDigitToString(v & 0xF));
					v >>= 4;
				}
			}

			int topWord = _mag[_mag.Length - 1];
			// The top word is written without leading zeros. It is never zero here because
			// magnitudes are trimmed.
			while (topWord != 0)
			{
				sb.Append(HexDigitToString(topWord & 0xF));
				topWord = (int)((uint)topWord >> 4);
			}

			if (_signum < 0)
			{
				sb.Append('-');
			}

			char[] chars = (sb.ToString()).ToCharArray();
			var reversed = new System.Text.StringBuilder();
			for (int i = chars.Length - 1; i >= 0; --i)
			{
				char c = chars[i];
				reversed.Append(c);
			}

			return reversed.ToString();
		}

		static string HexDigitToString(int v)
		{
			if (v < 10)
			{
				return v.ToString();
			}

			switch (v)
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

		public int CompareTo(object o)
		{
			return Compare((Fraction)o);
		}

		/// <summary>
		/// Returns an int which is positive, negative, or zero as this value is numerically greater than, less
		/// than, or equal to <c>val</c>.
		/// This method allows the comparison without creating a new object.
		/// </summary>
		public int Compare(Fraction val)
		{
			int hi = zaldaNia.Algorithms.Util.Comparers.CompareInts(_signum, val._signum);
			if (hi != 0)
			{
				return hi;
			}
			if (_signum == 0)
			{
				return 0;
			}
			// The signs are equal here, so comparing magnitudes and multiplying by the sign orders
			// negative values the right way round.
			return _signum * Compare(this, val);
		}

		static int Compare(Fraction v0, Fraction v1)
		{
			// This relies on trimmed magnitudes: a longer magnitude is always the larger one.
			int hi = zaldaNia.Algorithms.Util.Comparers.CompareInts(v0._mag.Length, v1._mag.Length);
			if (hi != 0)
			{
				return hi;
			}

			int i = v0._mag.Length - 1;
			while (i >= 0)
			{
				hi = Compare(v0._mag[i], v1._mag[i]);
				if (hi != 0)
				{
					return hi;
				}
				i--;
			}
			return 0;
		}

		static int Compare(int v0, int v1)
		{
			// The words are compared as unsigned values, so a word with the top bit set is larger
			// than any word without it.
			if (v0 < 0)
			{
				if (v1 >= 0)
				{
					return 1;
				}
			}
			else if (v1 < 0)
			{
				return -1;
			}

			return zaldaNia.Algorithms.Util.Comparers.CompareInts(v0, v1);
		}

		/// <summary>
		/// Returns whether this fraction fits into a long.
		/// </summary>
		internal bool IsInteger()
		{
			if (_mag.Length < 2)
			{
				return true;
			}
			else if (_mag.Length == 2)
			{
				// The top bit of the second word must be clear, so that the value fits into 63
				// bits plus the sign.
				return (_mag[1] & 0x80000000) == 0;
			}
			return false;
		}

		public override bool Equals(object o)
		{
			if (this == o) return true;
			if (o == null) return false;
			if (this.GetType() != o.GetType()) return false;

			Fraction val = (Fraction)o;
			if (_signum != val._signum) return false;
			if (_mag.Length != val._mag.Length)
				return false;
			return System.Linq.Enumerable.SequenceEqual(_mag, val._mag);
		}

		/// <summary>
		/// Calculates a hash code for this value.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = 0;

			for (int i = 0; i < _mag.Length; i++)
			{
				// Magnitudes are trimmed, so equal values give equal hash codes.
				hashCode = 31 * hashCode + _mag[i];
			}
			return _signum * hashCode;
		}

		/// <summary>
		/// Returns the magnitude of this value.
		/// </summary>
		internal int[] GetMagnitude()
		{
			return _mag;
		}

		/// <summary>
		/// Returns the signum of the given long.
		/// </summary>
		internal static int SignumOfInt(long val)
		{
			if (val != 0)
			{
				return val < 0 ? -1 : 1;
			}
			return 0;
		}

		/// <summary>
		/// Returns the length of the given array without the zero entries at its end.
		/// </summary>
		static int Normalize(int[] val)
		{
			int newIndex = val.Length;
			do
			{
				// This assumes at least one nonzero entry. An all-zero array runs past the start
				// and throws an index exception.
				if (val[newIndex - 1] != 0)
				{
					break;
				}
				newIndex--;
			} while (true);

			return newIndex;
		}

		/// <summary>
		/// Returns the index of the last nonzero int value in the
		/// little-endian integer array i.e. skips the zero words at its end.
		/// </summary>
		/// <param name="x">The array.</param>
		/// <returns>Index of the last element of the array that does not have a 0 value, or -1 if there is none.</returns>
		static int FirstNonzeroIntIndex(int[] x)
		{
			for (int i = x.Length - 1; i >= 0; i--)
			{
				if (x[i] != 0)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns a new array that contains the byte information of the given <c>big</c> only until the index
		/// given by <c>upperBound</c>.
		/// </summary>
		/// <param name="big">The big to copy.</param>
		/// <param name="upperBound">The upper bound index to which the big is copied.</param>
		static int[] Copy(int[] big, int upperBound)
		{
			var result = new int[upperBound + 1];
			Array.Copy(big, 0, result, 0, result.Length);
			return result;
		}
	}
}
