/*
 * Defines an int enumeration where M is minus one, L is zero and O is one.
 */
namespace A
{
	public enum LEM
	{
		M = -1,
		L,
		O
	}
}
