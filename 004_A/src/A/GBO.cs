/*
 * Defines a three-member int enumeration valued zero through two.
 */
namespace A
{
	public enum GBO
	{
		M,
		L,
		O
	}
}
