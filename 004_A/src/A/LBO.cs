/*
 * Defines a three-member sbyte enumeration valued zero to two.
 */
namespace A
{
	public enum LBO : sbyte
	{
		M,
		L,
		O
	}
}
