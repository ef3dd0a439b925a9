/*
 * G is -1, so default(ZKC) is M, not the first member.
 */
namespace A
{
	public enum ZKC : sbyte
	{
		G = -1, M = 0, I = 1, P = 2
	}
}
