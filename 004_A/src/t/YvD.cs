/*
 * Fills c with three values from b.j().B(-1.0, 1.0) and returns it.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed class YvD : YfN
	{
		public YYw xx(YYl a, YYD b, YYZ c)
		{
			c.xq(b.j().B(-1.0, 1.0), b.j().B(-1.0, 1.0), b.j().B(-1.0, 1.0));
			return c;
		}
	}
}
