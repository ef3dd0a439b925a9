/*
 * Three signed-byte constants, 0, 1 and 2; const values are copied into callers at compile time.
 */
namespace A
{
	internal static class XLX
	{
		public const System.SByte W = 0;

		public const System.SByte L = 1;

		public const System.SByte M = 2;
	}
}
