/*
 * Defines an sbyte enumeration running from minus two to three, with O at zero.
 */
namespace A
{
	public enum DBO : sbyte
	{
		M = -2,
		L = -1,
		O = 0,
		T = 1,
		S = 2,
		U = 3
	}
}
