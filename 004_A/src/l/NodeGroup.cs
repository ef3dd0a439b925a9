/*
 * Keeps a list of extra nodes beside the inner group's members and applies graph.z or graph.nf to
 * all of them in one call.
 */
#pragma warning disable
namespace l
{
	/// <summary>
	/// A group with additional nodes that can be hidden from and restored to a graph together.
	/// </summary>
	internal sealed partial class NodeGroup : MappedGroup
	{
		public NodeGroup()
		{
			p = new De();
		}

		public void o()
		{
			p.Clear();
		}

		public void TQ(Dp node)
		{
			p.Add(node);
		}

		public void a(Dp node)
		{
			p.Remove((object)node);
		}

		public void a(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			// Extra nodes go first and members second; TQ(graph) walks the same nodes in the
			// reverse order.
			for (Di cursor = p.u(); cursor.r; cursor.e())
				graph.z(cursor.T);
			for (ng members = inner.it(); members.r; members.e())
			{
				// Each member is cast to niM, and its a() result is the node passed to the graph.
				niM member = (niM)members.t;
				graph.z(member.a());
			}
		}

		public void TQ(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			for (ng members = inner.it(); members.r; members.e())
			{
				niM member = (niM)members.t;
				graph.nf(member.a());
			}
			for (Di cursor = p.u(); cursor.r; cursor.e())
				graph.nf(cursor.T);
		}

		public override string ToString()
		{
			return gO.v<object>(p, 'V', 9);
		}
	}
}
#pragma warning restore
