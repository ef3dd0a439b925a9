/*
 * Defines sbyte values S 18, L 34 and P 66, the same numbers as HRE's L, T and R.
 */
namespace A
{
	public enum LPE : sbyte
	{
		S = 18,
		P = 66,
		L = 34
	}
}
