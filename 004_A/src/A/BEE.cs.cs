/*
 * Sbyte enumeration valued 1 to 3, so its default 0 names no member.
 */
namespace A
{
	public enum BEE : sbyte
	{
		S = 1, P = 2, L = 3
	}
}
