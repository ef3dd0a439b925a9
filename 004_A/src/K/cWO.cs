/*
 * Defines three sbyte values P, H and n, numbered zero to two.
 */
namespace k
{
	public enum cWO : sbyte
	{
		P = 0,
		H = 1,
		n = 2
	}
}
