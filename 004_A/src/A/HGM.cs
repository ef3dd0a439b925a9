/*
 * Defines an sbyte enumeration valued 0, 1 and 2, then T at 4 and S at 8.
 */
namespace A
{
	public enum HGM : sbyte
	{
		M,
		L,
		O,
		T = 4,
		S = 8
	}
}
