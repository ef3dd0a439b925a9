/*
 * Defines sbyte values S 1, T 2, L 3 and P 4, declared out of order.
 */
namespace A
{
	public enum YHC : sbyte
	{
		S = 1,
		P = 4,
		L = 3,
		T = 2
	}
}
