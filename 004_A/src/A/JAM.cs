/*
 * Defines a three-member sbyte enumeration valued zero to two.
 */
namespace A
{
	public enum JAM : sbyte
	{
		M,
		L,
		O
	}
}
