/*
 * Sorts edges by an integer weight so that lighter, more negative edges come first. An edge gains
 * a large negative bonus from the filter at its J end, or a smaller one at its R end, plus a
 * contribution from the element stacks at both ends.
 */
using System.Collections;
namespace H
{
	internal sealed class CVs:System.Collections.IComparer
	{
		private Ys layout;
		private VV filter;
		public CVs(Ys layout, VV it)
		{
			this.layout = layout;
			filter = it;
		}
		public int Compare(object o1, object o2)
		{
			return EdgeWeight((YC) o1) - EdgeWeight((YC) o2);
		}
		private int EdgeWeight(YC edge)
		{
			int result = 0;
			// Only one bonus applies: -128 for J takes precedence over -64 for R.
			if (filter.pu(edge.J))
			{
				result -= (1 << 7);
			}
			else if (filter.pu(edge.R))
			{
				result -= (1 << 6);
			}
			result += StackWeight(Vd.L(layout, edge, true));
			result += StackWeight(Vd.L(layout, edge, false));
			return result;
		}
		private int StackWeight(CY stack)
		{
			int result = 0;
			if (stack != null)
			{
				for(CU it = stack.k(); it.t; )
				{
					Vn pu = ((Vn) it.v());
					// Each element starts at -4, or at -16 when r is set, and each of the four
					// flags adds one, so r with b and h gives -16 + 2 = -14.
					int x = -4;
					if (pu.r)
					{
						x = -1 << 4;
					}
					if (pu.T(Vz.b))
					{
						x += 1;
					}
					if (pu.T(Vz.h))
					{
						x += 1;
					}
					if (pu.T(Vz.s))
					{
						x += 1;
					}
					if (pu.T(Vz.f))
					{
						x += 1;
					}
					// The per-element value is folded into the running result by this call rather
					// than added directly.
					result = xj.AS.u(x,result,723,690);
				}
			}
			return result;
		}
	}
}
