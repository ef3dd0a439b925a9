/*
 * Enum that starts at one, so L through Z are two to five and the default value of zero names no
 * member.
 */
namespace A
{
	public enum NOL : sbyte
	{
		W = 1,
		L,
		M,
		J,
		Z
	}
}
