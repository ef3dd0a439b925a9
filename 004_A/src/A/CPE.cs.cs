/*
 * Sbyte enumeration valued 0 through 6, plus a member at -1 outside that range.
 */
namespace A
{
	public enum CPE : sbyte
	{
		S = 0,
		P = 1,
		L = 2,
		T = 3,
		R = 4,
		K = 5,
		F = 6,
		V = -1
	}
}
