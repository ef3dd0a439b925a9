/*
 * Supplies npM with the parts stored under the node's key in the map built by QD, falling back to
 * pT.G when the map or entry is missing.
 */
namespace @l
{
	internal abstract class npC : npM
	{
		protected abstract DD QD(pn nodes);

		protected override DX iX(nna node, nne context)
		{
			pn nodes = context.d().@do();
			DD map = this.QD(nodes);
			if (map == null)
				return pT.G;
			DX parts = (DX)map.l(node.h8());
			if (parts == null)
				return pT.G;
			return parts;
		}
	}
}
