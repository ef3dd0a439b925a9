/*
 * Holds three sbyte constants: 0, 1 and 2.
 */
namespace A
{
	internal static class VTC
	{
		public const sbyte S = 0;
		public const sbyte P = 1;
		public const sbyte L = 2;
	}
}
