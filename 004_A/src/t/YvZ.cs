/*
 * Applies a pull along h7() to a layout node, weighted by h6() and by strength (default 100).
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed class YvZ : Yvf
	{
		private double strength;

		internal YvZ()
			: this(100.0)
		{
		}

		internal YvZ(double c)
		{
			strength = c;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return strength;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double c)
		{
			strength = c;
		}

		public void xo(YYJ.bsn c, YYD d, YYZ e)
		{
			if (c.h6() == 0.0 || c.h9() == 1.0)
			{
				return;
			}
			double weight = OJ.V(c.h6(), 681, 657);
			if (weight != 0.0)
			{
				YYw direction = c.h7();
				if (!direction.eu())
				{
					e.xq(direction.ex(), direction.ez(), direction.e1());
					e.JW();
					// Worked: h9() = 0.25, weight 2 and strength 100 scale the normalised
					// direction by 150; h9() = 1 or h6() = 0 skips the node.
					e.Ux((1.0 - c.h9()) * weight * strength);
					c.b((YYw)e);
				}
			}
		}
	}
}
