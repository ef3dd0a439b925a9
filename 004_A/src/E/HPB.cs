/*
 * Factories for SF. G makes an oB and Q makes an HBS, each empty or built from a source, and lO
 * passes a comparer to HBS.
 */
using System.Collections;

namespace E
{
	public static class HPB
	{
		public static SF G()
		{
			return new oB();
		}

		public static SF G(SF source)
		{
			return new oB(source);
		}

		public static SF Q()
		{
			return new HBS();
		}

		public static SF Q(SF source)
		{
			return new HBS(source);
		}

		public static SF lO(IComparer comparer)
		{
			return new HBS(comparer);
		}
	}
}
