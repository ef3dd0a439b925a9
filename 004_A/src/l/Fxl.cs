/*
 * Signed-byte enum: l is 0, E is 1, C is 2, with C declared before E.
 */
namespace l
{
	public enum Fxl : sbyte
	{
		l = 0,
		C = 2,
		E = 1
	}
}
