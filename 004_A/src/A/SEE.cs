/*
 * Defines fourteen sbyte-backed members numbered 0 through 13.
 */
namespace A
{
	public enum SEE : sbyte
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
		J
	}
}
