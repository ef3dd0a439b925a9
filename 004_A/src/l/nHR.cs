/*
 * Orders edges by a score built from whether their endpoints are in the marked set and from the
 * items py.E finds for the edge in both directions.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace l
{
	internal sealed class nHR : System.Collections.IComparer
	{
		private pn context;
		private pK marked;
		public nHR(pn context, pK marked)
		{
			this.context = context;
			this.marked = marked;
		}
		public int Compare(object a, object b)
		{
			return nz.m(this.GetWeight((Dp)a), this.GetWeight((Dp)b));
		}
		private int GetWeight(Dp edge)
		{
			int weight = 0;
			// Only one endpoint penalty applies: a marked d gives -128 even if A is also marked,
			// and A alone gives -64.
			if (this.marked.PV(edge.d))
			{
				weight += -128;
			}
			else if (this.marked.PV(edge.A))
			{
				weight += -64;
			}
			// Both directions count, and a null or empty result adds nothing.
			weight += this.GetPathWeight(py.E(this.context, edge, true));
			weight += this.GetPathWeight(py.E(this.context, edge, false));
			return weight;
		}
		private int GetPathWeight(Dy items)
		{
			int weight = 0;
			if (items != null && !items.S)
			{
				DV cursor = items.n();
				while (cursor.J)
				{
					pl item = (pl)cursor.i();
					int itemWeight = 0;
					// Each item starts at -16 if j is set, else -4, then gains 1 per flag, so j
					// plus two flags yields -14.
					if (item.j)
					{
						itemWeight = -16;
					}
					else
					{
						itemWeight = -4;
					}
					if (item.E(pR.N))
					{
						itemWeight += 1;
					}
					if (item.E(pR.d))
					{
						itemWeight += 1;
					}
					if (item.E(pR.L))
					{
						itemWeight += 1;
					}
					if (item.E(pR.A))
					{
						itemWeight += 1;
					}
					weight = niH.b(itemWeight, weight, 788, '͎');
				}
			}
			return weight;
		}
	}
}
