/*
 * Sbyte enumeration of eight consecutive values, K through T, numbered 0 to 7.
 */
namespace A
{
	public enum ENZ : sbyte
	{
		K = 0,
		Z = 1,
		I = 2,
		U = 3,
		O = 4,
		F = 5,
		S = 6,
		T = 7
	}
}
