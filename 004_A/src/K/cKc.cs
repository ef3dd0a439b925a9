/*
 * Defines three sbyte values D, G and e, numbered zero to two.
 */
namespace k
{
	public enum cKc : sbyte
	{
		D = 0,
		G = 1,
		e = 2
	}
}
