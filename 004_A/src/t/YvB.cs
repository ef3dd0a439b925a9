/*
 * Holds tuning values for a run and derives from its state a fraction in Uv. S and P are plain
 * doubles, K caps iterations and ceb caps elapsed time, and a cap set to zero is stored as the
 * type's maximum, which switches that term off. Uv combines a progress term from f.d().dp() with
 * the iteration and time ratios through YYY.bYn.c, then clamps the result.
 */
namespace T
{
	internal class YvB : YfY
	{
		protected double S;

		protected double P;

		/// <summary>
		/// Iteration cap; at int.MaxValue (the default) or at zero or below, the iteration ratio in
		/// Uv stays 0.
		/// </summary>
		protected int K = 2147483647;

		protected long ceb = 9223372036854775807L;

		public YvB()
			: this(0.05, 0.03)
		{
		}

		public YvB(double f, double g)
		{
			S = f;
			P = g;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual double e()
		{
			return S;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void c(double f)
		{
			S = f;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual double b()
		{
			return P;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void d(double f)
		{
			P = f;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual int c()
		{
			return K;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(int f)
		{
			if (f == 0)
			{
				K = int.MaxValue;
			}
			else
			{
				K = f;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual long d()
		{
			return ceb;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(long f)
		{
			if (f == 0L)
			{
				ceb = long.MaxValue;
			}
			else
			{
				ceb = f;
			}
		}

		public virtual double Uv(YYD f)
		{
			if (UW(f))
			{
				return 1.0;
			}
			double range = 1.0 - S;
			// Worked: with S = 0.05 and dp() = 0.525, progress = 1 - 0.475 / 0.95 = 0.5; dp()
			// equal to S gives 1 and dp() = 1 gives 0.
			double progress = 1.0 - (f.d().dp() - S) / range;
			double iterationRatio = 0.0;
			if (K > 0 && K < int.MaxValue)
			{
				iterationRatio = (double)f.c() / (double)K;
			}
			double result = YYY.bYn.c(progress, iterationRatio, 729, 750);
			double timeRatio = 0.0;
			if (ceb > 0 && ceb < long.MaxValue)
			{
				// Casts f.r() to YvE and divides its JF() span by the cap; with ceb = 1000 and
				// JF() = 250 the ratio is 0.25.
				timeRatio = (double)((YvE)f.r()).JF() / (double)ceb;
			}
			result = YYY.bYn.c(result, timeRatio, 310, 257);
			// Clamped to 0 below and to 0.9999999 above, so 1.0 comes back only when UW(f) holds.
			if (result < 0.0)
			{
				result = 0.0;
			}
			else if (result > 1.0)
			{
				result = 0.9999999;
			}
			return result;
		}
	}
}
