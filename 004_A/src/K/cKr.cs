/*
 * Defines four sbyte values: M is zero, e is one, v is two and R is three.
 */
namespace k
{
	public enum cKr : sbyte
	{
		e = 1,
		R = 3,
		v = 2,
		M = 0
	}
}
