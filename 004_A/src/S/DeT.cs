/*
 * Holds the end criteria for a layout run and turns them into a progress fraction. hb ends the run
 * when the graph's A value is below 2, when DeI.J() exceeds cgs, when the iteration count reaches
 * A, or when context.d().dp() is below cgr while df() is below N. hA combines the same inputs into
 * a value from 0 up to 0.9999999, or exactly 1 once hb holds.
 */
namespace S
{
	internal class DeT : DDP
	{
		public DeT()
			: this(0.05, 0.03)
		{
		}

		protected double cgr;
		protected double N;
		/// <summary>
		/// Iteration limit. int.MaxValue means unlimited, and a(int) maps 0 to that value.
		/// </summary>
		protected int A = 2147483647;
		/// <summary>
		/// Limit on DeI.J(). long.MaxValue means unlimited, and a(long) maps 0 to that value.
		/// </summary>
		protected long cgs = 9223372036854775807L;

		public DeT(double progressThreshold, double changeThreshold)
		{
			cgr = progressThreshold;
			N = changeThreshold;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual double e()
		{
			return cgr;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void c(double value)
		{
			cgr = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual double b()
		{
			return N;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void d(double value)
		{
			N = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual int c()
		{
			return A;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(int value)
		{
			if (value == 0)
			{
				A = int.MaxValue;
				return;
			}
			A = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual long d()
		{
			return cgs;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(long value)
		{
			if (value == 0)
			{
				cgs = long.MaxValue;
				return;
			}
			cgs = value;
		}

		public virtual double hA(DDe context)
		{
			if (hb(context))
			{
				return 1d;
			}
			double span = 1d - cgr;
			// Rescales dp() so that 1 maps to 0 and cgr maps to 1. For example, cgr 0.05 and dp
			// 0.525 give 0.5.
			double progress = 1d - (context.d().dp() - cgr) / span;
			double iterationRatio = 0d;
			if (A > 0 && A < int.MaxValue)
			{
				iterationRatio = (double)context.c() / (double)A;
			}
			double result = PR.x(progress, iterationRatio, 945, 983);
			double timeRatio = 0d;
			if (cgs > 0L && cgs < long.MaxValue)
			{
				// Throws InvalidCastException unless context.E() is a DeI.
				timeRatio = (double)((DeI)(object)context.E()).J() / (double)cgs;
			}
			result = PR.x(result, timeRatio, 247, 145);
			if (result < 0d)
			{
				result = 0d;
			}
			if (result > 1d)
			{
				// Anything above 1 becomes 0.9999999, so only a finished run reports exactly 1.
				result = 0.9999999;
			}
			return result;
		}

		public virtual bool hb(DDe context)
		{
			if (((zaldaNia.jalsaTro.Algorithms.Graph)context.d().@do()).A < 2)
			{
				return true;
			}
			if (((DeI)(object)context.E()).J() > cgs)
			{
				return true;
			}
			if (context.c() >= A)
			{
				return true;
			}
			// dp() must be below cgr before df() is compared with N, and both conditions must
			// hold.
			if (!(context.d().dp() < cgr))
			{
				return false;
			}
			return context.d().df() < N;
		}
	}
}
