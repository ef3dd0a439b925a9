/*
 * Sixteen-valued sbyte enum with implicit values zero through fifteen.
 */
namespace A
{
	public enum TKQ : sbyte
	{
		I,
		Q,
		D,
		M,
		T,
		F,
		S,
		K,
		G,
		P,
		O,
		L,
		Z,
		U,
		W,
		R
	}
}
