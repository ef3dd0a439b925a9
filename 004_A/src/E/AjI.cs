/*
 * Resolves a node item to its per-node record and an edge item to its per-edge record through
 * data.pY, casting to YG and Az respectively.
 */
namespace E
{
	sealed class AjI : AYu
	{
		public override AAF.SAl gi(AAF data, object item)
		{
			return data.pY((YG)item);
		}
		public override AAF.SAk gO(AAF data, object item)
		{
			return data.pY((Az)item);
		}
	}
}
