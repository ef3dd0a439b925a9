/*
 * Sbyte enumeration valued 1, 3, 2, 0, so ordering by value differs from declaration order.
 */
namespace A
{
	public enum EUC : sbyte
	{
		S = 1,
		P = 3,
		L = 2,
		T = 0
	}
}
