/*
 * Factory for pD objects: ps or nfy, either built empty, from another pD, or, for nfy, with a
 * comparer.
 */
using System.Collections;
namespace l
{
	public static class neX
	{
		public static pD A()
		{
			return new ps();
		}
		public static pD E(pD a)
		{
			return new ps(a);
		}
		public static pD c()
		{
			return new nfy();
		}
		public static pD G(pD a)
		{
			return new nfy(a);
		}
		public static pD I(IComparer a)
		{
			return new nfy(a);
		}
	}
}
