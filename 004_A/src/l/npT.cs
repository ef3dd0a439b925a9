/*
 * Produces the force through @is from the graph's dj point and the node's position.
 */
namespace @l
{
	internal sealed class npT : nnj
	{
		public nnT DD(nna node, nne context, nng force)
		{
			nnT center = context.d().dj();
			center.@is(node.h0(), force);
			return force;
		}
	}
}
