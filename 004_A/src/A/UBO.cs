/*
 * Defines an sbyte enumeration declared out of order: T is 0, M is 1, O is 2 and L is 3.
 */
namespace A
{
	public enum UBO : sbyte
	{
		M = 1,
		L = 3,
		O = 2,
		T = 0
	}
}
