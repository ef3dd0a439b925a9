/*
 * Defines sbyte codes where L, T and R are 18, 34 and 66, and K, F and V add 1 to each, giving 19,
 * 35 and 67.
 */
namespace A
{
	public enum HRE : sbyte
	{
		S,
		P,
		L = 18,
		T = 34,
		R = 66,
		K = 19,
		F = 35,
		V = 67
	}
}
