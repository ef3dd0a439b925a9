/*
 * Pushes a node along its stored direction h7 with size (1 - h9) * V(h6) * strength, where
 * strength defaults to 100. A node is left alone when h6 is zero, h9 is 1, the amount is zero or
 * the direction reports eu().
 */
namespace E
{
	using System.Runtime.CompilerServices;
	sealed class AjM : AYd
	{
		private double strength;
		internal AjM() : this(100D)
		{
		}
		internal AjM(double value)
		{
			this.strength = value;
		}
		[SpecialName]
		public double a()
		{
			return this.strength;
		}
		[SpecialName]
		public void a(double value)
		{
			this.strength = value;
		}
		public void bu(AAF.SAl info, AAh context, AAM force)
		{
			if (info.h6() == 0.0)
			{
				return;
			}
			if (info.h9() == 1.0)
			{
				return;
			}
			double amount = Bz.V(info.h6(), 834, 781);
			if (amount == 0.0)
			{
				return;
			}
			AAo direction = info.h7();
			if (direction.eu())
			{
				return;
			}
			force.bN(direction.ex(), direction.ez(), direction.e1());
			force.gp();
			// The direction is copied into force and gp is applied before scaling. For example, h9
			// 0.5, amount 0.2 and strength 100 give a factor of 10, and the result is passed to
			// info.b.
			force.vb((1.0 - info.h9()) * amount * this.strength);
			info.b((AAo)force);
		}
	}
}
