/*
 * Defines an sbyte enumeration where U, J and Z each exceed O, T and S by exactly one.
 */
namespace A
{
	public enum WJM : sbyte
	{
		M,
		L,
		O = 18,
		T = 34,
		S = 66,
		U = 19,
		J = 35,
		Z = 67
	}
}
