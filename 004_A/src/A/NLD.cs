/*
 * Internal static class holding one double constant, I, equal to 1E-3.
 */
namespace A
{
	internal static class NLD
	{
		public const double I = 1E-3;
	}
}
