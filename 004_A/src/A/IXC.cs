/*
 * Three sbyte codes, 0 to 2; zeroed fields read as G.
 */
namespace A
{
	public enum IXC : sbyte
	{
		G = 0, M = 1, I = 2
	}
}
