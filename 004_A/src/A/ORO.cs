/*
 * Defines an sbyte enumeration with O at 1 before L at 2, S at 5 with four skipped, and U at minus
 * one.
 */
namespace A
{
	public enum ORO : sbyte
	{
		M = 0,
		L = 2,
		O = 1,
		T = 3,
		S = 5,
		U = -1
	}
}
