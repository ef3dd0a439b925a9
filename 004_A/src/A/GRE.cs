/*
 * Defines sixteen sbyte-backed members numbered 0 through 15 in declaration order.
 */
namespace A
{
	public enum GRE : sbyte
	{
		S,
		P,
		L,
		T,
		R,
		K,
		F,
		V,
		I,
		Z,
		Q,
		M,
		D,
		J,
		H,
		U
	}
}
