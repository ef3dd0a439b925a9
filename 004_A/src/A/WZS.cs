/*
 * Holds one double constant, 0.001.
 */
namespace A
{
	internal static class WZS
	{
		public const double S = 0.001;
	}
}
