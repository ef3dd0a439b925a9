/*
 * Defines a three-member sbyte enumeration numbered one to three.
 */
namespace A
{
	public enum SMM : sbyte
	{
		M = 1,
		L,
		O
	}
}
