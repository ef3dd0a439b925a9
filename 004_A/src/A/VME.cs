/*
 * Defines sbyte values S 0, P 1, T 2 and L 3, with L declared before T.
 */
namespace A
{
	public enum VME : sbyte
	{
		S,
		P,
		L = 3,
		T = 2
	}
}
