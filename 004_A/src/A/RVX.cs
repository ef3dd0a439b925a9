/*
 * Five-member int-based enum with values zero through four.
 */
namespace A
{
	public enum RVX
	{
		W,
		L,
		M,
		J,
		Z
	}
}
