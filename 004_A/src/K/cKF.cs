/*
 * Defines three sbyte values: N is zero, o is one and u is two.
 */
namespace k
{
	public enum cKF : sbyte
	{
		N = 0,
		u = 2,
		o = 1
	}
}
