/*
 * Defines sbyte values S 0, P 2 and L 4.
 */
namespace A
{
	public enum POE : sbyte
	{
		S,
		P = 2,
		L = 4
	}
}
