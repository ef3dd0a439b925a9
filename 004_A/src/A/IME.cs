/*
 * Defines sbyte values out of declaration order: P is 0, T 1, S 2, L 3 and R -1.
 */
namespace A
{
	public enum IME : sbyte
	{
		S = 2,
		P = 0,
		L = 3,
		T = 1,
		R = -1
	}
}
