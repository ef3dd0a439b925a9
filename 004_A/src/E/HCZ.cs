/*
 * Factories that return Sv instances of Sy, oa or ZZ, each either empty or built from a source.
 */
using System;

namespace E
{
	public static class HCZ
	{
		public static Sv G()
		{
			return new Sy();
		}

		public static Sv f(Sv source)
		{
			return new Sy(source);
		}

		public static Sv bn()
		{
			return new oa();
		}

		public static Sv K(Sv source)
		{
			return new oa(source);
		}

		public static Sv br()
		{
			return new ZZ();
		}

		public static Sv i(Sv source)
		{
			return new ZZ(source);
		}

		internal static Type F<T0>(T0 value, int first, short second)
		{
			// The value's runtime type is returned only when first XOR second equals 8. For
			// example, 10 ^ 2 = 8 returns value.GetType(); otherwise MS.pGQ is returned.
			if ((first ^ second) - 8 == 0)
			{
				return value.GetType();
			}
			return typeof(MS.pGQ);
		}
	}
}
