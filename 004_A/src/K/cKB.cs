/*
 * Defines six sbyte values: S is zero, the default, and the others are numbered one to five.
 */
namespace k
{
	public enum cKB : sbyte
	{
		T = 1,
		m = 2,
		B = 3,
		p = 4,
		f = 5,
		S = 0
	}
}
