/*
 * Defines sbyte values S 2 and P 3, so 0 is not a named member.
 */
namespace A
{
	public enum OYC : sbyte
	{
		S = 2,
		P
	}
}
