/*
 * Heap entry for YNm: a node, a flow, its key queuePos and its slot position.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed class YNw
	{
		internal int queuePos;

		internal fU node;

		internal int flow;

		internal int position;

		internal YNw(fU node, int flow)
		{
			this.node = node;
			this.flow = flow;
		}
	}
}
