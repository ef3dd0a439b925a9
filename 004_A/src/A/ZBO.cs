/*
 * Defines a four-member sbyte enumeration numbered one to four.
 */
namespace A
{
	public enum ZBO : sbyte
	{
		M = 1,
		L,
		O,
		T
	}
}
