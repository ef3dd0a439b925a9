/*
 * Five-valued int-backed enum numbered implicitly zero through four.
 */
namespace A
{
	public enum TTQ
	{
		I,
		Q,
		D,
		M,
		T
	}
}
