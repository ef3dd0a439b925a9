/*
 * Four sbyte codes, 0 to 3; default(GRC) is G.
 */
namespace A
{
	public enum GRC : sbyte
	{
		G = 0, M = 1, I = 2, P = 3
	}
}
