using System;

namespace A
{
	/// <summary>
	/// Arbitrary-precision signed integer, stored as a sign and a magnitude of 32 bit words,
	/// least significant word first.
	/// </summary>
	internal class RSS
	{
		/// <summary> The constants zero and one</summary>
		internal static readonly RSS wd;
		/// <summary>
		/// Invariant: the magnitude never ends in a zero word, and zero has an empty magnitude;
		/// equality, comparison and the long conversion rely on this.
		/// </summary>
		internal static readonly RSS we;

		/// <summary> The current sign of this instance</summary>
		private readonly int sign;
		/// <summary> The magnitude vector of this instance</summary>
		private readonly int[] magnitude;
        /// <summary> Mask for the lower 32 bits of a long</summary>
        private const long LowWordMask = 4294967295L;
        /// <summary>
		/// The 20 first factors G^0,...,G^19 (cached powers of 2^{32})
		/// </summary>
		private static readonly double[] PowerCache;

		static RSS() 
		{
			{
				wd = P(0L);
				we = P(1L);
            }

            // Only the first two factors are filled here; WordFactor fills the rest on demand,
            // using zero to mean "not yet computed".
            PowerCache = new double[20];
            PowerCache[0] = 1.0d;
            PowerCache[1] = System.Math.Pow(2, 32);
        }

		/// <summary> Create a new RSS instance from a long value.
		/// Any value from -9223372036854775808 to 9223372036854775807 is accepted.
		/// </summary><param name="value">the long value of the instance
		/// </param>
		private RSS(long value) 
		{
			sign = S(value);
			if (sign == 0) 
			{
				magnitude = new int[0];
				return ;
			}
			// For long.MinValue the negation overflows back to itself, but masking and shifting
			// still give the right unsigned words 0 and 0x80000000.
			long a = value > 0L?value:- value;
			int b = (int) (a >> 32);
			// A single word is stored when the high half is zero, so no trailing zero word is
			// created.
			magnitude = (b == 0?(new int[]{(int) (a & LowWordMask)}):new int[]{(int) (a & LowWordMask) , b});

		}
		/// <summary> 
		/// Create a new RSS instance from a sign and a magnitude
		/// </summary>
		/// <param name="sign_Renamed">the sign of the instance</param>
		/// <param name="magnitude_Renamed">the magnitude of the instance as an array of 32 bit unsigned
		/// integers</param>
		internal RSS(int sign_Renamed, int[] magnitude_Renamed) 
		{
			sign = sign_Renamed;
			// A trailing zero word means the array must be trimmed; an all-zero array gives index
			// -1 and so an empty magnitude.
			if (magnitude_Renamed.Length == 0 || magnitude_Renamed[magnitude_Renamed.Length - 1] != 0) 
			{
				magnitude = magnitude_Renamed;
			}
			else
			{
				int b = HighestNonZeroIndex(magnitude_Renamed);
				magnitude = (b == (magnitude_Renamed.Length - 1)?magnitude_Renamed:Truncate(magnitude_Renamed, b));
			}
		}
		/// <summary> Build an RSS instance from a long value</summary>
		/// <param name="N">
		/// long to be converted: may be anywhere from -9223372036854775808 to 9223372036854775807.
		/// 
		/// </param>
		/// <returns> RSS instance with value N
		/// 
		/// </returns>
		public static RSS P(long N) 
		{
			return new RSS(N);
		}
		/// <summary> Returns a RSS instance whose value is (this + val).
		/// 
		/// </summary>
		/// <param name="A">tbe value to add: may be any RSS instance.
		/// 
		/// </param>
		/// <returns> this + val.
		/// 
		/// </returns>
		public virtual RSS P(RSS A) 
		{
			if (sign == 0)
				return A;
			else if (A.sign == 0)
				return this;
			else if (sign == A.sign)
				return new RSS(sign, AddMagnitudes(magnitude, A.magnitude));
			// Signs differ here, so the result takes the sign of the operand with the larger
			// magnitude and the smaller magnitude is subtracted from it.
			int c = CompareMagnitudes(this, A);
			if (c < 0) 
			{
				// A.sign is nonzero here, so this is -A.sign and the negation below restores A's
				// sign.
				int sum_sign = A.sign == 0?0:(A.sign > 0?- 1:1);
				return new RSS(- sum_sign, SubtractMagnitudes(A.magnitude, magnitude));
			}
			if (c == 0)
				return wd;
			int difference_sign = sign == 0?0:(sign < 0?- 1:1);
			return new RSS(difference_sign, SubtractMagnitudes(magnitude, A.magnitude));
		}
		/// <summary> Returns a RSS instance whose value is (this - val).
		/// 
		/// </summary>
		/// <param name="A">tbe value to subtract: may be any RSS instance.
		/// 
		/// </param>
		/// <returns> this - val.
		/// 
		/// </returns>
		public virtual RSS T(RSS A) 
		{
			// 0 - A is the negation of A.
			if (sign == 0)
				return A.S();
			if (A.sign == 0)
			{
				return this;
			}
			else if (sign == A.sign)
			{
				int c = CompareMagnitudes(this, A);
				if (c < 0) 
				{
					// Same signs with |this| < |A|: the result flips sign, e.g. 3 - 5 = -(5 - 3).
					return new RSS(- sign, SubtractMagnitudes(A.magnitude, magnitude));
				}
				else
				{
					if (c > 0)
					{
						return new RSS(sign, SubtractMagnitudes(magnitude, A.magnitude));
					}
					return wd;
				}
			}
			else
			{
				// Opposite signs: the magnitudes add and the sign of this is kept, e.g. 3 - (-5) =
				// 8.
				return new RSS(sign, AddMagnitudes(magnitude, A.magnitude));
			}
		}
		private static int[] AddMagnitudes(int[] A, int[] B) 
		{
			if (A.Length >= B.Length)
			{
				int[] sum = new int[A.Length];
				int carry = 0;
				int i;
				for (int i1 = 0; i1 < B.Length; ++i1)
				{
					i = B[i1];
					int s = i + A[i1] + carry;
					sum[i1] = s;
					// Carry out of an unsigned 32-bit add: set when both top bits are set, or one
					// is set and the sum's top bit is clear.
					carry = (int) ((uint) (((i) & A[i1]) | ((i | A[i1]) & (~s))) >> 31);
				}
				for (int i1 = B.Length; i1 < A.Length; ++i1)
				{
					int s = A[i1] + carry;
					sum[i1] = s;
					carry = (int) ((uint) (A[i1] & (~s)) >> 31);
				}
				if (carry != 0)
				{
					int[] tmp = new int[sum.Length + 1];
					Array.Copy(sum, 0, tmp, 0, sum.Length);
					sum = tmp;
					sum[A.Length] = 1;
				}
				return sum;
			}
			// The longer magnitude must come first, so the arguments are swapped.
			return RSS.AddMagnitudes(B, A);
		}
		/// <summary>
		/// Callers pass A with magnitude at least B's, so the final borrow is always zero.
		/// </summary>
		private static int[] SubtractMagnitudes(int[] A, int[] B)
		{
			int[] difference = new int[A.Length];
			int borrow = 0;
			for (int i = 0; i < B.Length; i++)
			{
				int a = A[i];
				int b = difference[i] = a - B[i] - borrow;
				// Borrow is taken from the sign bit of the usual unsigned borrow expression, as in
				// the add carry.
				borrow = (int) ((uint) (((~a) & B[i]) | (~(a ^ B[i])) & b) >> 31);
			}
			for (int i = B.Length; i < A.Length; i++)
			{
				int a = A[i];
				int b = difference[i] = a - borrow;
				borrow = (int) ((uint) ((~a) & b) >> 31);
			}
			if (borrow != 0)
			{
				difference[A.Length] = borrow;
			}
			return difference;
		}
		/// <summary> Returns a RSS instance whose value is (this * val).
		/// 
		/// </summary>
		/// <param name="A">value to be multiplied by this: may be any RSS instance.
		/// 
		/// </param>
		/// <returns> this * val
		/// 
		/// </returns>
		public virtual RSS S(RSS A) 
		{
			if (sign == 0 || A.sign == 0)
				return wd;
			int[] b = A.magnitude;
			// Working in 16-bit halves keeps each half-by-half product plus carry within 32 bits.
			int[] c = SplitHalfWords(magnitude);
			// Room for all partial products: each 16-bit digit of A writes c.Length digits plus
			// one carry.
			int[] d = new int[c.Length + 2 * b.Length];
			for (int index = 0; index < b.Length; index++)
			{
				S(b[index] & 65535, 2 * index, c, d);
				// The upper half of A's word goes one half-word position higher than the lower
				// half.
				S((int) ((uint) (b[index] & -65536) >> 16), 2 * index + 1, c, d);
			}
			// The result sign is the product of signs: equal signs give +1, opposite give -1.
			return new RSS(sign * A.sign, JoinHalfWords(d));
		}
		private static int[] SplitHalfWords(int[] A)
		{
			int[] result = new int[A.Length * 2];
			for (int i = 0; i < A.Length; i++)
			{
				result[i * 2] = A[i] & 65535;
				result[i * 2 + 1] = (int) ((uint) (A[i] & -65536) >> 16);
			}
			return result;
		}

		private static int[] JoinHalfWords(int[] A)
		{
			// Trailing zero half-words are dropped; the product is nonzero here, so the loop
			// stops.
			int i = TrimmedLength(A);
			bool evenLen = (i % 2 == 0);
			int[] result = new int[(i + 1) / 2];
			if (evenLen)
			{
				int n = result.Length;
				for (int k = 0; k < n; k++)
				{
					int j = k * 2;
					result[k] = (A[j + 1] << 16) + A[j];
				}
			}
			else
			{
				for (int k = 0, n = result.Length - 1; k < n; k++)
				{
					int j = k * 2;
					result[k] = (A[j + 1] << 16) + A[j];
				}
				// Odd length: the last half-word becomes a word of its own.
				result[result.Length - 1] = A[i - 1];
			}
			return result;
		}
		// Multiply the half words of A by the half word k and add them to R at the given offset;
		// the final carry is stored after them
		internal static void S(int k, int offset, int[] A, int[] R) 
		{
			int carry = 0;

			for (int i = 0; i < A.Length; i++) 
			{
				// Overwrites the slot at the given offset and adds into the carry; a 16x16 product
				// plus two 16-bit terms fits an unsigned 32-bit value.
				int product = A[i] * k + R[offset + i] + carry;
				R[offset + i] = product & 65535;
				carry = (int) (((uint) product) >> 16);
			}
			// Assigns rather than adds, since this slot was not yet written by an earlier pass of
			// the caller.
			R[offset + A.Length] = carry;
		}
		/// <summary> Returns the negation of this instance.
		/// 
		/// </summary>
		/// <returns> -this
		/// 
		/// </returns>
		public virtual RSS S() 
		{
			return new RSS(- sign, magnitude);
		}
		/// <summary> Returns a RSS instance whose value is the square of abs(this).
		/// 
		/// </summary>
		/// <returns> abs(this) * abs(this)
		/// 
		/// </returns>
		public virtual RSS R() 
		{
			// Squaring through multiplication gives a positive sign for any nonzero value, hence
			// abs(this) squared.
			return this.S(this);
		}
		/// <summary> Returns this raised to the power of exponent.
		/// 
		/// </summary>
		/// <param name="Z">the exponent
		/// 
		/// </param>
		/// <returns> this ^ exponent
		/// 
		/// </returns>
		public virtual RSS T(int Z) 
		{
			if (Z == 0)
				return we;
			if (Z == 1)
				return this;
			if (Z < 0)
			{
				throw new ArithmeticException("Negative exponent");
			}
			// Square-and-multiply: e.g. Z = 5 (binary 101) multiplies in factor^1 and factor^4.
			RSS factor = this, result = we;
			for (int i = Z; i != 0; i >>= 1)
			{
				if ((i & 1) != 0)
				{
					result = result.S(factor);
				}
				factor = factor.R();
			}
			return result;
		}
		/// <summary> Returns the sign of this RSS instance:
		/// <UL>
		/// <LI>0 if (this == 0),</LI>
		/// <LI>1 if (this &gt; 0),</LI>
		/// <LI>-1 if (this &lt; 0)</LI>
		/// </UL>
		/// </summary>
		/// <returns>The sign of this RSS instance
		/// 
		/// </returns>
		public virtual int L() 
		{
			return sign;
		}
		/// <summary> Converts this instance to a double, using its three most significant words.</summary>
		/// <returns> an approximating double
		/// 
		/// </returns>
		public virtual double P() 
		{
			if (sign == 0) 
			{
                return 0.0;
            }
            double sum = 0.0;
            // Only the three most significant words are used; lower words fall below double
            // precision.
            for (int j = System.Math.Max(0, magnitude.Length - 3); j < magnitude.Length; ++j)
            {
                int signum = magnitude[j];
                double word;
                if (signum >= 0)
                {
                    word = signum;
                }
                else
                {
                    // A negative int word stands for the unsigned value word + 2^32.
                    word = signum + PowerCache[1];
                }
                sum += word * WordFactor(j);
            }
            if (sign >= 0)
            {
                return sum;
            }
            else
            {
                return -sum;
            }
		}

		private static double WordFactor(int N)
		{
			if (N < PowerCache.Length)
			{
				if (PowerCache[N] != 0)
				{
					return PowerCache[N];
				}
				double factor;
				// A cached lower power is reused by one multiply; otherwise Pow computes it
				// directly.
				if (PowerCache[N - 1] != 0)
				{
					factor = PowerCache[(N - 1)]*PowerCache[1];
				}
				else
				{
					factor = System.Math.Pow(PowerCache[1], N);
				}
				return PowerCache[N] = factor;
			}
			return System.Math.Pow(PowerCache[1], N);
		}

        
        /// <summary> Converts this instance to a long.
		/// 
		/// </summary>
		/// <returns> a long
		/// 
		/// </returns>
		public virtual long F() 
		{
			switch (magnitude.Length) 
			{
				case 1 :
					// ToUnsigned keeps words with the top bit set positive.
					return sign * ToUnsigned(magnitude[0]);
				case 0 :
					return 0;
				default :
					// Only the two lowest words are used; larger magnitudes lose their high words.
					return sign * ((((long)magnitude[1]) << 32) + ToUnsigned(magnitude[0]));
					
			}
		}
		private static long ToUnsigned(int N) 
		{
			return LowWordMask & N;
		}
		
		/// <summary> Returns the hexadecimal representation of this RSS.
		/// 
		/// </summary>
		/// <returns> a string representation of this instance.
		/// 
		/// </returns>
		public override System.String ToString()
		{
			return V();
		}
		internal virtual System.String V()
		{
			if (sign == 0)
				return "0";
			System.Text.StringBuilder temp = new System.Text.StringBuilder(magnitude.Length*11);
			// Lower words emit all eight hex digits, zeros included, so place values stay aligned.
			for (int i = 0; i < magnitude.Length - 1; ++i)
			{
				int value_Renamed = magnitude[i];
				for (int j = 0; j < 8; ++j)
				{
					temp.Append(HexDigit(value_Renamed & 0xF));
					value_Renamed = (int) (((uint) value_Renamed) >> 4);
				}
			}

			int v = magnitude[magnitude.Length - 1];
			// The top word emits only its significant digits, so there are no leading zeros.
			while (v != 0)
			{
				temp.Append(HexDigit(v & 0xF));
				v = (int) (((uint) v) >> 4);
			}
			if (sign < 0)
				temp.Append('-');
			
			// Digits were appended least significant first and the sign last, so the string is
			// reversed.
			char[] str = temp.ToString().ToCharArray();
			System.Text.StringBuilder retval = new System.Text.StringBuilder();
			for (int i = str.Length - 1; i >= 0; --i)
			{
				retval.Append(str[i]);
			}
			return retval.ToString();
		}

		
		private static System.String HexDigit(int N) 
		{
			switch (N) 
			{
				case 10: 
					return "A.RIC";
				case 11: 
					return "A.TCC";
				case 12: 
					return "A.WPC";
				case 13: 
					return "A.PCS";
				case 14: 
					return "A.MBS";
				case 15: 
					return "A.QRS";
				default: 
					if (N < 10)
						return System.Convert.ToString(N);
					throw new ArgumentException();
				
			}
		}
		/// <summary> Compares this RSS instance against the provided Object.
		/// 
		/// </summary>
		/// <param name="obj">the other Object to compare to
		/// 
		/// </param>
		/// <returns> 
		/// <UL>
		/// <LI>0 if (this == obj),</LI>
		/// <LI>1 if (this &gt; obj),</LI>
		/// <LI>-1 if (this &lt; obj)</LI>
		/// </UL>
		/// 
		/// </returns>
		public virtual int S(System.Object obj) 
		{
			return L((RSS) obj);
		}
		
		/// <summary> Compares this RSS instance against the provided RSS instance.
		/// 
		/// 
		/// </summary>
		/// <param name="other">the RSS instance to compare this to
		/// 
		/// </param>
		/// <returns> 
		/// <UL>
		/// <LI>0 if (this == val),</LI>
		/// <LI>1 if (this &gt; val),</LI>
		/// <LI>-1 if (this &lt; val)</LI>
		/// </UL>
		/// 
		/// </returns>
		public virtual int L(RSS other) 
		{
			int cmp = TLE.I(sign, other.sign);
			if (cmp != 0)
				return cmp;
			// Equal signs: for negatives, a larger magnitude means a smaller value.
			return (sign == 0) ? 0 : (sign * RSS.CompareMagnitudes(this, other));
		}

		private static int CompareMagnitudes(RSS A, RSS B)
		{
			// Trimmed magnitudes make a longer array a larger value.
			int sizeCompare = TLE.I(A.magnitude.Length, B.magnitude.Length);
			if (sizeCompare != 0)
				return sizeCompare;

			for (int i = A.magnitude.Length - 1; i >= 0; --i)
			{
				int cmp = RSS.CompareUnsigned(A.magnitude[i], B.magnitude[i]);
				if (cmp != 0)
					return cmp;
			}
			return 0;
		}
		/// <summary>
		/// Compares ints as unsigned: a negative int holds the top bit and so is larger.
		/// </summary>
		private static int CompareUnsigned(int A, int B) 
		{
			if (A >= 0) 
			{
				return (B >= 0)?TLE.I(A, B):- 1;
			}
			else 
			{
				return (B < 0)?TLE.I(A, B):1;
			}
		}
		internal virtual bool T() 
		{
			// True when the value fits in a long: at most two words and a clear top bit on the
			// second.
			return magnitude.Length < 2 || ((magnitude.Length == 2) && ((magnitude[1] & Int32.MinValue) == 0));
		}
		
		/// <summary> Returns true only if this instance has the same value as the object provided.
		/// 
		/// </summary>
		/// <param name="obj">the object to compare to
		/// 
		/// </param>
		/// <returns> true if this instance equals the provided object
		/// 
		/// </returns>
		public  override System.Boolean Equals(System.Object obj) 
		{
			if (this == obj) 
			{
				return true;
			}
			else if (obj == null || (this.GetType() != obj.GetType())) 
			{
				return false;
			}
			else 
			{
				RSS r = (RSS) obj;
				if (sign != r.sign) return false;
				// Trimmed magnitudes make equal values have identical arrays.
				return (magnitude.Length != r.magnitude.Length) ? false : JVC.S(magnitude, r.magnitude);
			}
		}
		
		/// <summary> Computes a hash code for the current RSS instance</summary>
		/// <returns> a hash code for this instance
		/// 
		/// </returns>
		public override int GetHashCode() 
		{
			int result = 0;
			for (int i = 0; i < magnitude.Length; i++) 
			{
				result = 31 * result + magnitude[i];
			}
			// Multiplying by the sign makes a value and its negation hash differently, and zero
			// hash to 0.
			return sign * result;
		}

		internal virtual int[] K() 
		{
			return magnitude;
		}
		
		internal static int S(long value_Renamed) 
		{
			return (value_Renamed == 0)?0:((value_Renamed < 0)?- 1:1);
		}

		private static int TrimmedLength(int[] input)
		{
			int n = input.Length;
			while (input[n - 1] == 0)
			{
				n--;
			}
			return n;
		}
		private static int HighestNonZeroIndex(int[] A)
		{
			int i;
			for (i = A.Length - 1; i >= 0 && A[i] == 0; --i)
			{
				;
			}

			return i;
		}
		
		private static int[] Truncate(int[] A, int P) 
		{
			int[] resized = new int[P + 1];
			Array.Copy(A, 0, resized, 0, resized.Length);
			return resized;
		}

	}
}
