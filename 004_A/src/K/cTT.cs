/*
 * Decides when a layout has converged and reports progress toward that point. S and p are
 * thresholds compared with the model's dp() and df(). bso and bsp are step and time limits: a
 * value of 0 means unlimited and is stored as MaxValue. WL and Wd can cast context.O() to cTP to
 * read elapsed time, so they need a cTP runner.
 */
using System.Threading;

namespace k
{
	internal class cTT : cNU
	{
		protected double S;
		protected double p;
		public cTT() : this(0.05, 0.03)
		{
		}
		protected int bso = int.MaxValue;
		protected long bsp = long.MaxValue;
		public cTT(double movementThreshold, double changeThreshold) : base()
		{
			S = movementThreshold;
			p = changeThreshold;
		}
		public virtual double e()
		{
			return S;
		}
		public virtual void c(double value)
		{
			S = value;
		}
		public virtual double b()
		{
			return p;
		}
		public virtual void d(double value)
		{
			p = value;
		}
		public virtual int c()
		{
			return bso;
		}
		public virtual void a(int value)
		{
			if (value == 0)
			{
				bso = int.MaxValue;
			}
			else
			{
				bso = value;
			}
		}
		public virtual long d()
		{
			return bsp;
		}
		public virtual void a(long value)
		{
			if (value == 0L)
			{
				bsp = long.MaxValue;
			}
			else
			{
				bsp = value;
			}
		}
		public virtual double WL(cND context)
		{
			if (Wd(context))
			{
				return 1d;
			}
			double range = 1d - S;
			// Example with S 0.05: dp() of 0.525 gives 1 - 0.475 / 0.95 = 0.5.
			double progress = 1d - (context.d().dp() - S) / range;
			double stepRatio = 0d;
			if (bso > 0 && bso < int.MaxValue)
			{
				stepRatio = (double) context.c() / bso;
			}
			double result = cHV.F(progress, stepRatio, 'ΰ', 997);
			double timeRatio = 0d;
			if (bsp > 0L && bsp < long.MaxValue)
			{
				timeRatio = (double) ((cTP) context.O()).Ld() / bsp;
			}
			result = cHV.F(result, timeRatio, 'Ý', 136);
			if (result < 0d)
			{
				result = 0d;
			}
			else
			{
				if (result > 1d)
				{
					// Values above 1 are held just below 1, so only a finished layout reports
					// exactly 1.
					result = 0.9999999;
				}
			}
			return result;
		}
		public virtual bool Wd(cND context)
		{
			// A graph whose H is below 2 counts as finished. Otherwise the time limit is checked
			// first, then context.c() against bso, then both thresholds.
			if (((zaldaNia.jalsaTro.Algorithms.Graph) context.d().@do()).H >= 2)
			{
				if (((cTP) context.O()).Ld() > bsp)
				{
					return true;
				}
				if (context.c() < bso)
				{
					if (context.d().dp() < S)
					{
						return context.d().df() < p;
					}
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// When (key ^ salt) - 111 is zero, the target's monitor is exited; other key pairs
		/// continue through table-derived states, and state 6 calls PulseAll on the target.
		/// </summary>
		internal static void M<T0>(T0 target, int key, char salt)
		{
			int counter = 0;
			int high = 0;
			int low = 0;
			char[] charTable = cNq.IE;
			byte[] byteTable = AD.vK.IL;
			int[] intTable = Nr.T;
			int[] otherTable = wS.Zg.TT;
			int state = 8;
			while (state != 10)
			{
				switch (state)
				{
					case 0:
					case 1:
						Monitor.Exit(target);
						state = 3;
						break;
					case 2:
						if (2480 > high - low * 5)
						{
							state = otherTable[354] - 35713;
						}
						else
						{
							state = intTable[16] - 50621;
						}
						break;
					case 3:
					case 5:
						counter++;
						low = 240;
						high = 496;
						state = 2;
						break;
					case 4:
						switch ((key ^ salt) - 111 ^ counter)
						{
							case 0:
								state = 0;
								break;
							case 1:
								state = charTable[43] - 568;
								break;
							default:
								state = 7;
								break;
						}
						break;
					case 6:
						Monitor.PulseAll(target);
						state = 3;
						break;
					case 7:
						state = byteTable[417] - 227;
						break;
					case 9:
						state = 4;
						break;
					default:
						counter = 0;
						state = 4;
						break;
				}
			}
		}
	}
}
