/*
 * Defines sbyte values S -1, P 0, L 1, then T 4, R 5 and K 6, so 2 and 3 are unnamed.
 */
namespace A
{
	public enum YRE : sbyte
	{
		S = -1,
		P,
		L,
		T = 4,
		R,
		K
	}
}
