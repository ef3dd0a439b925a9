/*
 * Represents an arbitrary-size signed integer as a sign wg of -1, 0 or 1 and a magnitude wh of
 * 32-bit words stored least significant first. Addition and subtraction compare signs and
 * magnitudes to decide whether to add magnitudes or subtract the smaller from the larger.
 * Multiplication splits words into 16-bit limbs so every partial product fits in 32 bits, then
 * packs the limbs back into words. Every operation returns a new instance, but wh arrays may be
 * shared rather than copied, as in negation and F.
 */
using System;

namespace A
{
	internal class ADD
	{
		/// <summary>
		/// Mask of 2^32 − 1, used to take the low 32 bits of a long.
		/// </summary>
		private const long wc = int.MaxValue * 2L + 1L;
		internal static readonly ADD wd = Q(0L);
		internal static readonly ADD we = Q(1L);
		/// <summary>
		/// Cache of powers of 2^32 by word index; a zero entry means not yet computed, and D(int)
		/// fills it on demand.
		/// </summary>
		private static readonly double[] wf = new double[20];
		
		private readonly int wg;

		private readonly int[] wh;

		static ADD()
		{
			wf[0] = 1.0;
			wf[1] = Math.Pow(2.0, 32.0);
		}

		/// <summary>
		/// Splits the absolute value into a low word and, only when it is nonzero, a high word; for
		/// example 2^32 + 5 gives {5, 1}.
		/// </summary>
		private ADD(long I)
		{
			wg = ADD.I(I);
		    if (wg == 0)
		    {
		        wh = new int[0];
		    }
		    else
		    {
		        long l = (I > 0L ? I : -I);
		        int high = (int) ((ulong) l >> 32);
		        wh = (high != 0 ? new[] {(int) (l & wc), high} : new[] {(int) (l & wc)});
		    }
		}

		/// <summary>
		/// Keeps Q unchanged when it is empty or its top word is nonzero; otherwise copies it up to
		/// the highest nonzero word, so that comparing magnitudes by length stays valid.
		/// </summary>
		internal ADD(int I, int[] Q)
		{
			wg = I;
		    if (Q.Length == 0 || Q[Q.Length - 1] != 0)
		        wh = Q;
		    else
		    {
		        int i = ADD.I(Q);
		        wh = i == Q.Length - 1 ? Q : ADD.I(Q, i);
		    }
		}

		public static ADD Q(long I)
		{
			return new ADD(I);
		}

		/// <summary>
		/// Adds I. With equal signs the magnitudes are added; otherwise the smaller magnitude is
		/// taken from the larger and the result takes the larger operand's sign, so 7 + (−10) gives
		/// −3. Equal magnitudes of opposite sign return the shared zero wd.
		/// </summary>
		public virtual ADD Q(ADD I)
		{
			if (wg == 0)
				return I;

			if (I.wg == 0)
				return this;

			if (wg == I.wg)
				return new ADD(wg, Q(wh, I.wh));
			// The signs differ here, so in both branches sign ends up equal to this value's sign.
			int sign = wg >= 0 ? -I.wg : wg;
			int i = ADD.I(this, I);
		    if (i < 0)
		        return new ADD(-sign, ADD.I(I.wh, wh));
		    if (i > 0)
		        return new ADD(sign, ADD.I(wh, I.wh));
		    return wd;
		}

		public virtual ADD M(ADD I)
		{
			if (wg == 0)
				return I.I();

			if (I.wg == 0)
				return this;

			if (wg == I.wg)
			{
				int i = ADD.I(this, I);
			    if (i < 0)
			        return new ADD(-wg, ADD.I(I.wh, wh));
			    if (i > 0)
			        return new ADD(wg, ADD.I(wh, I.wh));
			    return wd;
			}

			return new ADD(wg, Q(wh, I.wh));
		}

		/// <summary>
		/// Adds two magnitudes as unsigned words, swapping the arguments so the first is the
		/// longer; a final carry appends one extra word.
		/// </summary>
		private static int[] Q(int[] I, int[] Q)
		{
			if (I.Length >= Q.Length)
			{
				var is1 = new int[I.Length];
				int carry = 0;
				int i;
				for (i = 0; i < Q.Length; i++)
				{
					int i2 = Q[i];
					int i3 = I[i];
					int i4 = i2 + i3 + carry;
					is1[i] = i4;
					// The carry out of an unsigned 32-bit add is the top bit of (a AND b) OR ((a
					// OR b) AND NOT sum), which avoids 64-bit arithmetic.
					carry = (int) ((uint) (i2 & i3 | (i2 | i3) & ~i4) >> 31);
				}
				for (; i < I.Length; i++)
				{
				    int i5 = I[i];
				    int i6 = i5 + carry;
				    is1[i] = i6;
				    carry = (int) ((uint) (i5 & ~i6) >> 31);
				}
				if (carry != 0)
				{
				    int[] destination = new int[is1.Length + 1];
				    Array.Copy(is1, 0, destination, 0, is1.Length);
				    is1 = destination;
				    is1[I.Length] = carry;
				}
			    return is1;
			}
			return ADD.Q(Q, I);
		}

		private static int[] I(int[] I, int[] Q)
		{
			var localI = new int[I.Length]; // This is the result
			int j = 0;
			for (int k = 0; k < Q.Length; k++)
			{
				int n = I[k];
				int num = Q[k];
				int num2 = n - num - j;
				localI[k] = num2;
				// The borrow is the top bit of (NOT a AND b) OR (NOT (a XOR b) AND difference),
				// with the words treated as unsigned.
				j = (int) ((uint) (~n & num | ~(n ^ num) & num2) >> 31);
			}
		    for (int l = Q.Length; l < I.Length; l++)
		    {
		        int num3 = I[l];
		        int num4 = num3 - j;
		        localI[l] = num4;
		        j = (int) ((uint) (~num3 & num4) >> 31);
		    }
		    if (j != 0)
		        localI[I.Length] = j;
			return localI;
		}

		public virtual ADD I(ADD I)
		{
			if (wg == 0 || I.wg == 0)
				return wd;

			int[] fac = I.wh;
			int[] fac2 = M(wh);
			// Leaves room for every shifted row plus its final carry limb at offset 2i+1 +
			// fac2.Length.
			int[] array3 = new int[fac2.Length + 2 * fac.Length];
			for (int i = 0; i < fac.Length; i++)
			{
				ADD.I(fac[i] & 0xFFFF, 2 * i, fac2, array3);
				ADD.I((int) ((uint) (fac[i] & -65536) >> 16), 2 * i + 1, fac2, array3);
			}

			return new ADD(wg * I.wg, D(array3));
		}

		/// <summary>
		/// Expands each word into two 16-bit limbs, low half first; for example 0x12345678 becomes
		/// 0x5678 followed by 0x1234.
		/// </summary>
		private static int[] M(int[] I)
		{
			var array2 = new int[I.Length * 2];
			for (int i = 0; i < I.Length; i++)
			{
				array2[i * 2] = I[i] & 0xFFFF;
				array2[i * 2 + 1] = (int) ((uint) (I[i] & -65536) >> 16);
			}

			return array2;
		}

		/// <summary>
		/// Packs 16-bit limbs back into words after dropping trailing zero limbs; an odd limb count
		/// leaves the last word holding a single limb.
		/// </summary>
		private static int[] D(int[] I)
		{
			int num = Q(I);
			var flag = (num % 2 == 0);
			var array2 = new int[(num + 1) / 2];
		    int i = (flag ? array2.Length : array2.Length - 1);
			for (int j = 0; j < i; j++)
			{
				int num2 = j * 2;
				array2[j] = (I[num2 + 1] << 16) + I[num2];
			}

			if (!flag)
				array2[array2.Length - 1] = I[num - 1];

			return array2;
		}

		internal static void I(int I, int Q, int[] D, int[] M)
		{
			int num = 0;
			for (int i = 0; i < D.Length; i++)
			{
				int num2 = D[i] * I + M[Q + i] + num;
				M[Q + i] = num2 & 0xFFFF;
				num = (int) ((uint) num2 >> 16);
			}

			M[Q + D.Length] = num;
		}

		/// <summary>
		/// The negated value shares this instance's magnitude array.
		/// </summary>
		public virtual ADD I()
		{
			return new ADD(-wg, wh);
		}

		public virtual ADD T()
		{
			return I(this);
		}

		/// <summary>
		/// Raises to a non-negative power by square-and-multiply; for an exponent of 5 (binary
		/// 101), the result collects this and this^4.
		/// </summary>
		public virtual ADD M(int I)
		{
			if (I < 0)
			{
				throw new ArithmeticException("Negative exponent");
			}

		    if (I == 0)
		    {
		        return we;
		    }

		    if (I == 1)
		    {
		        return this;
		    }

		    ADD fI = this;
		    ADD l = we;
		    while (I != 0)
		    {
		        if ((I & 1) != 0) // extract least bit
		            l = l.I(fI);

		        fI = fI.T(); // square old factor
		        I >>= 1;
		    }
		    return l;
		}

		public virtual int D()
		{
			return wg;
		}

		/// <summary>
		/// Converts to double using only the top three words. Each word is read as unsigned and
		/// scaled by 2^32 raised to its index; lower words are ignored.
		/// </summary>
		public virtual double Q()
		{
		    if (wg == 0)
				return 0.0;

			double num = 0.0;
            for (int localI = Math.Max(0, wh.Length - 3); localI < wh.Length; localI++)
		    {
		        int localI2 = wh[localI];
		        double num2 = (localI2 < 0 ? localI2 + wf[1] : localI2);
		        double num3 = num2 * D(localI);
		        num += num3;
		    }

		    return (wg < 0 ? -num : num);
		}

		private static double D(int I)
		{
			if (I >= wf.Length)
			    return Math.Pow(wf[1], I);
		    if (wf[I] != 0.0)
		        return wf[I];
		    if (wf[I - 1] != 0.0)
		    {
		        double num = wf[I - 1] * wf[1];
		        wf[I] = num;
		        return num;
		    }
		    double num2 = Math.Pow(wf[1], I);
		    wf[I] = num2;
		    return num2;
		}

		/// <summary>
		/// Returns the low 64 bits of the magnitude times the sign; words above the second are
		/// ignored, and M() tells whether the value fits.
		/// </summary>
		public virtual long S()
		{
			switch (wh.Length)
			{
			    case 0:
				    return 0L;
			    case 1:
				    return wg * Q(wh[0]);
			    default:
				    return wg * (((long) wh[1] << 32) + Q(wh[0]));
			}
		}

		private static long Q(int I)
		{
			return 0xFFFFFFFFL & I;
		}

		public override string ToString()
		{
			return K();
		}

		/// <summary>
		/// Emits base-16 digits least significant first. Each lower word gives exactly eight digits
		/// so that inner zeros survive, while the top word stops at its last nonzero digit. The
		/// sign is appended last and the characters are reversed, so the sign comes out in front.
		/// </summary>
		internal virtual string K()
		{
		    if (wg == 0)
		    {
		        return "0";
		    }

		    var localI = new System.Text.StringBuilder(wh.Length * 11);
		    for (int i = 0; i < wh.Length - 1; i++)
		    {
		        int num = wh[i];
		        for (int j = 0; j < 8; j++)
		        {
		            localI.Append(I(num & 15));
		            num = (int) ((uint) num >> 4);
		        }
		    }

		    for (int j = wh[wh.Length - 1]; j != 0; j = (int) ((uint) j >> 4))
		        localI.Append(I(j & 15));

		    if (wg < 0)
		        localI.Append('-');
		    char[] chArray = localI.ToString().ToCharArray();
		    var stringBuilder2 = new System.Text.StringBuilder();
		    for (int index = chArray.Length - 1; index >= 0; --index)
		        stringBuilder2.Append(chArray[index]);
		    return stringBuilder2.ToString();
		}

		/// <summary>
		/// Maps a digit from 0 to 15 to its text; digits 10 to 15 come from fixed strings, and any
		/// other value above 9 throws.
		/// </summary>
		private static string I(int I)
		{
		    switch (I)
		    {
		        case 10:
		            return "A.ZPM";
		        case 11:
		            return "A.LMM";
		        case 12:
		            return "A.NNM";
		        case 13:
		            return "A.PMD";
		        case 14:
		            return "A.HID";
		        case 15:
		            return "A.JSD";
		        default:
		            if (I < 10)
		                return Convert.ToString(I);
		            throw new ArgumentException();
		    }
		}

		public virtual int I(object I)
		{
			return D((ADD) I);
		}

		/// <summary>
		/// A nonzero result of ONQ.G on the two signs decides first. Otherwise magnitudes are
		/// compared, and the result is flipped for negatives so that −5 ranks below −3.
		/// </summary>
		public virtual int D(ADD I)
		{
			int num = ONQ.G(wg, I.wg);
			if (num != 0)
				return num;

			if (wg == 0)
				return 0;

			return wg * ADD.I(this, I);
		}

		/// <summary>
		/// Compares magnitudes: the longer trimmed array is larger; for equal lengths, words are
		/// compared from the most significant down.
		/// </summary>
		private static int I(ADD I, ADD Q)
		{
			int num = ONQ.G(I.wh.Length, Q.wh.Length);
		    if (num != 0)
			    return num;

		    for (int localI = I.wh.Length - 1; localI >= 0; localI--)
		    {
		        num = ADD.I(I.wh[localI], Q.wh[localI]);
		        if (num != 0)
					return num;
		    }

		    return 0;
		}

		/// <summary>
		/// Orders two words as unsigned, so a word with its top bit set ranks above one without it.
		/// </summary>
		private static int I(int I, int Q)
		{
			if (I < 0)
			{
				if (Q < 0)
				{
					return ONQ.G(I, Q);
				}

				return 1;
			}

		    return Q < 0 ? -1 : ONQ.G(I, Q);
		}

		/// <summary>
		/// True when the value fits in a long: at most one word, or two words with the high word's
		/// top bit clear.
		/// </summary>
		internal virtual bool M()
		{
		    switch (wh.Length)
		    {
		        case 0:
		        case 1:
		            return true;
		        case 2:
		            if ((wh[1] & int.MinValue) != 0)
		                return false;
		            return true;
		        default:
		            return false;
		    }
		}

		public override bool Equals(object obj)
		{
			if (this == obj)
				return true;

			if (obj == null || GetType() != obj.GetType())
				return false;

			ADD mag = (ADD) obj;
			if (wg != mag.wg)
				return false;

			if (wh.Length != mag.wh.Length)
				return false;

			return QEM.I(wh, mag.wh);
		}

		public override int GetHashCode()
		{
			int num = 0;
			for (int i = 0; i < wh.Length; i++)
			{
				num = 31 * num + wh[i];
			}

			// Multiplying by the sign makes zero hash to 0 and gives a value and its negation
			// opposite hashes.
			return wg * num;
		}

		/// <summary>
		/// Returns the internal magnitude array itself rather than a copy, so changes to it alter
		/// this value.
		/// </summary>
		internal virtual int[] F()
		{
			return wh;
		}

		internal static int I(long I)
		{
			if (I == 0L)
				return 0;
			return (I >= 0L) ? 1 : -1;
		}

		/// <summary>
		/// Counts entries up to and including the last nonzero one; the input must contain a
		/// nonzero entry.
		/// </summary>
		private static int Q(int[] I)
		{
			int num = I.Length;
			while (I[num - 1] == 0)
			    num--;
		    return num;
		}

		/// <summary>
		/// Returns the index of the highest nonzero word, or −1 when every word is zero.
		/// </summary>
		private static int I(int[] I)
		{
			int num = I.Length - 1;
			while (num >= 0 && I[num] == 0)
			    num--;
		    return num;
		}

		/// <summary>
		/// Copies the first Q+1 words.
		/// </summary>
		private static int[] I(int[] I, int Q)
		{
			var array = new int[Q + 1];
			Array.Copy(I, 0, array, 0, array.Length);
			return array;
		}
	}
}
