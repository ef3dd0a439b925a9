/*
 * Defines a four-member int enumeration numbered one through four.
 */
namespace A
{
	public enum PGM
	{
		M = 1,
		L,
		O,
		T
	}
}
