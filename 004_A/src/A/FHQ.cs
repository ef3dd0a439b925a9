/*
 * Five-valued sbyte enum numbered implicitly from zero through four.
 */
namespace A
{
	public enum FHQ : sbyte
	{
		I,
		Q,
		D,
		M,
		T
	}
}
