/*
 * Map factories: S builds VAC and P builds WAC, optionally from a source map or a comparer.
 */
using System.Collections;
namespace A
{
	public static class VIC
	{
		public static IVC S()
		{
			return new VAC();
		}
		public static IVC S(IVC S)
		{
			return new VAC(S);
		}
		public static IVC P()
		{
			return new WAC();
		}
		public static IVC P(IVC S)
		{
			return new WAC(S);
		}
		public static IVC P(IComparer S)
		{
			return new WAC(S);
		}
	}
}
