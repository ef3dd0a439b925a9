/*
 * Holds a start threshold m, an end threshold N and optional step and time limits. vp turns the
 * current layout state into a progress value that is exactly 1.0 only when vk reports completion
 * and otherwise stays between 0 and 0.9999999.
 */
namespace E
{
	using System.Runtime.CompilerServices;
	class AYx : AAE
	{
		protected double m;
		protected double N;
		/// <summary>
		/// Defaults to a start threshold of 0.05 and an end threshold of 0.03.
		/// </summary>
		public AYx() : this(0.050000000000000003D, 0.029999999999999999D)
		{
		}
		/// <summary>
		/// int.MaxValue means no step limit. The setter a(int) maps 0 to it, so 0 also turns the
		/// limit off.
		/// </summary>
		protected int cbd = int.MaxValue;
		/// <summary>
		/// long.MaxValue means no time limit, and a(long) maps 0 to it in the same way.
		/// </summary>
		protected long P = long.MaxValue;
		public AYx(double start, double end)
		{
			m = start;
			N = end;
		}
		[SpecialName]
		public virtual double e()
		{
			return m;
		}
		[SpecialName]
		public virtual void c(double value)
		{
			m = value;
		}
		[SpecialName]
		public virtual double b()
		{
			return N;
		}
		[SpecialName]
		public virtual void d(double value)
		{
			N = value;
		}
		[SpecialName]
		public virtual int c()
		{
			return cbd;
		}
		[SpecialName]
		public virtual void a(int value)
		{
			if (value == 0)
			{
				cbd = int.MaxValue;
			}
			else
			{
				cbd = value;
			}
		}
		[SpecialName]
		public virtual long d()
		{
			return P;
		}
		[SpecialName]
		public virtual void a(long value)
		{
			if (value == 0L)
			{
				P = long.MaxValue;
			}
			else
			{
				P = value;
			}
		}
		public virtual double vp(AAh context)
		{
			if (vk(context))
			{
				return 1.0D;
			}
			double range = 1D - m;
			// Heat progress is 1 at heat m and 0 at heat 1. With m = 0.05 and a context value of
			// 0.525, (0.525 - 0.05) / 0.95 = 0.5, so the result is 0.5.
			double heatProgress = 1D - (context.d().dp() - m) / range;
			double stepProgress = 0D;
			if (cbd > 0 && cbd < int.MaxValue)
			{
				stepProgress = (double)context.c() / (double)cbd;
			}
			double progress = AYj.o(heatProgress, stepProgress, 158, 208);
			double timeProgress = 0D;
			if (P > 0L && P < long.MaxValue)
			{
				// Elapsed time comes from the AYz that context.U() must return; any other type
				// fails the cast.
				timeProgress = (double)((AYz)(object)context.U()).V() / (double)P;
			}
			progress = AYj.o(progress, timeProgress, 703, 753);
			if (progress < 0D)
			{
				progress = 0D;
			}
			if (progress > 1D)
			{
				// Values above 1 are held just under 1, so that only the vk check above yields
				// exactly 1.0.
				progress = 0.9999999D;
			}
			return progress;
		}
	}
}
