/*
 * Defines sbyte values S 1 and P 2, so 0 is unnamed.
 */
namespace A
{
	public enum TPE : sbyte
	{
		S = 1,
		P
	}
}
