/*
 * Defines a five-member sbyte enumeration numbered one through five, with no member at zero.
 */
namespace A
{
	public enum DGM : sbyte
	{
		M = 1,
		L,
		O,
		T,
		S
	}
}
