/*
 * Defines sbyte values S 0, L 1 and P 2, with P declared before L.
 */
namespace A
{
	public enum ZZC : sbyte
	{
		S,
		P = 2,
		L = 1
	}
}
