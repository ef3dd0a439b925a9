/*
 * Factory methods that return Rx instances of two kinds; the second kind also accepts an
 * IComparer.
 */
using System.Collections;

namespace b
{
	public static class YGp
	{
		public static Rx p() => new Rz();

		public static Rx p(Rx a) => new Rz(a);

		public static Rx Y() => new YRa();

		public static Rx Y(Rx a) => new YRa(a);

		public static Rx pR(IComparer a) => new YRa(a);
	}
}
