/*
 * Defines a three-member sbyte enumeration valued zero to two.
 */
namespace A
{
	public enum VIO : sbyte
	{
		M,
		L,
		O
	}
}
