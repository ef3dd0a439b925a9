/*
 * Defines a five-member sbyte enumeration valued zero through four.
 */
namespace A
{
	public enum NRO : sbyte
	{
		M,
		L,
		O,
		T,
		S
	}
}
