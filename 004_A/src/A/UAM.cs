/*
 * Defines a five-member sbyte enumeration valued zero through four.
 */
namespace A
{
	public enum UAM : sbyte
	{
		M,
		L,
		O,
		T,
		S
	}
}
