using System;


using System.Text;

namespace A
{
	/// <summary> DLLs can represent integers of any range.
	/// * DLLs are immutable - operations generate new DLLs rather than
	/// * changing existing ones.
	/// * (This is to make DLLs thread safe and to avoid aliasing bugs.)
	/// *
	/// * <p>
	/// * This implementation is just good, old-fashioned
	/// * sign-magnitude DLLs, held as 32-bit words.  It is <em>not</em> efficient
	/// * for large numbers.
	/// </summary>
	internal class DLL
	{
		private readonly int sign; // 0, -1, or 1.
		private readonly int[] words; // An array of 32-bit words, least significant first.
		
		// To make unsigned arithmetic easier.
		private const long LONG_MASK = 0xffffffffL;
		
		/// <summary>Cache of DLLs with small values.  Can be shared by threads. </summary>
		internal static readonly A.DLL ZERO;
		
		internal static readonly A.DLL ONE;
		
		/// <summary>The powers of Math.pow (2, 32), filled in when needed. </summary>
		private static readonly double[] twoingtos;
		
		static DLL()
		{
			ZERO = A.DLL.L(0L);
			ONE = A.DLL.L(1L);
			twoingtos = new double[20];
			twoingtos[0] = 1;
			twoingtos[1] = System.Math.Pow(2, 32);
		}
		
		private DLL(long num)
		{
			this.sign = A.DLL.M(num);
			if (this.sign == 0)
			{
				this.words = new int[0];
				return ;
			}
			
			// For long.MinValue the negation overflows back to itself, but the mask and the shift
			// still read out the unsigned magnitude 2^63.
			long abs = (num > 0)?num:- num;
			int hi = (int) (abs >> 32);
			this.words = hi != 0?new int[]{(int) (abs & LONG_MASK), hi}:new int[]{(int) (abs & LONG_MASK)};
		}
		
		/// <summary>Create a DLL from an array of 32-bit words, least significant first.
		/// * @param words an array of (unsigned) 32-bit words.
		/// </summary>
		internal DLL(int sign, int[] words)
		{
			this.sign = sign;
			// Words must be normalized with no zero most-significant word, because length
			// comparison, equality and hashing all assume it.
			if (words.Length == 0 || words[words.Length - 1] != 0)
				this.words = words;
			else
			{
				int index = A.DLL.M(words);
				// Copies only when there are high zeros to drop; an all-zero array gives index -1
				// and so a zero-length copy.
				this.words = index == words.Length - 1?words:A.DLL.M(words, index);
			}
		}
		
		/// <summary> Return the DLL representation of a (signed) integer. </summary>
		public static A.DLL L(long l)
		{
			return new A.DLL(l);
		}
		
		/// <summary>Add two DLLs, this and y, and return the sum. </summary>
		public virtual A.DLL L(A.DLL y)
		{
			if (this.sign == 0)
				return y;
			if (y.sign == 0)
				return this;
			if (this.sign == y.sign)
				return new A.DLL(this.sign, A.DLL.L(this.words, y.words));
			// With mixed signs the sum takes the sign of the larger magnitude; resultSign is that
			// of this, negated below when y is larger.
			int resultSign = this.sign >= 0 ? - y.sign : this.sign;
			int signum = A.DLL.M(this, y);
			if (signum < 0)
				return new A.DLL(- resultSign, A.DLL.M(y.words, this.words));
			if (signum == 0)
				return A.DLL.ZERO;
			else
				return new A.DLL(resultSign, A.DLL.M(this.words, y.words));
		}
		
		/// <summary>Subtract a DLL from another and return the difference. </summary>
		public virtual A.DLL T(A.DLL y)
		{
			if (this.sign == 0)
				return y.M();
			if (y.sign == 0)
				return this;
			if (this.sign != y.sign)
				return new A.DLL(this.sign, A.DLL.L(this.words, y.words));
			
			int signum = A.DLL.M(this, y);
			if (signum > 0)
				return new A.DLL(this.sign, A.DLL.M(this.words, y.words));
			else if (signum == 0)
				return A.DLL.ZERO;
			else
				return new A.DLL(- this.sign, A.DLL.M(y.words, this.words));
		}
		
		/// <summary> Add two magnitude DLLs, and return the sum, as a magnitude DLL. </summary>
		private static int[] L(int[] x_words, int[] y_words)
		{
			if (x_words.Length < y_words.Length)
				return A.DLL.L(y_words, x_words);
			
			int[] ans = new int[x_words.Length];
			int carry = 0, k;
			for (k = 0; k < y_words.Length; k++)
			{
				int x_word = x_words[k];
				int sum = x_word + y_words[k] + carry;
				ans[k] = sum;
				// Carry out of an unsigned 32-bit add is the top bit of (x&y)|((x|y)&~sum): set
				// when both inputs had it, or either had it and the sum lost it.
				carry = (int) ((uint) ((x_word & y_words[k]) | ((x_word | y_words[k]) & ~ sum)) >> 31);
			}
			
			for (; ; )
			{
				if (k >= x_words.Length)
					break;
				int x_word = x_words[k];
				int sum = x_word + carry;
				ans[k] = sum;
				// Only the carry is added here, so a carry out happens exactly when x had its top
				// bit set and the sum lost it, e.g. 0xFFFFFFFF + 1.
				carry = (int) ((uint) (x_word & ~ sum) >> 31);
				k++;
			}
			
			if (carry != 0)
			{
				// grow ans to make room for extra word:
				int[] tmp = new int[ans.Length + 1];
				System.Array.Copy((System.Array) ans, 0, (System.Array) tmp, 0, ans.Length);
				ans = tmp;
				ans[x_words.Length] = carry;
			}
			
			return ans;
		}
		
		/// <summary> Subtract two magnitude DLLs, and return the difference, as a magnitude DLL. </summary>
		private static int[] M(int[] x_words, int[] y_words)
		{
			// Callers pass x as the larger magnitude, so no borrow is left at the end and the
			// result fits in x's length.
			int[] ans = new int[x_words.Length];
			int carry = 0;
			for (int k = 0; k < y_words.Length; k++)
			{
				int x_word = x_words[k];
				int sum = x_word - y_words[k] - carry;
				ans[k] = sum;
				// Borrow out of x-y-borrow is the top bit of (~x&y)|(~(x^y)&sum), the
				// unsigned-subtract counterpart of the carry rule in the adder.
				carry = (int) ((uint) ((~ x_word & y_words[k]) | (~ (x_word ^ y_words[k]) & sum)) >> 31);
			}
			
			for (int k = y_words.Length; ; k++)
			{
				if (k >= x_words.Length)
					break;
				int x_word = x_words[k];
				int sum = x_word - carry;
				ans[k] = sum;
				carry = (int) ((uint) (~ x_word & sum) >> 31);
			}
			
			if (carry != 0)
			{
				ans[x_words.Length] = carry;
			}
			
			return ans;
		}
		
		/* Multiply this by another DLL and return the result. */
		public virtual A.DLL M(A.DLL y)
		{
			if (this.sign == 0)
				return A.DLL.ZERO;
			if (y.sign == 0)
				return A.DLL.ZERO;
			
			int[] x_words = y.words;
			int[] y_words = T(this.words);
			// Room for y's 16-bit units plus two units per word of x, enough for the full product
			// and the final carry of each row.
			int[] result = new int[y_words.Length + (2 * x_words.Length)];
			for (int k = 0; k < x_words.Length; k++)
			{
				// Words are split into 16-bit halves so each partial product plus carry stays
				// within 32 bits; half k lands at 16-bit offset 2k.
				A.DLL.M(x_words[k] & 0xFFFF, 2 * k, y_words, result);
				A.DLL.M((int) ((uint) (x_words[k] & - 65536) >> 16), (2 * k) + 1, y_words, result);
			}
			
			return new A.DLL(this.sign * y.sign, O(result)); // combineWords
		}
		
		/// <summary> Convert an array of ints, to an array of 16-bit units, stored little-end first.
		/// * Returns the 16-bit array. 
		/// </summary>
		private static int[] T(int[] words)
		{
			int[] result = new int[words.Length * 2];
			for (int i = 0; i < words.Length; i++)
			{
				result[i * 2] = words[i] & 0xFFFF;
				result[(i * 2) + 1] = (int) ((uint) (words[i] & - 65536) >> 16);
			}
			return result;
		}
		
		/// <summary> Convert an array of (16-bit units), stored little-end first, to an array of ints.
		/// * Returns the int array. 
		/// </summary>
		private static int[] O(int[] words)
		{
			// Trailing zero units are dropped before packing; the loop in L assumes at least one
			// nonzero unit, which holds because callers only multiply nonzero values.
			int len = L(words);
			bool even_length = (len % 2) == 0; // even_length
			int[] result = new int[(len + 1) / 2];
			if (even_length)
			// if even
				for (int i = 0; i < result.Length; i++)
				{
					int j = i * 2;
					result[i] = (words[j + 1] << 16) + words[j];
				}
			else // if odd
				for (int i = 0; i < (result.Length - 1); i++)
				{
					int j = i * 2;
					result[i] = (words[j + 1] << 16) + words[j];
				}
			// and the last odd one in the msb
			if (!even_length)
				result[result.Length - 1] = words[len - 1];
			
			return result;
		}
		
		/// <summary>result += (y * z) .</summary>
		internal static void M(int y, int zwordOffs, int[] z, int[] result)
		{
			int carry = 0;
			for (int i = 0; i < z.Length; i++)
			{
				// The 16-bit times 16-bit product and the addends can pass 2^31, so the int wraps;
				// the bit pattern still holds the right unsigned value, and the unsigned shift
				// below recovers the carry.
				int tmp = (z[i] * y) + result[zwordOffs + i] + carry;
				result[zwordOffs + i] = tmp & 0xFFFF;
				carry = (int) ((uint) tmp >> 16);
			}
			// This overwrites rather than adds, which holds because successive rows start one unit
			// higher and this slot is still zero when reached.
			result[zwordOffs + z.Length] = carry;
		}
		
		/// <summary>Return the negative - i.e. -1 times this. </summary>
		public virtual A.DLL M()
		{
			return new A.DLL(- this.sign, this.words);
		}
		
		/// <summary> Return the Square of this. </summary>
		public virtual A.DLL S()
		{
			return this.M(this);
		}
		
		/// <summary>Exponentiation *
		/// * @param tt a positive integer
		/// * @return this ^ tt
		/// </summary>
		public virtual A.DLL T(int tt)
		{
			if (tt < 0)
				throw new System.ArithmeticException("Negative exponent");
			if (tt == 0)
				return A.DLL.ONE;
			if (tt == 1)
				return this; //if x^1=x return it

			A.DLL result = A.DLL.ONE;
			A.DLL baseArg = this;
			// Raise the base to the power, one bit of the exponent at a time.
			int t = tt;

			while (t != 0)
			{
				if ((t & 1) != 0)
					result = result.M(baseArg);

				baseArg = baseArg.S();
				t >>= 1;
			}
			
			return result;
		}

		/* Return the sign: -1, 0 or 1. */
		public virtual int O()
		{
			return this.sign;
		}
		
		/// <summary>Return the DLL represented as a double. </summary>
		public virtual double L()
		{
			if (this.sign == 0)
				return 0;
			double d = 0;
			// Only the top three words matter, as 96 bits already exceed double precision; a
			// negative int word is read as unsigned by adding 2^32.
			for (int i = System.Math.Max(0, words.Length - 3); i < words.Length; i++)
			{
				int w = words[i];
				double dw;
				if (w >= 0)
					dw = w;
				else
					dw = w + twoingtos[1];
				double dm = dw * O(i);
				d = d + dm;
			}
			return this.sign < 0?- d:d;
		}
		
		/// <summary>Return twoingtos[1] ** i, using a table of pre-compute values. </summary>
		private static double O(int i)
		{
			if (i < twoingtos.Length)
			{
				// Table slots are filled lazily, so a zero means not yet computed; the slot is
				// filled from the previous one when that is known.
				if (twoingtos[i] != 0)
					return twoingtos[i];
				else
				{
					if (twoingtos[i - 1] == 0)
					{
						double res = System.Math.Pow(twoingtos[1], i);
						twoingtos[i] = res;
						return res;
					}
					else
					{
						double res = twoingtos[i - 1] * twoingtos[1];
						twoingtos[i] = res;
						return res;
					}
				}
			}
			else
				return System.Math.Pow(twoingtos[1], i);
		}
		
		/// <summary>Return the DLL represented as a long. </summary>
		public virtual long J()
		{
			switch (words.Length)
			{
				
				case 1: 
					return (long) (this.sign) * L(words[0]);
				
				case 0: 
					return 0;
				
				default: 
					return (long) (this.sign) * (((long) words[1] << 32) + L(words[0]));
				
			}
		}
		
		// Return the unsigned value of an int as a long.
		private static long L(int a)
		{
			return LONG_MASK & (int) a;
		}
		
		/// <summary>Return a string representation for this DLL. </summary>
		public override System.String ToString()
		{
			return this.Z();
		}
		
		/// <summary>Return the value in base 16, most significant digit first,
		/// * preceded by '-' if it is negative.
		/// </summary>
		internal virtual System.String Z()
		{
			if (this.sign == 0)
				return "0";
			StringBuilder stringbuf = null;
			int length = words.Length;
			stringbuf = new StringBuilder(length * 11);
			// Digits are produced least significant first and reversed at the end; inner words
			// give all 8 hex digits, the top word stops at its last nonzero one.
			for (int i = 0; i < length - 1; i++)
			{
				int op = words[i];
				for (int j = 0; j < 8; j++)
				{
					stringbuf.Append(M(op & 15));
					op = (int) ((uint) op >> 4);
				}
			}
			int bits = words[length - 1];
			while (bits != 0)
			{
				stringbuf.Append(M(bits & 15));
				bits = (int) ((uint) bits >> 4);
			}
			if (this.sign < 0)
				stringbuf.Append('-');
			
			char[] revb = stringbuf.ToString().ToCharArray();
			StringBuilder str2 = new StringBuilder();
			for (int i = revb.Length - 1; i >= 0; i--)
			{
				str2.Append(revb[i]);
			}
			return str2.ToString();
		}
		
		// Return the digit for a value below 16.
		private static System.String M(int x)
		{
			if (x < 10)
				return System.Convert.ToString(x);
			else if (x == 10)
				return "A.GKO";
			else if (x == 11)
				return "A.DOO";
			else if (x == 12)
				return "A.SSO";
			else if (x == 13)
				return "A.YOL";
			else if (x == 14)
				return "A.XNL";
			else if (x == 15)
				return "A.XJL";
			else
				throw new System.ArgumentException();
		}
		
		/*
		* COMPARISONS
		*/
		
		/// <summary>Compare this with another object.
		/// * If o is not a DLL throws InvalidCastException
		/// </summary>
		public virtual int M(System.Object o)
		{
			return this.O((A.DLL) o);
		}
		
		/// <summary>Compare this DLL with another DLL. </summary>
		public virtual int O(A.DLL y)
		{
			int ssign = KSM.Q(this.sign, y.sign);
			if (ssign != 0)
				return ssign;
			if (this.sign == 0)
				return 0;
			else
				return this.sign * A.DLL.M(this, y);
		}
		
		/// <summary> Compare the magnitude of one DLL against another.</summary>
		private static int M(A.DLL x, A.DLL y)
		{
			int val = KSM.Q(x.words.Length, y.words.Length);
			if (val != 0)
				return val;
			for (int i = x.words.Length - 1; i >= 0; i--)
			{
				int diff = A.DLL.M(x.words[i], y.words[i]);
				if (diff != 0)
					return diff;
			}
			return 0;
		}
		
		private static int M(int x, int y)
		{
			// Words are unsigned, so a negative int is the larger value.
			if (x < 0 && y >= 0)
				return 1;
			if (y < 0 && x >= 0)
				return - 1;
			return KSM.Q(x, y);
		}
		
		/// <summary>Does this DLL fit in a long? </summary>
		internal virtual bool T()
		{
			switch (words.Length)
			{
				
				case 0: 
				case 1: 
					return true;
				
				case 2: 
					// Two words fit in a long only while the top bit of the high word is clear.
					return (words[1] & 0x80000000) == 0;
				
				default: 
					return false;
				
			}
		}
		
		/* Calculate the hash code from the sign and the words. */
		public override int GetHashCode()
		{
			int code = 0;

			for (int i = 0; i < words.Length; i++)
				code = 31 * code + words[i];

			// Zero always hashes to 0, and equal magnitudes with opposite signs hash to negated
			// codes.
			return sign * code;
		}
		
		/// <summary>Does this DLL equal y? </summary>
		public override bool Equals(System.Object obj)
		{
			if (this == obj)
				return true;
			if (obj == null)
				return false;

			if (GetType() != obj.GetType())
				return false;

			A.DLL y = (A.DLL) obj;

			if (this.sign != y.sign)
				return false;

			if (this.words.Length != y.words.Length)
				return false;

			return NYO.M(words, y.words);
		}
		
		internal virtual int[] U()
		{
			return words;
		}
		
		internal static int M(long arg)
		{
			// equal
			if (arg == 0)
				return 0;

			return arg < 0 ? - 1 : 1;
		}
		
		// Length of x array disregarding most significant zero words.
		private static int L(int[] x)
		{
			int k = x.Length;
			while (x[k - 1] == 0)
				k--;
			
			return k;
		}
		
		// Index of the most significant non-zero word, or -1 if there is none.
		// It is used for non-normalized x[].
		private static int M(int[] x)
		{
			int k = x.Length - 1;
			while (k >= 0)
			{
				if (x[k] != 0)
					return k;
				k--;
			}

			return - 1;
		}
		
		// Return a copy of the first y + 1 words of x.
		private static int[] M(int[] x, int y)
		{
			int[] result = new int[y + 1];
			System.Array.Copy((System.Array) x, 0, (System.Array) result, 0, result.Length);
			return result;
		}
	}
}
