/*
 * Defines an sbyte enumeration valued zero, two and four.
 */
namespace A
{
	public enum YRM : sbyte
	{
		M,
		L = 2,
		O = 4
	}
}
