/*
 * Pulls a node back toward z = 0. bb writes -z * AYt.o(context.h(), power) into the third part of
 * force, with power defaulting to 1. The nested SBB also multiplies the whole force by factor
 * (default 1) when info.hw() is true.
 */
namespace E
{
	using System.Runtime.CompilerServices;
	class Ajj : AAk
	{
		internal static char[] YU;
		public virtual AAo bb(AAI info, AAh context, AAM force)
		{
			AAo position = info.h0();
			// Only the third part is written; the first two keep whatever force held when it was
			// passed in.
			force.e2(-position.e1() * AYt.o(context.h(), this.power));
			return force;
		}
		[SpecialName]
		public virtual int b()
		{
			return this.power;
		}
		[SpecialName]
		public virtual void a(int value)
		{
			this.power = value;
		}
		private int power = 1;
		public Ajj()
		{
		}
		public sealed class SBB : Ajj
		{
			[SpecialName]
			public double a()
			{
				return this.factor;
			}
			[SpecialName]
			public void a(double value)
			{
				this.factor = value;
			}
			public override AAo bb(AAI info, AAh context, AAM force)
			{
				// The base z force is set first, so the scaling below covers it too.
				base.bb(info, context, force);
				if (info.hw())
				{
					force.vb(this.factor);
				}
				return force;
			}
			private double factor = 1D;
			public SBB()
			{
			}
		}
	}
}
