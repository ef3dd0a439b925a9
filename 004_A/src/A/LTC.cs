/*
 * Seven sbyte codes, numbered 0 through 6 in declaration order.
 */
namespace A
{
	public enum LTC : sbyte
	{
		G = 0, M = 1, I = 2, P = 3, U = 4, R = 5, L = 6
	}
}
