/*
 * Defines a three-member sbyte enumeration valued zero to two.
 */
namespace A
{
	public enum PIO : sbyte
	{
		M,
		L,
		O
	}
}
