/*
 * Defines an eight-member sbyte enumeration valued zero through seven.
 */
namespace A
{
	public enum NZM : sbyte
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
