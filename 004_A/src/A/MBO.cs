/*
 * Defines an sbyte enumeration declared out of value order: M is 1, T is 2, O is 3 and L is 4.
 */
namespace A
{
	public enum MBO : sbyte
	{
		M = 1,
		L = 4,
		O = 3,
		T = 2
	}
}
