/*
 * Defines a six-member sbyte enumeration valued zero through five.
 */
namespace A
{
	public enum PBO : sbyte
	{
		M,
		L,
		O,
		T,
		S,
		U
	}
}
