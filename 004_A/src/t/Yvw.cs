/*
 * Writes into c the result of JL on b.d().dj() with the node's h0() position.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed class Yvw : YfN
	{
		public YYw xx(YYl a, YYD b, YYZ c)
		{
			YYw origin = b.d().dj();
			origin.JL(a.h0(), c);
			return c;
		}
	}
}
