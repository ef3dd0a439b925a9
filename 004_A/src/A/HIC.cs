/*
 * Defines sbyte values S 0, P 3 and L 4, leaving 1 and 2 unnamed.
 */
namespace A
{
	public enum HIC : sbyte
	{
		S,
		P = 3,
		L = 4
	}
}
