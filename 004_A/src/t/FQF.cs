/*
 * Holds an integer in a long while it fits and in an FQr otherwise, and V tells which form is
 * active. Each arithmetic method takes a long fast path only when its bounds checks rule out
 * overflow. Otherwise it converts both operands through Big(), which builds the FQr and caches it
 * in t on first use, and it wraps the result through the FQr constructor, so a result that fits
 * goes back to the long form. Every FQQ operand is cast to FQF. LeadingZeroCount caches its result
 * in k in the same lazy way.
 */
using System;

namespace t
{
	internal sealed class FQF : FQQ
	{
		/// <summary>
		/// Returns -1, 0 or 1: the precomputed signum for the long form, otherwise the sign read
		/// from the FQr.
		/// </summary>
		public int AA()
		{
			if (!this.V)
			{
				return this.Big().j();
			}
			return this.signum;
		}
		/// <summary>
		/// The big form negates through FQr, and the result comes back in the long form if it fits.
		/// </summary>
		public FQQ As()
		{
			if (!this.V)
			{
				return new FQF(this.Big().V());
			}
			return new FQF(- this.o);
		}
		internal FQF(long value)
		{
			this.t = null;
			this.V = true;
			this.o = value;
			// The sign is derived once here, e.g. -7 gives -1; t stays null until Big needs it.
			this.signum = ((value != 0)?((value > 0)?1:- 1):0);
		}
		
		internal FQF(FQr value)
		{
			this.t = value;
			// If FF says the value fits in a long, the value and sign are copied so the fast paths
			// apply; otherwise o and signum are placeholders and every operation goes through t.
			if (value.FF())
			{
				this.V = true;
				this.o = value.m();
				this.signum = ((this.o != 0)?((this.o > 0)?1:- 1):0);
			}
			else
			{
				this.V = false;
				this.o = 1;
				this.signum = 0;
			}
		}
		
		/// <summary>
		/// Lazily builds the FQr for a long-form value and caches it in t, so later calls reuse the
		/// same object.
		/// </summary>
		private FQr Big()
		{
			if (this.t == null)
			{
				this.t = FQr.j(this.o);
			}
			return this.t;
		}
		
		/// <summary>
		/// Prefers the sign of the cached FQr when there is one, otherwise uses signum.
		/// </summary>
		internal int N()
		{
			if (this.t == null)
			{
				return this.signum;
			}
			return this.t.j();
		}
		
		/// <summary>
		/// Addition. Same-sign operands are added directly only when both are smaller in size than
		/// 2^62-1, so the sum stays within a long; opposite signs can never overflow. Two zeros, or
		/// large same-sign values such as 2^62 + 2^62, fall through to the FQr path.
		/// </summary>
		public FQQ dw(FQQ value)
		{
			FQF other = (FQF) value;
			if (this.V && other.V)
			{
				if (this.signum == other.signum)
				{
					if (this.signum > 0)
					{
						if (this.o < 4611686018427387903L && other.o < 4611686018427387903L)
						{
							return new FQF(this.o + other.o);
						}
					}
					else if (this.signum < 0)
					{
						if (this.o > -4611686018427387903L && other.o > -4611686018427387903L)
						{
							return new FQF(this.o + other.o);
						}
					}
				}
				else
				{
					return new FQF(this.o + other.o);
				}
			}
			return new FQF(this.Big().V(other.Big()));
		}
		
		/// <summary>
		/// Subtraction. Equal signs can't overflow, e.g. 5 - 9 = -4, while mixed signs use the same
		/// 2^62-1 bounds as addition. Zero minus a nonzero value matches neither sign branch, so it
		/// takes the FQr path.
		/// </summary>
		public FQQ dv(FQQ value)
		{
			FQF other = (FQF) value;
			if (this.V && other.V)
			{
				if (this.signum == other.signum)
				{
					return new FQF(this.o - other.o);
				}
				if (this.signum > 0)
				{
					if (this.o < 4611686018427387903L && other.o > -4611686018427387903L)
					{
						return new FQF(this.o - other.o);
					}
				}
				else if (this.signum < 0)
				{
					if (this.o > -4611686018427387903L && other.o < 4611686018427387903L)
					{
						return new FQF(this.o - other.o);
					}
				}
			}
			return new FQF(this.Big().OQ(other.Big()));
		}
		
		/// <summary>
		/// The long product is used only when the two LeadingZeroCount results add up to more than
		/// 64; otherwise the multiplication goes through FQr.
		/// </summary>
		public FQQ dK(FQQ value)
		{
			FQF other = (FQF) value;
			if (this.V && other.V)
			{
				if (this.LeadingZeroCount() + other.LeadingZeroCount() > 64)
				{
					return new FQF(this.o * other.o);
				}
			}
			return new FQF(this.Big().Ot(other.Big()));
		}
		
		/// <summary>
		/// Computed once and cached in k, where -1 means not yet computed. A zero from uw.Q gives
		/// 64; otherwise shifts by 32, 16, 8, 4, 2 and 1 lower count each time the shifted value is
		/// nonzero.
		/// </summary>
		private int LeadingZeroCount()
		{
			if (this.k < 0)
			{
				long bits = uw.Q(this.o, 7, 12);
				if (bits == 0)
				{
					this.k = 64;
				}
				else
				{
					int count = 64;
					long shifted;
					
					shifted = bits >> 32;
					if (shifted != 0)
					{
						count -= 32;
						bits = shifted;
					}
					
					shifted = bits >> 16;
					if (shifted != 0)
					{
						count -= 16;
						bits = shifted;
					}
					
					shifted = bits >> 8;
					if (shifted != 0)
					{
						count -= 8;
						bits = shifted;
					}
					
					shifted = bits >> 4;
					if (shifted != 0)
					{
						count -= 4;
						bits = shifted;
					}
					
					shifted = bits >> 2;
					if (shifted != 0)
					{
						count -= 2;
						bits = shifted;
					}
					
					shifted = bits >> 1;
					if (shifted != 0)
					{
						count -= 2;
					}
					else
					{
						count = (int) (count - bits);
					}
					this.k = count;
				}
			}
			return this.k;
		}
		
		/// <summary>
		/// Compares through FQr when either side is in the big form, otherwise passes the two longs
		/// to FP.E.
		/// </summary>
		public int dZ(System.Object value)
		{
			FQF other = (FQF) value;
			if (!this.V)
			{
				return this.Big().IC(other.Big());
			}
			if (!other.V)
			{
				return this.Big().IC(other.Big());
			}
			return FP.E(this.o, other.o);
		}
		
		public double Ag()
		{
			if (this.V)
			{
				return (double) this.o;
			}
			return this.Big().W();
		}
		
		/// <summary>
		/// Values in different forms never count as equal here; values in the same form compare
		/// their longs, or their FQr values through MV.O.
		/// </summary>
		public override bool Equals(System.Object value)
		{
			if ((object) this == (object) value)
			{
				return true;
			}
			if (!(value is FQF))
			{
				return false;
			}
			FQF other = (FQF) value;
			if (this.V == other.V)
			{
				if (this.V)
				{
					return this.o == other.o;
				}
				return MV.O<object,object>(this.Big(), other.Big(), 207, 255);
			}
			return false;
		}
		
		public override int GetHashCode()
		{
			// Hashes the FQr form for both kinds of value, building and caching it through Big
			// when needed.
			return Kh.R<object>(this.Big(), 'Þ', 244);
		}
		
		/// <summary>
		/// Gives hexadecimal text: big values through FQF.O, non-negative longs through
		/// Convert.ToString in base 16, and negatives by joining "-" with text built from the
		/// negated value.
		/// </summary>
		public override System.String ToString()
		{
			if (!this.V)
			{
				return FQF.O<object>(this.Big(), 396, 481);
			}
			if (this.signum < 0)
			{
				return FhF.K<string,string>("-", VX.dN.o(- this.o, 16, '\r', 84), 'ȝ', 523);
			}
			return System.Convert.ToString(this.o, 16);
		}
		
		/// <summary>
		/// Runs a state loop whose start state comes from uZ.F. State 2 yields value.ToString() and
		/// state 1 yields null, and which of them runs depends on first, second and counter.
		/// </summary>
		static internal System.String O<T0>(T0 value, short first, short second)
		{
			System.IComparable result = default;
			int counter, state;
			char[] startTable = uZ.F;
			char[] branchTable = aF.ajz;
			char[] exitTable = FQX.Nj;
			counter = 0;
			state = startTable[142] - 61308;
			while (true)
			{
				switch (state)
				{
					
					case 0: 
						state = (((second ^ first) - 109 ^ counter) == 0)?branchTable[138] - 13312:1;
						break;
					
					case 1: 
						result = null;
						state = 3;
						break;
					
					case 2: 
						result = ((object) value).ToString();
						state = 3;
						break;
					
					case 3: 
						counter++;
						state = ((second * second + second) % 2 == 0)?10:exitTable[436] - 52189;
						break;
					
					case 5: 
					case 7: 
					case 9: 
						state = 0;
						break;
					
					case 6: 
					case 10: 
					case 11: 
						return (System.String) (object) result;
					
					default: 
						counter = 0;
						state = startTable[142] - 61308;
						break;
					
				}
			}
		}
		
		/// <summary>
		/// True when o and signum hold the value; false when only t does.
		/// </summary>
		internal readonly bool V;
		
		internal readonly long o;
		
		private readonly int signum;
		
		/// <summary>
		/// Cached FQr form, null until Big() or the FQr constructor sets it.
		/// </summary>
		internal FQr t;
		
		internal int k = -1;
	}
}
