/*
 * Defines a three-member sbyte enumeration valued zero through two.
 */
namespace A
{
	public enum BIO : sbyte
	{
		M,
		L,
		O
	}
}
