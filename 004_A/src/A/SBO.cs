/*
 * Defines a three-member sbyte enumeration valued zero to two.
 */
namespace A
{
	public enum SBO : sbyte
	{
		M,
		L,
		O
	}
}
