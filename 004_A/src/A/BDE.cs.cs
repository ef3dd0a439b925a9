/*
 * Enumeration stored as sbyte, with five members valued 0 through 4.
 */
namespace A
{
	public enum BDE : sbyte
	{
		S = 0,
		P = 1,
		L = 2,
		T = 3,
		R = 4,

	}
}
