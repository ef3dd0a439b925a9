/*
 * Defines a three-member sbyte enumeration valued zero to two.
 */
namespace A
{
	public enum EAM : sbyte
	{
		M,
		L,
		O
	}
}
