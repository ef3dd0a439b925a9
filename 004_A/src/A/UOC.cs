/*
 * Three sbyte codes: G, M and I, valued 0, 1 and 2.
 */
namespace A
{
	public enum UOC : sbyte
	{
		G = 0, M = 1, I = 2
	}
}
