/*
 * Defines sbyte values out of declaration order: S is 0, L 1, P 2, T 3, R 5 and K -1, and no
 * member is 4.
 */
namespace A
{
	public enum GYC : sbyte
	{
		S,
		P = 2,
		L = 1,
		T = 3,
		R = 5,
		K = -1
	}
}
