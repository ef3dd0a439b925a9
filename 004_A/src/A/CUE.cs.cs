/*
 * Seven-member sbyte enumeration valued 0 through 6 in declaration order.
 */
namespace A
{
	public enum CUE : sbyte
	{
		S = 0,
		P = 1,
		L = 2,
		T = 3,
		R = 4,
		K = 5,
		F = 6
	}
}
