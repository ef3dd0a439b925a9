/*
 * Defines an sbyte enumeration declared out of order, ranging from S at minus one to O at three.
 */
namespace A
{
	public enum VGM : sbyte
	{
		M = 2,
		L = 0,
		O = 3,
		T = 1,
		S = -1
	}
}
