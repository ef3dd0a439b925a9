/*
 * Pseudo-random generator over a 48-bit linear congruential state, with each state step done under
 * a lock on the instance; every output method draws high-order bits from P.
 */
namespace A
{
	/// <summary>
	/// 随机数产生类
	/// </summary>
	public class KIC
	{
		/// <summary>
		/// 默认构造器
		/// </summary>
		public KIC()
		{
			seed = MAC.T();
		}
		/// <summary>
		/// 为随机数产生器指定种子
		/// </summary>
		public KIC(long S)
		{
			F = S;
		}
		/// <summary>
		/// 生成随机数
		/// </summary>
		protected virtual int P(int S)
		{
			lock (this)
			{
				// Advances the state: multiply, add 11, keep the low 48 bits.
				seed = (seed * 0x5DEECE66DL + 0xBL) & ((1L << 48) - 1);
				return (int) (unchecked((long) ((ulong) seed >> (48 - S & 0x3F))));
			}
		}
		public virtual int L()
		{
			return P(32);
		}
		public virtual int L(int S)
		{
			if (S <= 0)
			{
				throw new System.ArgumentException("n must be greater than 0");
			}
			// For a power of two, the 31-bit draw is scaled instead: with S=8, (8 × bits) >> 31
			// keeps its top 3 bits.
			if ((S & -S) == S)
			{
				return (int) ((long) S * (long) P(31) >> 31);
			}
			int bits, result;
			do 
			{
				bits = P(31);
				result = bits % S;
			}
			while (bits - result + (S - 1) < 0);
			return result;
		}
		public virtual double T()
		{
			return (((long) P(26) << 27) + P(27)) / (double) (1L << 53);
		}
		public virtual float R()
		{
			return P(24) / ((float) (1 << 24));
		}
		public virtual bool K()
		{
			return !(P(1) == 0);
		}
		public virtual long F
		{
			
			set
			{
				lock (this)
				{
					seed = (value ^ 0x5DEECE66DL) & ((1L << 48) - 1);
				}
			}
			
		}
		private long seed;
	}
}
