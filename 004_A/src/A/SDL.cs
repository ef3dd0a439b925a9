/*
 * Holds one internal double constant, M, equal to 0.001.
 */
namespace A
{
	internal static class SDL
	{
		public const double M = 0.001;
	}
}
