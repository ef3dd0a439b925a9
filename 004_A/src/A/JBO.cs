/*
 * Defines an eight-member sbyte enumeration valued zero through seven.
 */
namespace A
{
	public enum JBO : sbyte
	{
		M,
		L,
		O,
		T,
		S,
		U,
		J,
		Z
	}
}
