namespace A
{
	using System;

	internal class GBS : OBS
	{
		/// <summary>
		/// 2^62 - 1: two positive values below it sum to less than 2^63.
		/// </summary>
		private const long SmallMax = 4611686018427387903L;
		private const long SmallMin = -4611686018427387903L;
		internal readonly bool isSmall;
		internal readonly long smallValue;
		internal RSS bigValue;
		internal int cachedLeadingZeros = -1;
		private readonly int sign;
		internal GBS(long number)
		{
			bigValue = null;
			isSmall = true;
			smallValue = number;
			sign = number != 0L?number > 0L?1:- 1:0;
		}
		/// <summary>
		/// A value that does not fit a long gets sign 0, so Q takes its sign from the RSS.
		/// </summary>
		internal GBS(RSS number)
		{
			bigValue = number;
			if (number.T())
			{
				isSmall = true;
				smallValue = number.F();
				int tmp2 = smallValue == 0L?0:smallValue > 0L?1:- 1;
				sign = tmp2;
			}
			else
			{
				isSmall = false;
				smallValue = 1L;
				sign = 0;
			}
		}
		private RSS Big()
		{
			if (bigValue == null)
			{
				bigValue = RSS.P(smallValue);
			}
			return bigValue;
		}
		internal virtual int L()
		{
			if (bigValue == null)
			{
				return sign;
			}
			else
			{
				return bigValue.L();
			}
		}
		/* Factory methods which adapt range as possible */
		public virtual OBS V(OBS other)
		{
			GBS g = (GBS)other;
			if (isSmall && g.isSmall)
			{
				// Opposite signs cannot overflow; two zeros match neither sign branch and go to
				// RSS.
				if (sign != g.sign)
				{
					return new GBS(smallValue + g.smallValue);
				}
				if (sign > 0)
				{
					if (smallValue < SmallMax && g.smallValue < SmallMax)
					{
						return new GBS(smallValue + g.smallValue);
					}
				}
				else if (sign < 0)
				{
					if (smallValue > SmallMin && g.smallValue > SmallMin)
					{
						return new GBS(smallValue + g.smallValue);
					}
				}
			}

			return new GBS(Big().P(g.Big()));
		}

		public virtual OBS I(OBS other)
		{
			GBS g = (GBS)other;
			if (isSmall && g.isSmall)
			{
				// Equal signs cannot overflow; a zero left operand with a nonzero right one goes
				// to RSS.
				if (sign == g.sign)
				{
					return new GBS(smallValue - g.smallValue);
				}
				if (sign > 0)
				{
					if (smallValue < SmallMax && g.smallValue > SmallMin)
					{
						return new GBS(smallValue - g.smallValue);
					}
				}
				else if (sign < 0)
				{
					if (smallValue > SmallMin && g.smallValue < SmallMax)
					{
						return new GBS(smallValue - g.smallValue);
					}
				}
			}
			return new GBS(Big().T(g.Big()));
		}
		public virtual OBS Z(OBS other)
		{
			GBS f = (GBS)other;
			if (isSmall && f.isSmall)
			{
				// Factors with a and b significant bits give at most a+b bits, so over 64 leading
				// zeros keeps the product under 2^63; 2^31*2^31 still goes to RSS.
				if (this.LeadingZeros() + f.LeadingZeros() > 64)
				{
					return new GBS(smallValue * f.smallValue);
				}
			}
			return new GBS(Big().S(f.Big()));
		}
		/// <summary>Returns the number of leading zero bits of the absolute value (64 for zero). </summary>
		private int LeadingZeros()
		{
			// Binary search, cached after the first call; for 5 only the shift by 2 hits, n = 62,
			// absV = 1, giving 61.
			if (cachedLeadingZeros < 0)
			{
				long absV = System.Math.Abs(smallValue);
				if (absV == 0L)
				{
					cachedLeadingZeros = 64;
				}
				else
				{
					int n = 64;
					long rem = absV >> 32;
					if (rem != 0L)
					{
						n -= 32;
						absV = rem;
					}
					rem = absV >> 16;
					if (rem != 0L)
					{
						n -= 16;
						absV = rem;
					}
					rem = absV >> 8;
					if (rem != 0L)
					{
						n -= 8;
						absV = rem;
					}
					rem = absV >> 4;
					if (rem != 0L)
					{
						n -= 4;
						absV = rem;
					}
					rem = absV >> 2;
					if (rem != 0L)
					{
						n -= 2;
						absV = rem;
					}
					rem = absV >> 1;
					cachedLeadingZeros = (int)(rem != 0L ? n - 2:n - absV);
				}
			}
			return cachedLeadingZeros;
		}

		public virtual int Q()
		{
			if (isSmall)
			{
				return sign;
			}
			else
			{
				return Big().L();
			}
		}

		public virtual OBS M()
		{
			// long.MinValue has no positive long counterpart, so it is negated in RSS form.
			if (isSmall && smallValue != long.MinValue)
			{
				return new GBS(-smallValue);
			}
			else
			{
				return new GBS(Big().S());
			}
		}

		public virtual int D(object other)
		{
			GBS i = (GBS)other;
			if (isSmall && i.isSmall)
			{
				return TLE.I(smallValue, i.smallValue);
			}
			else
			{
				return Big().L(i.Big());
			}
		}

		public virtual double J()
		{
			if (isSmall)
			{
				return (double)smallValue;
			}
			else
			{
				return Big().P();
			}
		}

		public override bool Equals(object obj)
		{
			if (obj == this)
			{
				return true;
			}
			else if (obj is GBS)
			{
				GBS f = (GBS)obj;
				if (isSmall == f.isSmall)
				{
					if (isSmall)
					{
						return smallValue == f.smallValue;
					}
					else
					{
						return Big().Equals(f.Big());
					}
				}
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Creates and caches the RSS form even for small values.
			return Big().GetHashCode();
		}

		public override string ToString()
		{
			if (isSmall)
			{
				if (sign < 0)
				{
					return "-" + System.Convert.ToString(-smallValue, 16);
				}
				else
				{
					return System.Convert.ToString(smallValue, 16);
				}
			}
			else
			{
				return Big().ToString();
			}
		}
	}
}
