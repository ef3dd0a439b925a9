/*
 * Sets a node's e2 term to minus its e1 coordinate times Yvc.s(d.h(), exponent). The nested bob
 * then scales that result by factor, but only for nodes where hw() holds.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal class YvR : YfN
	{
		private int exponent = 1;

		public virtual YYw xx(YYl c, YYD d, YYZ e)
		{
			YYw position = c.h0();
			e.e2(-position.e1() * Yvc.s(d.h(), exponent));
			return e;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual int b()
		{
			return exponent;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(int c)
		{
			exponent = c;
		}

		public sealed class bob : YvR
		{
			private double factor = 1.0;

			[System.Runtime.CompilerServices.SpecialName]
			public double a()
			{
				return factor;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void a(double c)
			{
				factor = c;
			}

			public override YYw xx(YYl c, YYD d, YYZ e)
			{
				base.xx(c, d, e);
				// Nodes where hw() is false keep the unscaled base result.
				if (c.hw())
				{
					e.Ux(factor);
				}
				return e;
			}
		}
	}
}
