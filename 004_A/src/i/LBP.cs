/*
 * Decides when a layout run is finished and reports how far it has got. uD reports done when the
 * graph's a value is below 2, when elapsed time from the owning LBj passes bws, when the iteration
 * count reaches bwr, or when context.d().dp() is below w while df() is below s. uG combines
 * quality, iteration and time shares into one progress value with cP.M.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace i
{
	internal class LBP : LND
	{
		protected double w;
		protected double s;
		/// <summary>
		/// bwr and bws hold MaxValue when unlimited. The setters map 0 to MaxValue, and uG leaves
		/// out any limit still at MaxValue.
		/// </summary>
		protected int bwr = System.Int32.MaxValue;
		protected long bws = System.Int64.MaxValue;
		public LBP() : this(0.05, 0.03)
		{
		}
		public LBP(double first, double second)
		{
			w = first;
			s = second;
		}
		public virtual double e()
		{
			return w;
		}
		public virtual void c(double value)
		{
			w = value;
		}
		public virtual double b()
		{
			return s;
		}
		public virtual void d(double value)
		{
			s = value;
		}
		public virtual int c()
		{
			return bwr;
		}
		public virtual void a(int value)
		{
			if (value == 0)
			{
				bwr = System.Int32.MaxValue;
				return;
			}
			bwr = value;
		}
		public virtual long d()
		{
			return bws;
		}
		public virtual void a(long value)
		{
			if (value == 0L)
			{
				bws = System.Int64.MaxValue;
				return;
			}
			bws = value;
		}
		public virtual double uG(LNg context)
		{
			if (uD(context))
			{
				return 1.0;
			}
			double range = 1.0 - w;
			// With w = 0.05, dp() = 0.525 gives 1 - 0.475 / 0.95 = 0.5.
			double qualityProgress = 1.0 - (context.d().dp() - w) / range;
			double iterationProgress = 0.0;
			if (bwr > 0 && bwr < System.Int32.MaxValue)
			{
				iterationProgress = (double)context.c() / (double)bwr;
			}
			double progress = cP.M(qualityProgress, iterationProgress, 341, 'č');
			double timeProgress = 0.0;
			if (bws > 0L && bws < System.Int64.MaxValue)
			{
				timeProgress = (double)((LBj)(object)context.B()).cI() / (double)bws;
			}
			progress = cP.M(progress, timeProgress, 758, 'ʮ');
			// Only a finished run reports exactly 1.0; any other value is clamped to 0 at the
			// bottom and kept just under 1 at the top.
			if (progress < 0.0)
				progress = 0.0;
			else if (progress > 1.0)
				progress = 0.9999999;
			return progress;
		}
		public virtual bool uD(LNg context)
		{
			if (((Graph)context.d().@do()).a < 2)
			{
				return true;
			}
			if (((LBj)(object)context.B()).cI() > bws)
			{
				return true;
			}
			if (context.c() >= bwr)
			{
				return true;
			}
			if (context.d().dp() < w)
			{
				return context.d().df() < s;
			}
			return false;
		}
	}
}
