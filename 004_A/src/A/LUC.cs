/*
 * Defines sbyte values 1, 2, 4 and 8, each a single bit.
 */
namespace A
{
	public enum LUC : sbyte
	{
		S = 1,
		P = 2,
		L = 4,
		T = 8
	}
}
