/*
 * Fills force through Me from the context's dj point and the node position.
 */
using l;

namespace l
{
	internal sealed class FAW : FYh
	{
		public FYW YY(FYJ info, FYY context, FYt force)
		{
			FYW center = context.d().dj();
			center.Me(info.h0(), force);
			return force;
		}
	}
}
