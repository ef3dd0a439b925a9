/*
 * Defines an sbyte enumeration numbering M to S from one to five, with U last at zero.
 */
namespace A
{
	public enum QBO : sbyte
	{
		M = 1,
		L,
		O,
		T,
		S,
		U = 0
	}
}
