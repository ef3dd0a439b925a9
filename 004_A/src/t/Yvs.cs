/*
 * Supplies Yvh's contributor list for each node from the map that Nx builds for the graph, and
 * falls back to vm.w when the map or the node's entry is null.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal abstract class Yvs : Yvh
	{
		protected abstract Yl Nx(vt p0);

		protected override vk Jq(YYl a, YYD b)
		{
			vt graph = b.d().@do();
			Yl map = Nx(graph);
			if (map == null)
			{
				return vm.w;
			}
			vk contributors = (vk)map.S(a.h8());
			if (contributors == null)
			{
				return vm.w;
			}
			return contributors;
		}
	}
}
