/*
 * Defines an sbyte enumeration with gaps, valued zero, three and four.
 */
namespace A
{
	public enum MIO : sbyte
	{
		M = 0,
		L = 3,
		O = 4
	}
}
