/*
 * Defines an sbyte enumeration of single-bit values one, two, four and eight, with no Flags
 * attribute.
 */
namespace A
{
	public enum YBO : sbyte
	{
		M = 1,
		L = 2,
		O = 4,
		T = 8
	}
}
