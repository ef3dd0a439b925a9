using System;
namespace l
{
	/// <summary>
	/// A fast implementation of signed integer arbitrary length arithmetic.
	/// This implementation tries to use <see cref="T:System.Int64" /> as internal representation
	/// to speed up the computation.
	/// </summary>
	internal sealed class nfH : nfC
	{

		/// <summary>
		/// The arbitrary precision representation; created lazily if the value fits into a long.
		/// </summary>
		internal nfe buh;

		/// <summary>
		/// Whether the value is held in <see cref="F:l.nfH.bug" />.
		/// </summary>
		internal readonly bool q;

		/// <summary>
		/// The value, if it fits into a long.
		/// </summary>
		internal readonly long bug;

		/// <summary>
		/// The sign of the long value.
		/// </summary>
		private readonly int sign;

		/// <summary>
		/// The cached number of leading zero bits, or a negative value if not yet computed.
		/// </summary>
		/// <remarks>Is lazily computed in method o()</remarks>
		internal int H;

		/// <summary>
		/// Creates a new instance initialized to the specified value.
		/// </summary>
		/// <param name="value">The initial value.</param>
		internal nfH(long value)
		{
			buh = null;
			q = true;
			bug = value;
			// Sign is -1, 0 or 1 and lets the arithmetic choose the fast path without comparing to
			// zero again.
			sign = value != 0L ? value > 0L ? 1 : -1 : 0;
			H = -1;
		}

		/// <summary>
		/// Creates a new instance initialized to the specified value.
		/// </summary>
		/// <param name="value">The initial value.</param>
		internal nfH(nfe value)
		{
			buh = value;
			// When the large value fits into a long it is copied so later operations can use the
			// fast path; otherwise bug and sign are dummies and q stays false.
			if (value.N())
			{
				q = true;
				bug = value.E();
				sign = bug != 0L ? bug > 0L ? 1 : -1 : 0;
			}
			else
			{
				q = false;
				bug = 1L;
				sign = 0;
			}
			H = -1;
		}

		/// <summary>
		/// Computes the value of this number in the simple arbitrary precision integer
		/// representation.
		/// </summary>
		/// <returns>The value of this number.</returns>
		private nfe Y()
		{
			if (buh == null)
			{
				buh = nfe.u(bug);
			}
			return buh;
		}

		/// <summary>
		/// When no large representation exists the cached sign is exact; otherwise the sign is read
		/// from it.
		/// </summary>
		internal int I()
		{
			if (buh == null)
			{
				return sign;
			}
			return buh.S();
		}

		/// <summary>
		/// Adds a specified integer to this number.
		/// </summary>
		/// <param name="summand">The number to add.</param>
		/// <returns>The sum of this number and the argument.</returns>
		/// <exception cref="T:System.NullReferenceException">
		/// If the argument is <c>null</c>.
		/// </exception>
		public nfC Ha(nfC summand)
		{
			nfH other = (nfH)summand;
			if (q && other.q)
			{
				// Operands of different sign can never overflow when added.
				if (sign != other.sign)
				{
					return new nfH(bug + other.bug);
				}
				if (sign > 0)
				{
					// Each operand below 2^62 - 1 keeps the sum below 2^63, so the long addition
					// cannot overflow; larger values take the arbitrary precision path.
					if (bug < 4611686018427387903L && other.bug < 4611686018427387903L)
					{
						return new nfH(bug + other.bug);
					}
				}
				else if (sign < 0)
				{
					if (bug > -4611686018427387903L && other.bug > -4611686018427387903L)
					{
						return new nfH(bug + other.bug);
					}
				}
			}
			return new nfH(Y().I(other.Y()));
		}

		/// <summary>
		/// Subtracts a specified integer from this number.
		/// </summary>
		/// <param name="subtrahend">The number to subtract.</param>
		/// <returns>The difference between this number and the argument.</returns>
		/// <exception cref="T:System.NullReferenceException">
		/// If the argument is <c>null</c>.
		/// </exception>
		public nfC Hg(nfC subtrahend)
		{
			nfH other = (nfH)subtrahend;
			if (q && other.q)
			{
				// Equal signs can never overflow when subtracted; mixed signs use the same 2^62
				// bound as addition.
				if (sign == other.sign)
				{
					return new nfH(bug - other.bug);
				}
				if (sign > 0)
				{
					if (bug < 4611686018427387903L && other.bug > -4611686018427387903L)
					{
						return new nfH(bug - other.bug);
					}
				}
				else if (sign < 0)
				{
					if (bug > -4611686018427387903L && other.bug < 4611686018427387903L)
					{
						return new nfH(bug - other.bug);
					}
				}
			}
			return new nfH(Y().HV(other.Y()));
		}

		/// <summary>
		/// Multiplies a specified integer with this number.
		/// </summary>
		/// <param name="factor">The number to multiply.</param>
		/// <returns>The product of this number and the argument.</returns>
		/// <exception cref="T:System.NullReferenceException">
		/// If the argument is <c>null</c>.
		/// </exception>
		public nfC Hw(nfC factor)
		{
			nfH other = (nfH)factor;
			if (q && other.q)
			{
				// More than 64 leading zero bits in total means the product has less than 64
				// significant bits. Example: 30 + 40 = 70 zeros leaves at most 58 bits.
				if (o() + other.o() > 64)
				{
					return new nfH(bug * other.bug);
				}
			}
			return new nfH(Y().Hy(other.Y()));
		}

		/// <summary>
		/// Returns the number of leading zero bits of the 64-bit representation
		/// of this number. The result is cached.
		/// </summary>
		/// <returns>The number of leading zero bits.</returns>
		private int o()
		{
			if (H >= 0)
			{
				return H;
			}
			// A zero input gives 64; the binary search then halves the shift width, 32, 16, 8, 4,
			// 2, 1, until the highest set bit is found.
			long alpha = QC.mv.C(bug, 303, 289);
			if (alpha == 0L)
			{
				H = 64;
				return H;
			}
			int count = 64;
			long shifted = alpha >> 32;
			if (shifted != 0L)
			{
				count -= 32;
				alpha = shifted;
			}
			shifted = alpha >> 16;
			if (shifted != 0L)
			{
				count -= 16;
				alpha = shifted;
			}
			shifted = alpha >> 8;
			if (shifted != 0L)
			{
				count -= 8;
				alpha = shifted;
			}
			shifted = alpha >> 4;
			if (shifted != 0L)
			{
				count -= 4;
				alpha = shifted;
			}
			shifted = alpha >> 2;
			if (shifted != 0L)
			{
				count -= 2;
				alpha = shifted;
			}
			shifted = alpha >> 1;
			if (shifted != 0L)
			{
				H = count - 2;
			}
			else
			{
				// Here alpha is 0 or 1, so the leading bit itself is subtracted.
				H = (int)(count - alpha);
			}
			return H;
		}

		/// <summary>
		/// Returns the signum of this number.
		/// </summary>
		/// <returns>1 if this number is positive, -1 if it's negative and 0 if it's zero.</returns>
		public int sl()
		{
			if (!q)
			{
				return Y().S();
			}
			return sign;
		}

		/// <summary>
		/// Returns a number that has the same absolute value as this number, but the
		/// opposite sign.
		/// </summary>
		/// <returns>The negative opposite of this number.</returns>
		public nfC sR()
		{
			if (!q || bug == long.MinValue)
			{
				return new nfH(Y().x());
			}
			return new nfH(-bug);
		}

		/// <summary>
		/// Compares this number with a specified number.
		/// </summary>
		/// <param name="obj">The number for comparison.</param>
		/// <returns>-1 if this number is less than the argument, 0 if they are equal and 1 otherwise.</returns>
		/// <exception cref="T:System.NullReferenceException">If the argument is <c>null</c>.</exception>
		public int HX(object obj)
		{
			nfH other = (nfH)obj;
			if (q && other.q)
			{
				return nz.q(bug, other.bug);
			}
			return Y().v(other.Y());
		}

		/// <summary>
		/// Computes the value of this number as a <see cref="T:System.Double" />.
		/// </summary>
		/// <returns>The <see cref="T:System.Double" /> value of this number.</returns>
		public double sj()
		{
			if (q)
			{
				return bug;
			}
			return Y().Y();
		}

		/// <summary>
		/// Determines whether this number is identical to a specified number.
		/// </summary>
		/// <param name="f">A number to compare with this one.</param>
		/// <returns>
		/// Whether the specified number has the same type and value as this one.
		/// </returns>
		public override bool Equals(object f)
		{
			if (f == (object)this)
				return true;
			if (!(f is nfH))
				return false;
			nfH other = (nfH)f;
			if (q != other.q)
				return false;
			// Values in different representations count as unequal even when numerically the same.
			return q ? bug == other.bug : Qi.b<object, object>(Y(), other.Y(), 278, 344);
		}

		/// <summary>
		/// Returns the hash code value for this number.
		/// </summary>
		/// <returns>A signed 32-bit integer as hash code.</returns>
		public override int GetHashCode()
		{
			// Built from the large representation so that hashes agree across both forms; this
			// creates it when absent.
			return UV.n<object>(Y(), '͝', 836);
		}

		/// <summary>
		/// Returns a string representation of this number.
		/// </summary>
		/// <returns>The string representation.</returns>
		public override string ToString()
		{
			if (!q)
				return gO.v<object>(Y(), '³', 236);
			else if (sign < 0)
				return npH.m<string, string>("-", nfT.j(-bug, 16, '\u0087', 252), 538, 592);
			return Convert.ToString(bug, 16);
		}
	}
}
