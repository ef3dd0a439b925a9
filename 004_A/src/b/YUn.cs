/*
 * Picks YUC's sources by looking up node.h8() in the map from TM, and falls back to bs.D when the
 * map or the entry is missing.
 */
namespace b
{
	abstract internal class YUn : YUC
	{
		protected abstract Yx TM(RW graph);
		protected override RG RO(Ybd node, YbG context)
		{
			RW graph = context.d().@do();
			Yx map = this.TM(graph);
			if (map == null)
			{
				return bs.D;
			}
			RG sources = (RG)map.j(node.h8());
			if (sources == null)
			{
				return bs.D;
			}
			return sources;
		}
		protected YUn() : base()
		{
		}
	}
}
