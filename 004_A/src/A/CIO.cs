/*
 * Defines a three-member sbyte enumeration valued zero, one and two.
 */
namespace A
{
	public enum CIO : sbyte
	{
		M,
		L,
		O
	}
}
