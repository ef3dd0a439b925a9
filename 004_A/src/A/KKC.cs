/*
 * Codes start at 1, so default(KKC), which is 0, names no member.
 */
namespace A
{
	public enum KKC : sbyte
	{
		G = 1, M = 2, I = 3, P = 4, U = 5
	}
}
