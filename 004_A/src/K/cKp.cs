/*
 * Defines eight sbyte values numbered zero through seven, with r as the default.
 */
namespace k
{
	public enum cKp : sbyte
	{
		r = 0,
		V = 1,
		T = 2,
		d = 3,
		u = 4,
		Y = 5,
		G = 6,
		p = 7
	}
}
