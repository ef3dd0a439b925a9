/*
 * Picks a node's force providers from the map that jx returns for the current graph, keyed by
 * node.h8(). It falls back to Bh.l instead of null.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace i
{
	internal abstract class LBh : LBS
	{
		protected abstract Lh jx(BI p0);
		protected override BN QG(LNO node, LNg context)
		{
			BI graph = context.d().@do();
			Lh map = jx(graph);
			if (map == null)
			{
				return Bh.l;
			}
			BN providers = (BN)map.N(node.h8());
			if (providers == null)
			{
				return Bh.l;
			}
			return providers;
		}
		protected LBh()
		{
		}
	}
}
