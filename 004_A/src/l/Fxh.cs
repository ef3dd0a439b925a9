/*
 * Signed-byte enum with three members: l is 0, E is 1, f is 2.
 */
namespace l
{
	public enum Fxh : sbyte
	{
		l = 0,
		E = 1,
		f = 2
	}
}
