/*
 * Provides exact integer arithmetic and a point type built on it. Acj holds an integer as a plain
 * long while it fits, and moves to the sign-magnitude Ach form whenever a sum, difference, product
 * or negation could overflow 64 bits. That Ach form is created on first need and cached in bvv.
 * Ach stores the magnitude as 32-bit words, lowest first and read as unsigned, with no high zero
 * words, so comparing lengths compares sizes; it multiplies through 16-bit halves. Acn keeps three
 * such values with w made positive and tests equality by cross-multiplying, while AcA wraps angle
 * sums.
 */
namespace E
{
	internal sealed class AcA
	{
		// Adds two angles and shifts the sum by at most one full turn towards [0, 2pi).
		public static double A(double angle, double delta)
		{
			// Example: angle 6.0 plus delta 1.0 gives 7.0, which is at least 2pi (about 6.283), so
			// 0.717 is returned.
			double dd = angle + delta;
			if (dd >= 2 * System.Math.PI)
				dd -= 2 * System.Math.PI;
			else if (dd < 0)
				dd += 2 * System.Math.PI;
			return dd;
		}
	}
	
	internal sealed class Acj : AcY
	{
		/// <summary>
		/// Equals 2^62 - 1; two same-signed values each inside this bound add to less than 2^63 in
		/// magnitude, so their long sum cannot overflow.
		/// </summary>
		private const long HalfRange = 4611686018427387903L;

		/// <summary>
		/// True when U holds the exact value; when false the value lives only in bvv and U is a
		/// placeholder of 1.
		/// </summary>
		internal readonly bool W;
		internal readonly long U;

		/// <summary>
		/// Left 0 for the big form, so readers check W or bvv before using it.
		/// </summary>
		private readonly int sign;
		/// <summary>
		/// Filled lazily by Big() for long-form values, or set directly by the Ach constructor even
		/// when the value also fits in U.
		/// </summary>
		internal Ach bvv;
		
		internal int O = -1; // cached count of leading zero bits of the magnitude, -1 until computed.
		
		internal Acj(long val)
		{
			this.bvv = null;
			this.W = true;
			this.U = val;
			sign = val != 0 ? val > 0 ? 1 : -1 : 0;
		}
		
		internal Acj(Ach num)
		{
			this.bvv = num;
			// Values that P() accepts (magnitude below 2^63) are copied into U, so the long fast
			// paths apply to them.
			if (num.P())
			{
				this.W = true;
				this.U = num.n();
				sign = (this.U == 0 ? 0 : (this.U > 0 ? 1 : - 1));
			}
			else
			{
				this.W = false;
				this.U = 1;
				sign = 0;
			}
		}
		
		private Ach Big()
		{
			if (bvv == null)
				bvv = Ach.U(U);
			return bvv;
		}
		
		// Returns -1, 0 or 1 as this number is negative, zero or positive.
		internal int Q()
		{
			if (bvv == null)
				return sign;
			return bvv.K();
		}
		
		public AcY kO(AcY a)
		{
			Acj b = (Acj) a;
			// The long path runs when the signs differ, which cannot overflow, or when both are on
			// the same side within HalfRange; 2^62 + 2^62 fails the bound and goes through Ach.
			// Two zeros also fall to Ach, as neither sign test holds.
			if ((W && b.W) && (sign != b.sign || (sign > 0?(U < HalfRange && b.U < HalfRange):(sign < 0 && U > - HalfRange && b.U > - HalfRange))))
				return new Acj(U + b.U);
			else
				return new Acj(Big().Q(b.Big()));
		}
		
		public AcY ki(AcY a)
		{
			Acj b = (Acj) a;
			// Same-signed values cannot overflow when subtracted; for opposite signs each
			// magnitude must stay within HalfRange, so 5 - (-7) uses longs while 2^62 - (-2^62)
			// uses Ach.
			if ((W && b.W) && (sign == b.sign || (sign > 0?(U < HalfRange && b.U > - HalfRange):(sign < 0 && U > - HalfRange && b.U < HalfRange))))
				return new Acj(U - b.U);
			else
				return new Acj(Big().kY(b.Big()));
		}
		
		public AcY kT(AcY a)
		{
			Acj b = (Acj) a;
			// Counts summing above 64 mean the counted values have bit lengths adding to under 64,
			// so the product needs at most 63 bits; otherwise the Ach product is used.
			if (this.W && b.W && this.LeadingZeros() + b.LeadingZeros() > 64)
			{
				return new Acj(this.U * b.U);
			}
			else
				return new Acj(this.Big().ku(b.Big()));
		}
		
		/// <summary>
		/// Counts leading zero bits of the value returned by AIk.O with a binary search, halving
		/// the shift width from 32 down to 1.
		/// </summary>
		private int LeadingZeros()
		{  
			if (O >= 0)
				return O;
			long t;
			int count;
			t = AIk.O(U, 692, 687);
			if (t == 0)
			{
				O = 64;
				return O;
			}
			
			count = 64;
			long shifted = t >> 32;
			if (shifted != 0)
			{
				count -= 32;
				t = shifted;
			}
			
			shifted = t >> 16;
			if (shifted != 0)
			{
				count -= 16;
				t = shifted;
			}
			
			shifted = t >> 8;
			if (shifted != 0)
			{
				count -= 8;
				t = shifted;
			}
			
			shifted = t >> 4;
			if (shifted != 0)
			{
				count -= 4;
				t = shifted;
			}
			
			shifted = t >> 2;
			if (shifted != 0)
			{
				count -= 2;
				t = shifted;
			}
			
			// Here t is 1, 2 or 3: 2 or 3 occupy two bits, while 1 subtracts one. Example: t = 5
			// shifts once by 2, leaving count 62 and t 1, so 61 zeros, right for a 3-bit value.
			shifted = t >> 1;
			int zeros;
			if (shifted != 0)
				zeros = count - 2;
			else
				zeros = (int) (count - t);
			
			this.O = zeros;
			
			return O;
		}
		
		public int RE()
		{
			if (!W)
				return Big().K();
			else
				return sign;
		}
		
		public AcY RC()
		{
			// The negation of long.MinValue does not fit in a long, so that value is negated in
			// the Ach form.
			if (!W || U == long.MinValue)
				return new Acj(Big().o());
			else
				return new Acj(- U);
		}
		
		public int kN(object b)
		{
			Acj op = (Acj) b;
			if (W && op.W)
				return (AB.N(U, op.U));
			else
				return (Big().r(op.Big()));
		}
		
		public double RL()
		{
			if (W)
				return U;
			else
				return (Big().Q());
		}
		
		public override bool Equals(object x)
		{
			if (x == this)
				return true;
			if (!(x is Acj))
				return false;
			Acj op = (Acj) x;
			if (W != op.W)
				return false;
			if (W)
				return U == op.U;
			else
				return AFp.SnC.B<object, object>(Big(), op.Big(), 575, 544);
		}
		
		public override int GetHashCode()
		{
			// Hashes through Big(), so a long-form value creates and caches its Ach here.
			return Fh.wk.W<object>(Big(), 125, 'E');
		}
		
		public override string ToString()
		{
			if (W)
			{
				// Convert.ToString in base 16 writes negative longs as two's complement, so
				// negatives take this branch, which puts "-" before the text of the negated value.
				if (sign < 0)
					return AuA.U<string, string>("-", AYL.E(- U, 16, '\u009c', 205), 243, 135);
				else
					return System.Convert.ToString(U, 16);
			}
			else
				return AnQ.M<object>(Big(), 727, 761);
		}
		
		/// <summary>
		/// Loops on a state variable until state 11 returns result: state 3 picks the next state,
		/// state 0 sets result to the ceiling of value, state 6 passes value through, state 9
		/// counts a round, and the default path resets round and goes back to state 3.
		/// </summary>
		internal static double J(double value, char key, short mask)
		{
			double result = default(double);
			int round = 0;
			int state = 3;
			byte[] bytes = Ak.Yc;
			char[] chars = vI.cO;
			int[] numbers = AFI.YV;
			char[] table = pk.CU.YL;
			
			while (true)
			{
				switch (state)
				{
					case 0:
						result = System.Math.Ceiling(value);
						state = 9;
						break;
					
					case 3:
						// Subtraction binds tighter than XOR, so the test is ((key ^ mask) - 74) ^
						// round; when it is zero an entry minus itself gives state 0, otherwise
						// the next state comes from the byte array.
						state = ((key ^ mask) - 74 ^ round) == 0 ? chars[235] - chars[235] : bytes[194];
						break;
					
					case 4:
					case 10:
						state = table[6] - 27106;
						break;
					
					case 6:
						result = value;
						state = 9;
						break;
					
					case 7:
						round = 0;
						state = 3;
						break;
					
					case 8:
						state = 3;
						break;
					
					case 9:
						round++;
						// key * key + key is key times (key + 1), a product of consecutive
						// integers, so it stays even after int wraparound and this step always
						// goes to state 11.
						state = (key * key + key) % 2 == 0 ? 11 : numbers[75] - 3597;
						break;
					
					case 11:
						return result;
					
					default:
						state = 7;
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// Sign-magnitude integer: sign is -1, 0 or 1, and zero has an empty words array.
	/// </summary>
	internal sealed class Ach
	{
		/// <summary>
		/// Shared zero (M) and one (q) values returned by the arithmetic instead of new objects.
		/// </summary>
		internal static readonly Ach M;
		
		internal static readonly Ach q;		
		
		/// <summary>
		/// Cache of word position weights for double conversion; index 1 comes from AF.c in the
		/// static constructor, and a zero entry means not yet filled.
		/// </summary>
		private static readonly double[] wordPowers;
		
		private readonly int sign;
		
		private readonly int[] words;
		
		public static Ach U(long a)
		{
			return new Ach(a);
		}
		
		static Ach()
		{
			wordPowers = new double[20];
			M = Ach.U(0);
			q = Ach.U(1);
			wordPowers[0] = 1.0;
			wordPowers[1] = AF.c(2.0, 32.0, 'ʖ', 645);
		}
		
		private Ach(long value)
		{
			sign = m(value);
			if (sign == 0)
			{
				words = new int[0];
			}
			else
			{
				// For long.MinValue the negation stays negative, yet the shift and casts still
				// give words 0 and 0x80000000, which read unsigned is the magnitude 2^63.
				long data = value > 0?value: - value;
				int hi = (int) (data >> 32);
				words = hi != 0?new int[]{(int) (data & 4294967295L), hi}:new int[]{(int) (data & 4294967295L)};
			}
		}
		
		internal Ach(int sign, int[] data)
		{
			this.sign = sign;
			// Drops high zero words so the length reflects the magnitude; an all-zero array
			// becomes empty while keeping the given sign.
			if (data.Length == 0 || data[data.Length - 1] != 0)
			{
				words = data;
			}
			else
			{
				int zeros = HighestNonZero(data);
				words = zeros == data.Length - 1 ? data : Truncate(data, zeros);
			}
		}
		
		public Ach Q(Ach bnum)
		{
			if (sign == 0)
				return bnum;
			else if (bnum.sign == 0)
				return this;
			else if (sign == bnum.sign)
				return new Ach(sign, AddMagnitudes(words, bnum.words));
			
			int method;
			// The signs differ here, and method always ends up equal to this number's sign;
			// example: 3 + (-5) gives method 1 and cmp < 0, so the result is -(5 - 3) = -2.
			if (sign < 0)
				method = sign;
			else
				method = - bnum.sign;
			
			int cmp = CompareMagnitudes(this, bnum);
			if (cmp == 0)
				return M;
			else if (cmp > 0)
				return new Ach(method, SubtractMagnitudes(words, bnum.words));
			else
				return new Ach(- method, SubtractMagnitudes(bnum.words, words));
		}
		
		public Ach kY(Ach bnum)
		{
			// Zero minus b is b negated; with equal signs the larger magnitude keeps its sign,
			// flipped when it is bnum's (3 - 5 gives -(5 - 3)); opposite signs add magnitudes
			// under this number's sign.
			if (sign == 0)
				return bnum.o();
			else if (bnum.sign == 0)
				return this;
			else if (sign == bnum.sign)
			{
				int cmp = CompareMagnitudes(this, bnum);
				if (cmp > 0)
					return new Ach(sign, SubtractMagnitudes(words, bnum.words));
				else if (cmp < 0)
					return new Ach(- bnum.sign, SubtractMagnitudes(bnum.words, words));
				else
					return Ach.M;
			}
			else
				return new Ach(sign, AddMagnitudes(words, bnum.words));
		}
		
		private static int[] AddMagnitudes(int[] a, int[] b)
		{
			if (a.Length < b.Length)
				return AddMagnitudes(b, a);
			int[] temp = new int[a.Length];
			int carry = 0;
			for (int i = 0; i < b.Length; i++)
			{
				int x = b[i];
				int y = a[i];
				int s = x + y + carry;
				temp[i] = s;
				// Carry out of the top bit: set when both top bits are set, or either is set while
				// the sum's top bit is clear.
				carry = (int) ((uint) (x & y | (x | y) & ~s) >> 31);
			}

			for (int i = b.Length; i < a.Length; i++)
			{
				int x = a[i];
				int s = x + carry;
				temp[i] = s;
				carry = (int) ((uint) (x & ~s) >> 31);
			}

			if (carry != 0)
			{
				int[] ss = new int[temp.Length + 1];
				AYj.R<System.Array, System.Array>(temp, 0, ss, 0, temp.Length, 253, 209);
				temp = ss;
				temp[a.Length] = carry;
			}
			return temp;
		}
		
		/// <summary>
		/// Callers pass the larger magnitude as a, after CompareMagnitudes, so no borrow is left
		/// after the top word.
		/// </summary>
		private static int[] SubtractMagnitudes(int[] a, int[] b)
		{
			int[] temp = new int[a.Length];
			int borrow = 0;
			for (int i = 0; i < b.Length; i++)
			{
				int x = a[i];
				int y = b[i];
				int d = x - y - borrow;
				temp[i] = d;
				// Borrow out of the top bit: y's top bit set without x's, or equal top bits with
				// the difference's top bit set.
				borrow = (int) ((uint) (~x & y | ~(x ^ y) & d) >> 31);
			}

			for (int i = b.Length; i < a.Length; i++)
			{
				int x = a[i];
				int d = x - borrow;
				temp[i] = d;
				borrow = (int) ((uint) (~x & d) >> 31);
			}

			if (borrow != 0)
				temp[a.Length] = borrow;
			
			return temp;
		}
		
		/// <summary>
		/// Splits this number's words into 16-bit digits, lets o multiply in each half of every bb
		/// word at its digit offset, then packs digits back into words; the sign is the product of
		/// the signs.
		/// </summary>
		public Ach ku(Ach bb)
		{
			if (sign == 0)
			{
				return Ach.M;
			}
			else if (bb.sign != 0)
			{
				int[] shorter = this.words;
				int[] longer = bb.words;
				int[] shrt = SplitHalves(shorter);
				// Room for every product digit plus the carry slot that o writes past each row.
				int[] result = new int[shrt.Length + 2 * longer.Length];
				for (int i = 0; i < longer.Length; i++)
				{
					o(longer[i] & 65535, 2 * i, shrt, result);
					o((int) ((uint) (longer[i] & - 65536) >> 16), 2 * i + 1, shrt, result);
				}
				return new Ach(sign * bb.sign, JoinHalves(result));
			}
			else
				return Ach.M;
		}
		
		private static int[] SplitHalves(int[] xs)
		{
			int[] bs = new int[xs.Length * 2];
			for (int i = 0; i < xs.Length; ++i)
			{
				bs[i * 2] = xs[i] & 65535;
				bs[i * 2 + 1] = (int) ((uint) (xs[i] & - 65536) >> 16);
			}
			return bs;
		}
		
		/// <summary>
		/// Packs digit pairs into words after dropping high zero digits; an odd count leaves one
		/// digit in the last word, e.g. three digits give (d1 &lt;&lt; 16) + d0 and d2. UsedLength
		/// needs a nonzero digit, which a product of nonzero values has.
		/// </summary>
		private static int[] JoinHalves(int[] halves)
		{
			int boundynumpart = UsedLength(halves);
			bool even = boundynumpart%2==0;
			int[] res = new int[((boundynumpart+ 1) / 2)];
			int limit = even ? res.Length : res.Length - 1;
			for (int i = 0; i < limit; ++i)
			{
				int j;
				res[i] = (halves[(j = i * 2) + 1] << 16) + halves[j];
			}
			if (!even)
				res[res.Length - 1] = halves[boundynumpart - 1];
			return res;
		}
		
		/// <summary>
		/// Adds factor times the digit array into target from the given digit offset, storing
		/// digits below 65536. Each k is at most (2^16 - 1)^2 + 2(2^16 - 1) = 2^32 - 1, so read
		/// unsigned it is exact and the carry fits 16 bits.
		/// </summary>
		internal static void o(int factor, int offset, int[] halves, int[] target)
		{
			int i = 0;
			for (int j2 = 0; j2 < halves.Length; j2++)
			{
				int k = halves[j2] * factor + target[offset + j2] + i;
				target[offset + j2] = (k & 65535);

				i = (int) ((uint) k >> 16);
			}
			// Assigned, not added: offsets rise by one per call, so this slot has not been written
			// yet.
			target[offset + halves.Length] = i;
		}
		
		/// <summary>
		/// The negated value reuses the same words array, so both share storage.
		/// </summary>
		public Ach o()
		{
			return new Ach(- sign, words);
		}
		
		public Ach l()
		{
			return ku(this);
		}
		
		/// <summary>
		/// Square-and-multiply; example exp 5 (binary 101): result becomes v, v is squared twice to
		/// v^4, which is then multiplied in, giving v^5.
		/// </summary>
		public Ach kY(int exp)
		{
			if (exp < 0)
				throw new System.ArithmeticException("Negative exponent");
			
			if (exp == 0)
				return Ach.q;
			else if (exp == 1)
				return this;
			
			Ach v = this;
			Ach result = Ach.q;
			while (exp != 0)
			{
				if ((exp & 1) != 0)
					result = result.ku(v);
				v = v.l();
				exp = (int) (((uint) exp) >> 1);
			}
			return result;
		}
		
		
		public int K()
		{
			return sign;
		}
		
		public double Q()
		{
			if (sign == 0)
				return 0;
			double r = 0.0;
			// Sums words times their position weights from the index Auj.A returns; negative words
			// get wordPowers[1] added so they count as unsigned.
			for (int d = Auj.A(0, words.Length - 3, '.', 24); d < words.Length; ++d)
			{
				int word = words[d];
				double x = word;
				if (word < 0)
					x = word + wordPowers[1];
				r += x * WordWeight(d);
			}
			return (sign < 0 ? -r : r);
		}
		
		/// <summary>
		/// Indexes past the cache are computed by AF.c and not stored; otherwise a cached weight is
		/// reused, or built from the previous entry times wordPowers[1], or from AF.c, and stored.
		/// </summary>
		private static double WordWeight(int i2)
		{
			double iiii;
			if (i2 >= wordPowers.Length)
			{
				iiii = AF.c(wordPowers[1], i2, '\u0010', 3);
			}
			else
				if (wordPowers[i2] != 0)
			{
				iiii = wordPowers[i2];
			}
			else
				if (wordPowers[i2 - 1] != 0)
			{
				double o;
				o = wordPowers[i2 - 1] * wordPowers[1];
				wordPowers[i2] = o;
				iiii = o;
			}
			else
			{
				double o;
				o = AF.c(wordPowers[1], i2, '\u0004', 23);
				wordPowers[i2] = o;
				iiii = o;
			}
			return iiii;
		}
		
		/// <summary>
		/// Reads at most two words, so it is exact only for magnitudes P() accepts; ToUnsigned
		/// widens the low word without sign extension.
		/// </summary>
		public long n()
		{
			switch (words.Length)
			{

				case 1: 
					return sign * ToUnsigned(words[0]);

				case 0: 
					return 0;

				default: 
					long v;
					v = ((long) words[1] << 32) + ToUnsigned(words[0]);
					return sign * v;
			}
		}
		
		private static long ToUnsigned(int i)
		{
			return 4294967295L & i;
		}
		
		public override string ToString()
		{
			return this.X();
		}
		
		/// <summary>
		/// Collects lowercase hex digits least significant first, eight per lower word so inner
		/// zeros survive and only up to the top word's highest nonzero nibble, then reads them back
		/// to front; words {1, 2} give 200000001.
		/// </summary>
		internal string X()
		{
			if (sign == 0)
				return "0";
			
			System.Text.StringBuilder v = new System.Text.StringBuilder(words.Length * 11);
			for (int i = 0; i < words.Length - 1; i++)
			{
				int word = words[i];
				for (int j = 0; j < 8; j++)
				{
					uh.w<System.Text.StringBuilder, string>(v, HexDigit(word & 15), '\u0011', 93);
					word = (int) (((uint) word) >> 4);
				}
			}
			int y = words[words.Length - 1];
			while (y != 0)
			{
				uh.w<System.Text.StringBuilder, string>(v, HexDigit(y & 15), '\u0082', 206);
				y = (int) (((uint) y) >> 4);
			}
			if (sign < 0)
				Ajv.SBo.N<System.Text.StringBuilder>(v, '-', 479, 416);
			char[] m = Fh.q<string>(AnQ.M<object>(v, 499, 477), 730, 673);
			System.Text.StringBuilder jdtemp = new System.Text.StringBuilder();
			for (int i = m.Length - 1; i >= 0; i--)
			{
				char c = m[i];
				Ajv.SBo.N<System.Text.StringBuilder>(jdtemp, c, 777, 886);
			}
			return jdtemp.ToString();
		}
		
		private static string HexDigit(int i)
		{
			switch (i)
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
					if (i < 10)
					{
						return Bz.Q(i, 370, 317);
					}
					else
					{
						throw new System.ArgumentException();
					}

			}
		}
		
		public int ku(object a)
		{
			return r((Ach)a);
		}
		
		public int r(Ach x)
		{
			// Different signs decide at once; for equal nonzero signs the magnitude result is
			// multiplied by the sign, so the larger negative magnitude compares as smaller.
			int comp = AB.m(sign, x.sign);
			if (comp != 0)
				return comp;
			else if (sign == 0)
				return 0;
			else
				return sign * CompareMagnitudes(this, x);
		}
		
		/// <summary>
		/// Relies on trimmed words, so a longer array means a larger magnitude; equal lengths
		/// compare from the top word down.
		/// </summary>
		private static int CompareMagnitudes(Ach a, Ach b)
		{
			int sComp = AB.m(a.words.Length, b.words.Length);
			if (sComp != 0)
				return sComp;
			
			for (int i = a.words.Length - 1; i >= 0; i--)
			{
				int comp = CompareUnsigned(a.words[i], b.words[i]);
				if (comp != 0)
					return comp;
			}
			
			return 0;
		}
		
		/// <summary>
		/// Negative ints stand for 2^31 and above when read unsigned, so they order above every
		/// non-negative int.
		/// </summary>
		private static int CompareUnsigned(int a, int b)
		{
			if (a >= 0)
			{
				if (b < 0)
					return - 1;
				else
					return AB.m(a, b);
			}
			else
			{
				if (b >= 0)
					return 1;
				else
					return AB.m(a, b);
			}
		}
		
		/// <summary>
		/// True when the magnitude fits a long's non-negative range: one word at most, or two with
		/// the top bit clear (below 2^63).
		/// </summary>
		internal bool P()
		{
			if (words.Length < 2)
				return true;
			
			if (words.Length > 2)
				return false;
			
			return (words[1] & int.MinValue) == 0;
		}
		
		public override bool Equals(object a)
		{
			if (this== a)
				return true;

			if (a == null)
				return false;

			if ((object)zA.n<object>(this, 'ʊ', 749) != (object)Ajv.U<object>(a, 837, 'Ͳ'))
				return false;

			Ach c = (Ach)a;
			if (sign != c.sign)
				return false;

			if (words.Length != c.words.Length)
				return false;

			return Fj.Q(words, c.words);
		}
		
		/// <summary>
		/// Multiplying by sign gives zero the hash 0 and negates the hash of a negative value.
		/// </summary>
		public override int GetHashCode()
		{
			int r = 0;
			for (int i = 0; i < words.Length; i++)
				r = words[i] + 31 * r;
			return r * sign;
		}
		
		/// <summary>
		/// Returns the internal array itself, so changes through it alter this value.
		/// </summary>
		internal int[] I()
		{
			return words;
		}
		
		internal static int m(long l)
		{
			switch (l)
			{

				case 0L: 
					return 0;

				default: 
					if (l < 0)
						return - 1;
					return 1;

			}
		}
		
		private static int UsedLength(int[] b)
		{
			int cbl = b.Length;
			while (b[cbl - 1] == 0)
				cbl--;
			return cbl;
		}
		
		private static int HighestNonZero(int[] b)
		{
			// Returns -1 when every entry is zero.
			int z = b.Length - 1;
			while (z >= 0 && b[z] == 0)
				z--;
			return z;
		}
		
		private static int[] Truncate(int[] v, int highest)
		{
			int[] n = new int[highest + 1];
			AYj.R<System.Array, System.Array>(v, 0, n, 0, n.Length, 344, 372);
			return n;
		}
	}
	
	internal sealed class Acn
	{
		[System.Runtime.CompilerServices.SpecialName]
		public AcY f()
		{
			return x;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public AcY e()
		{
			return y;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public AcY a()
		{
			return w;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return xValue;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			return yValue;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return this.wValue;
		}
		
		private readonly AcY x;
		
		private readonly AcY y;
		
		private readonly AcY w;
		
		private readonly double xValue;
		
		private readonly double yValue;
		
		private readonly double wValue;
		
		public Acn(AcY x2, AcY y2, AcY w2)
		{
			// A w that is not positive negates all three, e.g. (3, -1, -2) becomes (-3, 1, 2); a
			// zero w stays zero.
			if (w2.RE() > 0)
			{
				x = x2;
				y = y2;
				w = w2;
			}
			else
			{
				x = x2.RC();
				y = y2.RC();
				w = w2.RC();
			}
			xValue = x.RL();
			yValue = y.RL();
			this.wValue = w.RL();
		}
		
		public sealed override bool Equals(object gObj)
		{
			if ((gObj == this))
				return true;
			if (gObj is Acn)
			{
				Acn g = (Acn) gObj;
				
				// Cross-multiplies to test that x/w and y/w match without division; (2, 4, 2)
				// equals (1, 2, 1) since 2*1 = 1*2 and 4*1 = 2*2.
				int res0 = x.kT(g.a()).kN(g.f().kT(w));
				int res1 = y.kT(g.a()).kN(g.e().kT(w));
				if (res0 == 0 && res1 == 0)
				{
					return true;
				}
			}
			return false;
		}
		
		public override int GetHashCode()
		{
			// w is stored positive, so the signs of x and y stay the same under scaling.
			int hash = x.RE();
			hash = 31 * hash + y.RE();
			return hash;
		}
		
		public override string ToString()
		{
			return AnA.g(new object[] { "X: ", x, " Y: ", y, " W: ", w }, 664, 750);
		}
	}
}
