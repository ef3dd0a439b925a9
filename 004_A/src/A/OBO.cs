/*
 * Defines a three-member sbyte enumeration valued zero to two.
 */
namespace A
{
	public enum OBO : sbyte
	{
		M,
		L,
		O
	}
}
