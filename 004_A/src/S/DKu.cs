/*
 * Lets the layout's dj() object fill the buffer from the node position.
 */
namespace S
{
	internal sealed class DKu : DDH
	{
		public DDu SS(DDj nodeState, DDe context, DDn force)
		{
			DDu inertia = context.d().dj();
			inertia.ee(nodeState.h0(), force);
			return force;
		}

		public DKu()
		{
		}
	}
}
