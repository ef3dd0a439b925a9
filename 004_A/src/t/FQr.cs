/*
 * Implements an arbitrary-precision signed integer: a sign of -1, 0 or 1 and a magnitude of 32-bit
 * words, least significant first and read as unsigned. After construction there are no zero high
 * words, so zero has an empty array. Addition and subtraction become magnitude addition or
 * subtraction once CompareMagnitudes picks the larger operand. Multiplication works in 16-bit
 * halves so each partial product fits in 32 bits, and every result passes through the trimming
 * constructor. The static constructor sets up brk, s and a lazily filled table of word-base powers
 * used for double conversion.
 */
using System;

namespace t
{
	
	internal sealed class FQr
	{
		public static FQr j(long value)
		{
			return new FQr(value);
		}
		
		/// <summary>
		/// Splits the absolute value into a low word and, when nonzero, a high word; e.g. 2^32+5
		/// gives [5, 1].
		/// </summary>
		private FQr(long value)
		{
			this.signum = FQr.Ij(value);
			if (this.signum == 0)
			{
				this.magnitude = new int[0];
			}
			else
			{
				long x = (value > 0)?value:- value;
				int high = (int) (x >> 32);
				if (high == 0)
				{
					int[] words = new int[1];
					words[0] = (int) (x & 4294967295L);
					this.magnitude = words;
				}
				else
				{
					int[] words = new int[2];
					words[0] = (int) (x & 4294967295L);
					words[1] = high;
					this.magnitude = words;
				}
			}
		}
		
		/// <summary>
		/// Keeps words as given when the array is empty or its top word is nonzero; otherwise
		/// copies up to the last nonzero word. All-zero words give LastNonZeroIndex -1 and so an
		/// empty magnitude, while the sign is kept as passed.
		/// </summary>
		internal FQr(int sign, int[] words)
		{
			this.signum = sign;
			if (words.Length == 0 || words[words.Length - 1] != 0)
			{
				this.magnitude = words;
			}
			else
			{
				int last = FQr.LastNonZeroIndex(words);
				this.magnitude = ((last == words.Length - 1)?words:FQr.CopyPrefix(words, last));
			}
		}
		
		/// <summary>
		/// Addition. With opposite signs the result takes this value's sign when its magnitude is
		/// larger and the opposite sign when it is smaller; e.g. 3 + (-5): 3 &lt; 5, so the sign is
		/// -1 and the magnitude is 5 - 3 = 2. Equal magnitudes give brk.
		/// </summary>
		public FQr V(FQr other)
		{
			if (this.signum == 0)
			{
				return other;
			}
			if (other.signum == 0)
			{
				return this;
			}
			if (this.signum == other.signum)
			{
				return new FQr(this.signum, AddMagnitudes(this.magnitude, other.magnitude));
			}
			int resultSign;
			if (this.signum >= 0)
			{
				resultSign = - other.signum;
			}
			else
			{
				resultSign = this.signum;
			}
			int comparison = FQr.CompareMagnitudes(this, other);
			
			if (comparison >= 0)
			{
				if (comparison <= 0)
				{
					return FQr.brk;
				}
				
				return new FQr(resultSign, SubtractMagnitudes(this.magnitude, other.magnitude));
			}
			
			return new FQr(- resultSign, SubtractMagnitudes(other.magnitude, this.magnitude));
		}
		
		/// <summary>
		/// Subtraction. Zero minus other negates other, and same signs subtract the smaller
		/// magnitude from the larger. Opposite signs add the magnitudes and keep this value's sign,
		/// e.g. 3 - (-4) = 7.
		/// </summary>
		public FQr OQ(FQr other)
		{
			if (this.signum == 0)
			{
				return other.V();
			}
			
			if (other.signum == 0)
			{
				return this;
			}
			
			if (this.signum == other.signum)
			{
				int comparison = FQr.CompareMagnitudes(this, other);
				
				if (comparison >= 0)
				{
					
					if (comparison <= 0)
					{
						return FQr.brk;
					}
					
					return new FQr(this.signum, SubtractMagnitudes(this.magnitude, other.magnitude));
				}
				
				return new FQr(- this.signum, SubtractMagnitudes(other.magnitude, this.magnitude));
			}
			else
			{
				return new FQr(this.signum, AddMagnitudes(this.magnitude, other.magnitude));
			}
		}
		
		/// <summary>
		/// Swaps the arguments so the first is never shorter. Each word's carry is bit 31 of
		/// (x&amp;y)|((x|y)&amp;~k), which is the unsigned carry out. A final carry grows the array
		/// by one word, e.g. [0xFFFFFFFF] + [1] gives [0, 1].
		/// </summary>
		static private int[] AddMagnitudes(int[] longer, int[] shorter)
		{
			if (longer.Length < shorter.Length)
			{
				return AddMagnitudes(shorter, longer);
			}
			int[] sum = new int[longer.Length];
			
			int carry = 0;
			int i;
			for (i = 0; i < shorter.Length; i++)
			{
				int x = shorter[i];
				int y = longer[i];
				int k = x + y + carry;
				sum[i] = k;
				carry = (int) (((uint) ((x & y) | ((x | y) & (~ k)))) >> 31);
			}
			
			for (i = shorter.Length; i < longer.Length; i++)
			{
				int word = longer[i];
				int k = word + carry;
				sum[i] = k;
				carry = (int) (((uint) (word & (~ k))) >> 31);
			}
			if (carry != 0)
			{
				int[] array = new int[sum.Length + 1];
				sum.CopyTo(array, 0);
				sum = array;
				sum[longer.Length] = carry;
			}
			return sum;
		}
		
		/// <summary>
		/// The shown callers pass the larger magnitude first, as chosen by CompareMagnitudes. The
		/// borrow is bit 31 of (~x&amp;y)|(~(x^y)&amp;k), and zero high words left in the result
		/// are trimmed by the FQr constructor.
		/// </summary>
		static private int[] SubtractMagnitudes(int[] larger, int[] smaller)
		{
			int[] result = new int[larger.Length];
			
			int borrow = 0;
			int i;
			for (i = 0; i < smaller.Length; i++)
			{
				int x = larger[i];
				int y = smaller[i];
				int k = x - y - borrow;
				result[i] = k;
				borrow = (int) (((uint) (((~ x) & y) | ((~ (x ^ y)) & k))) >> 31);
			}
			
			for (i = smaller.Length; i < larger.Length; i++)
			{
				int word = larger[i];
				int k = word - borrow;
				result[i] = k;
				borrow = (int) (((uint) ((~ word) & k)) >> 31);
			}
			if (borrow != 0)
			{
				result[larger.Length] = borrow;
			}
			return result;
		}
		
		/// <summary>
		/// Schoolbook multiplication in base 2^16: each word of other is split into two halves, and
		/// G multiplies each half against all halves of this at offsets 2i and 2i+1. The product
		/// array holds halves.Length + 2·factor.Length digits, and FromHalfWords repacks it into
		/// words.
		/// </summary>
		public FQr Ot(FQr other)
		{
			if (this.signum == 0 || other.signum == 0)
			{
				return FQr.brk;
			}
			int[] factor = other.magnitude;
			int[] halves = FQr.ToHalfWords(this.magnitude);
			int[] product = new int[halves.Length + 2 * factor.Length];
			for (int i = 0; i < factor.Length; i++)
			{
				FQr.G(factor[i] & 65535, 2 * i, halves, product);
				FQr.G((int) (((uint) (factor[i] & (- 65536))) >> 16), 2 * i + 1, halves, product);
			}
			return new FQr(this.signum * other.signum, FromHalfWords(product));
		}
		
		static private int[] ToHalfWords(int[] words)
		{
			int[] halves = new int[words.Length * 2];
			for (int i = 0; i < words.Length; i++)
			{
				halves[i * 2] = words[i] & 65535;
				halves[i * 2 + 1] = (int) (((uint) (words[i] & (- 65536))) >> 16);
			}
			return halves;
		}
		
		/// <summary>
		/// Needs at least one nonzero half for TrimmedLength. Halves are paired into words, low
		/// half first, and an odd count leaves the last word as a lone half; e.g. [0x5678, 0x1234,
		/// 0x9] gives [0x12345678, 0x9].
		/// </summary>
		static private int[] FromHalfWords(int[] halves)
		{
			int length = FQr.TrimmedLength(halves);
			bool even = length % 2 == 0;
			int[] words = new int[(length + 1) / 2];
			int fullWords;
			
			if (!even)
			{
				fullWords = words.Length - 1;
			}
			else
			{
				fullWords = words.Length;
			}
			for (int j = 0; j < fullWords; j++)
			{
				int index = j * 2;
				words[j] = (halves[index + 1] << 16) + halves[index];
			}
			if (!even)
			{
				words[words.Length - 1] = halves[length - 1];
			}
			return words;
		}
		
		/// <summary>
		/// Adds halves·factor into product starting at offset. Each term is at most (2^16-1)^2 plus
		/// two values below 2^16, so it fits in 32 unsigned bits, and the uint shift gives the
		/// exact carry. The final carry is assigned rather than added because Ot raises the offset
		/// by one per call, so that slot has not been written yet.
		/// </summary>
		static internal void G(int factor, int offset, int[] halves, int[] product)
		{
			int carry = 0;
			for (int i = 0; i < halves.Length; i++)
			{
				int value = halves[i] * factor + product[offset + i] + carry;
				product[offset + i] = value & 65535;
				carry = (int) (((uint) value) >> 16);
			}
			product[offset + halves.Length] = carry;
		}
		
		/// <summary>
		/// The new value shares this value's magnitude array.
		/// </summary>
		public FQr V()
		{
			return new FQr(- this.signum, this.magnitude);
		}
		
		public FQr q()
		{
			return this.Ot(this);
		}
		
		/// <summary>
		/// Square-and-multiply: for exponent 5 (binary 101), result is multiplied by p and then by
		/// p^4, with power squared at every step. Exponent 0 returns s even for a zero base.
		/// </summary>
		public FQr OQ(int exponent)
		{
			if (exponent < 0)
			{
				throw new System.ArithmeticException("Negative exponent");
			}
			if (exponent == 0)
			{
				return FQr.s;
			}
			if (exponent == 1)
			{
				return this;
			}
			FQr power = this;
			FQr result = FQr.s;
			int remaining = exponent;
			while (remaining != 0)
			{
				if ((remaining & 1) != 0)
				{
					result = result.Ot(power);
				}
				power = power.q();
				remaining >>= 1;
			}
			return result;
		}
		
		public int j()
		{
			return this.signum;
		}
		
		/// <summary>
		/// Sums each word times the matching power from PowerOfWordBase, starting at the index
		/// given by wK.J. Words that are negative as int get powers[1] added so they count as
		/// unsigned.
		/// </summary>
		public double W()
		{
			if (this.signum == 0)
			{
				return 0.0;
			}
			double sum = 0.0;
			for (int i = wK.J(0, this.magnitude.Length - 3, 'ġ', 258); i < this.magnitude.Length; i++)
			{
				double term = ((this.magnitude[i] >= 0)?((double) this.magnitude[i]):((double) this.magnitude[i] + FQr.powers[1])) * FQr.PowerOfWordBase(i);
				sum += term;
			}
			return (this.signum >= 0)?sum:- sum;
		}
		
		/// <summary>
		/// Table entries other than the first two stay zero until computed and are then cached.
		/// When the previous power is already cached, an entry costs one multiply by powers[1];
		/// otherwise Vh.b computes it. Exponents past the 20-entry table are never cached.
		/// </summary>
		static private double PowerOfWordBase(int exponent)
		{
			if (exponent < FQr.powers.Length)
			{
				if (FQr.powers[exponent] != 0.0)
				{
					return FQr.powers[exponent];
				}
				if (FQr.powers[exponent - 1] == 0.0)
				{
					double result = Vh.b(FQr.powers[1], exponent, 780, 880);
					FQr.powers[exponent] = result;
					return result;
				}
				double next = FQr.powers[exponent - 1] * FQr.powers[1];
				FQr.powers[exponent] = next;
				return next;
			}
			return Vh.b(FQr.powers[1], exponent, 480, 412);
		}
		
		/// <summary>
		/// With two or more words only the low two are read, so the result is right only when FF is
		/// true.
		/// </summary>
		public long m()
		{
			switch (this.magnitude.Length)
			{
				
				case 1: 
					return (long) this.signum * FQr.ToUnsigned(this.magnitude[0]);
				
				case 0: 
					return 0;
				
				default: 
					return (long) this.signum * (((long) this.magnitude[1] << 32) + FQr.ToUnsigned(this.magnitude[0]));
				
			}
		}
		
		static private long ToUnsigned(int word)
		{
			// Masking to the low 32 bits makes a negative word read as unsigned.
			return 4294967295L & (long) word;
		}
		
		public override System.String ToString()
		{
			return this.FV();
		}
		
		/// <summary>
		/// Hex digits are appended least significant first: 8 per lower word, keeping inner zeros,
		/// then the top word without leading zeros, then '-'. The char array from the helpers is
		/// then copied in reverse; e.g. [0x1, 0x2] builds "100000002", which becomes "200000001".
		/// </summary>
		internal System.String FV()
		{
			if (this.signum == 0)
			{
				return "0";
			}
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(this.magnitude.Length * 11);
			for (int i = 0; i < this.magnitude.Length - 1; i++)
			{
				int word = this.magnitude[i];
				for (int j = 0; j < 8; j++)
				{
					MV.U<System.String,System.Text.StringBuilder>(stringBuilder, FQr.HexDigit(word & 15), 496, 448);
					word = (int) (((uint) word) >> 4);
				}
			}
			int last = this.magnitude[this.magnitude.Length - 1];
			while (last != 0)
			{
				MV.U<System.String,System.Text.StringBuilder>(stringBuilder, FQr.HexDigit(last & 15), 989, 1005);
				last = (int) (((uint) last) >> 4);
			}
			if (this.signum < 0)
			{
				FwG.V<System.Text.StringBuilder>(stringBuilder, '-', 395, 450);
			}
			char[] digits = lO.Ym.YK.G<System.String>(FQF.O<System.Object>(stringBuilder, 146, 255), 416, 'Ɔ');
			System.Text.StringBuilder reversed = new System.Text.StringBuilder();
			int index = digits.Length - 1;
			while (index >= 0)
			{
				char c = digits[index];
				FwG.V<System.Text.StringBuilder>(reversed, c, 325, 268);
				index--;
			}
			return reversed.ToString();
		}
		
		static private System.String HexDigit(int digit)
		{
			if (digit < 10)
			{
				return FQJ.Gjc.h(digit, 'Ǆ', 'ǌ');
			}
			// Digits 10 to 15 map to lowercase letters, and any larger value throws
			// ArgumentException.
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
					break;
				
			}
			throw new System.ArgumentException();
		}
		
		public int Ot(System.Object other)
		{
			return this.IC((FQr) other);
		}
		
		/// <summary>
		/// Signs are checked first through FP.K. For equal nonzero signs the magnitude order is
		/// flipped when negative, so -5 sorts below -3.
		/// </summary>
		public int IC(FQr other)
		{
			int signComparison = FP.K(this.signum, other.signum);
			if (signComparison != 0)
			{
				return signComparison;
			}
			if (this.signum == 0)
			{
				return 0;
			}
			return this.signum * FQr.CompareMagnitudes(this, other);
		}
		
		static private int CompareMagnitudes(FQr first, FQr second)
		{
			// Because magnitudes are trimmed, a longer one counts as larger outright; equal
			// lengths compare from the most significant word down.
			int lengthComparison = FP.K(first.magnitude.Length, second.magnitude.Length);
			if (lengthComparison != 0)
			{
				return lengthComparison;
			}
			for (int i = first.magnitude.Length - 1; i >= 0; i--)
			{
				int wordComparison = FQr.CompareUnsigned(first.magnitude[i], second.magnitude[i]);
				if (wordComparison != 0)
				{
					return wordComparison;
				}
			}
			return 0;
		}
		
		static private int CompareUnsigned(int first, int second)
		{
			// A negative int has bit 31 set, so as unsigned it is larger than any non-negative
			// one.
			if (first < 0)
			{
				if (second >= 0)
				{
					return 1;
				}
			}
			else if (second < 0)
			{
				return - 1;
			}
			return FP.K(first, second);
		}
		
		/// <summary>
		/// True when the value fits in a signed long: at most one word, or two words whose high
		/// word has its top bit clear.
		/// </summary>
		internal bool FF()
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
		
		public override bool Equals(System.Object value)
		{
			if ((System.Object) this == value)
			{
				return true;
			}
			if (value == null)
			{
				return false;
			}
			if ((object) lN.YG.d<object>(this, 'ħ', 352) != (object) Fli.Gej.i<object>(value, 'ˆ', 748))
			{
				return false;
			}
			FQr other = (FQr) value;
			// Sign and length are cheap checks made before the arrays are compared word by word.
			if (this.signum != other.signum)
			{
				return false;
			}
			if (this.magnitude.Length != other.magnitude.Length)
			{
				return false;
			}
			return lC.Vh(this.magnitude, other.magnitude);
		}
		
		public override int GetHashCode()
		{
			// Polynomial hash over the words, multiplied by the sign, so zero hashes to 0.
			int hash = 0;
			for (int i = 0; i < this.magnitude.Length; i++)
			{
				hash = 31 * hash + this.magnitude[i];
			}
			return this.signum * hash;
		}
		
		/// <summary>
		/// Returns the internal array itself, so changing it changes this value.
		/// </summary>
		internal int[] Fp()
		{
			return this.magnitude;
		}
		
		static internal int Ij(long value)
		{
			if (value == 0)
			{
				return 0;
			}
			if (value >= 0)
			{
				return 1;
			}
			return - 1;
		}
		
		/// <summary>
		/// Stops just past the last nonzero word; the caller must make sure one exists.
		/// </summary>
		static private int TrimmedLength(int[] words)
		{
			int i;
			for (i = words.Length; words[i - 1] == 0; i--)
			{
			}
			return i;
		}
		
		/// <summary>
		/// Returns -1 when every word is zero.
		/// </summary>
		static private int LastNonZeroIndex(int[] words)
		{
			int i;
			for (i = words.Length - 1; i >= 0 && words[i] == 0; i--)
			{
			}
			return i;
		}
		
		static private int[] CopyPrefix(int[] words, int last)
		{
			int[] array = new int[last + 1];
			eG.Gsm.x<System.Array,System.Array>(words, 0, array, 0, array.Length, 487, 401);
			return array;
		}
		
		private readonly int signum;
		
		private readonly int[] magnitude;
		
		static internal readonly FQr brk;
		
		static internal readonly FQr s;
		
		static private readonly double[] powers;
		/// <summary>
		/// brk is zero and s is one; only powers[0] and powers[1] are set here, and PowerOfWordBase
		/// fills in the rest.
		/// </summary>
		static FQr()
		{
			brk = FQr.j(0);
			s = FQr.j(1);
			powers = new double[20];
			powers[0] = 1.0;
			powers[1] = Vh.b(2.0, 32.0, 245, 137);
		}
	}
}
