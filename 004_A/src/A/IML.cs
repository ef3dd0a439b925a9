/*
 * Sixteen-member signed-byte enum with values zero through fifteen in declaration order.
 */
namespace A
{
	public enum IML : sbyte
	{
		W,
		L,
		M,
		J,
		Z,
		P,
		O,
		K,
		T,
		Q,
		I,
		H,
		V,
		S,
		D,
		G
	}
}
