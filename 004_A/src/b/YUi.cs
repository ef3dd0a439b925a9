/*
 * Decides when a run is done and how far it has come. fE checks a minimum count, an elapsed-time
 * limit r, an iteration limit W and two thresholds F and S. fO turns the same quantities into a
 * fraction that stays below 1 until fE holds. A limit set to zero is stored as the type's maximum,
 * meaning unlimited.
 */
namespace b
{
	internal class YUi : Ybp
	{
		protected double F;
		protected double S;
		public YUi() : this(0.05, 0.03)
		{
		}
		protected int W = int.MaxValue;
		protected long r = long.MaxValue;
		public YUi(double threshold, double secondaryThreshold) : base()
		{
			this.F = threshold;
			this.S = secondaryThreshold;
		}
		public virtual double e()
		{
			return this.F;
		}
		public virtual void c(double value)
		{
			this.F = value;
		}
		public virtual double b()
		{
			return this.S;
		}
		public virtual void d(double value)
		{
			this.S = value;
		}
		public virtual int c()
		{
			return this.W;
		}
		public virtual void a(int value)
		{
			if (value == 0)
			{
				this.W = int.MaxValue;
				return;
			}
			this.W = value;
		}
		public virtual long d()
		{
			return this.r;
		}
		public virtual void a(long value)
		{
			if (value == 0L)
			{
				this.r = long.MaxValue;
				return;
			}
			this.r = value;
		}
		public virtual double fO(YbG context)
		{
			if (this.fE(context))
			{
				return 1.0;
			}
			double range = 1.0 - this.F;
			// quality is 0 when dp() equals 1 and 1 when it equals F; F 0.05 and dp() 0.525 give
			// 0.5.
			double quality = 1.0 - (context.d().dp() - this.F) / range;
			double iterationRatio = 0.0;
			if (this.W > 0 && this.W < int.MaxValue)
			{
				iterationRatio = (double)context.c() / (double)this.W;
			}
			double result = Ybi.FSm.h(quality, iterationRatio, 229, 151);
			double timeRatio = 0.0;
			if (this.r > 0L && this.r < long.MaxValue)
			{
				timeRatio = (double)((YUf)context.H()).eB() / (double)this.r;
			}
			result = Ybi.FSm.h(result, timeRatio, 530, 608);
			if (result < 0.0)
			{
				result = 0.0;
			}
			if (result > 1.0)
			{
				// Capped just under 1, so only a true fE reports 1.0.
				result = 0.9999999;
			}
			return result;
		}
		public virtual bool fE(YbG context)
		{
			if (context.d().@do().I >= 2)
			{
				if (((YUf)context.H()).eB() > this.r)
				{
					return true;
				}
				if (context.c() < this.W)
				{
					if (context.d().dp() < this.F)
					{
						return context.d().df() < this.S;
					}
					return false;
				}
			}
			return true;
		}
	}
}
