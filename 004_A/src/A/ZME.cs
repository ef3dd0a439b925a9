/*
 * Defines sbyte values S -1, P 0, L 1 and T 2.
 */
namespace A
{
	public enum ZME : sbyte
	{
		S = -1,
		P,
		L,
		T = 2
	}
}
