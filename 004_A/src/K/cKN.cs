/*
 * Defines four sbyte values numbered one to four; no member is zero, so a default value matches
 * none.
 */
namespace k
{
	public enum cKN : sbyte
	{
		h = 1,
		S = 4,
		Y = 3,
		V = 2
	}
}
