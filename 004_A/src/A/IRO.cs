/*
 * Defines a five-member int enumeration valued zero through four.
 */
namespace A
{
	public enum IRO
	{
		M,
		L,
		O,
		T,
		S
	}
}
