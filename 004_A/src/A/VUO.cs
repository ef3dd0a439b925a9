/*
 * Holds three internal sbyte constants valued zero, one and two.
 */
namespace A
{
	internal static class VUO
	{
		public const sbyte M = 0;

		public const sbyte L = 1;

		public const sbyte O = 2;
	}
}
