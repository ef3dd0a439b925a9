/*
 * Static factories that return maps as JJX: W builds XZX instances and L builds CZX instances,
 * optionally from an existing map or with a comparer.
 */
using System.Collections;
namespace A
{
	
	public static class XPX
	{
		public static JJX W()
		{
			return new XZX();
		}
		
		public static JJX W(JJX map)
		{
			return new XZX(map);
			
		}

		public static JJX L()
		{
			return new CZX();
		}
		
		public static JJX L(JJX map)
		{
			return new CZX(map);
		}
		
		public static JJX L(System.Collections.IComparer comparer)
		{
			return new CZX(comparer);
		}
	}
}
