/*
 * Defines a four-member int enumeration valued zero through three.
 */
namespace A
{
	public enum KBO
	{
		M,
		L,
		O,
		T
	}
}
