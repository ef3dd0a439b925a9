/*
 * Defines three sbyte values: N is zero, u is one and o is two.
 */
namespace k
{
	public enum cKX : sbyte
	{
		N = 0,
		u = 1,
		o = 2
	}
}
