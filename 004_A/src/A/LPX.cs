/*
 * Generates pseudo-random ints, doubles, floats and booleans from a 48-bit linear congruential
 * state. Every draw goes through L, which advances the state under a lock on the instance.
 */
using System;
using System.Threading;
namespace A
{
	
	public class LPX
	{
		private long seed = 0
			;
		
		public LPX()
		{
			seed=AZX.J();
		}

		public LPX(long seed)
		{
			O=seed;
		}

		virtual protected int L(int bits)
		{
			int result;
            LPX _this;
			Monitor.Enter(_this = this);
            try
			{
                // Keeps 48 bits and returns the top ones; for bits = 31 the shift is 17, giving 0
                // to 2^31-1.
                this.seed = (this.seed * 25214903917L + 11L) & 0xFFFFFFFFFFFFL;
				result = (int) (this.seed >> (48 - bits));
			}
			finally
			{
				Monitor.Exit(_this);
			}
			return result;
		}
		
		public virtual int M()
		{
			return L(32);
		}
		
		public  virtual int M(int n)
		{
			if (n <= 0)
			{
				throw new System.ArgumentException("n must be greater than 0");
			}
			// For a power of two such as 8, scaling a 31-bit draw by n and shifting right 31 keeps
			// its top 3 bits, which gives 0 to 7.
			if ((n & -n) == n)
			{
				return (int) (((n * (long) L(31)) >> 31));
			}
			int bits;
			int val;
			do 
			{
				bits = L(31);
				val = bits % n;
			}
			while (bits - val + (n - 1) < 0);
			return val;
		}

		virtual public double J()
		{
			// Joins a 26-bit and a 27-bit draw into one 53-bit integer before scaling.
			return ((((long) L(26) << 27) + L(27)) * 1.1102230246251565E-16);
		}
		
		virtual public float Z()
		{
			return L(24) * 5.9604644775390625E-08f;
		}
		
		virtual public bool P()
		{
			return (0 != L(1));
		}
		
		virtual public long O
		{
			set
			{

                 LPX _this;
				Monitor.Enter(_this = this);
                try
                {
                    seed = (value ^ 25214903917L) & 0xFFFFFFFFFFFFL;
				}
				finally
				{
					Monitor.Exit(_this);
				}
			}
			
		}
	}
}
