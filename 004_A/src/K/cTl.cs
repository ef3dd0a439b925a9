/*
 * Uses the element itself as the node or edge; an element of any other type makes the cast throw.
 */
namespace k
{
	internal sealed class cTl : cMO
	{
		public override cNk.LQi CK(cNk layout, object element)
		{
			return layout.Wv((Mi) element);
		}
		public override cNk.LQO Ch(cNk layout, object element)
		{
			return layout.Wv((MU) element);
		}
		public cTl() : base()
		{
		}
	}
}
