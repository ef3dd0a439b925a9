/*
 * Eight-valued sbyte enum numbered implicitly zero through seven.
 */
namespace A
{
	public enum QKQ : sbyte
	{
		I,
		Q,
		D,
		M,
		T,
		F,
		S,
		K
	}
}
