/*
 * Defines int values S -1, P 0 and L 1.
 */
namespace A
{
	public enum OCE
	{
		S = -1,
		P,
		L
	}
}
