/*
 * Sbyte enumeration valued 1 through 4, so its default 0 names no member.
 */
namespace A
{
	public enum CUC : sbyte
	{
		S = 1,
		P = 2,
		L = 3,
		T = 4
	}
}
