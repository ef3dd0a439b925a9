/*
 * Defines S through R as 1 to 5 and K as 0, the default value.
 */
namespace A
{
	public enum NUC : sbyte
	{
		S = 1,
		P,
		L,
		T,
		R,
		K = 0
	}
}
