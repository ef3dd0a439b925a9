/*
 * Defines four sbyte values numbered one to four, so a zero default matches none of them.
 */
namespace k
{
	public enum cKM : sbyte
	{
		s = 1,
		x = 2,
		q = 3,
		v = 4
	}
}
