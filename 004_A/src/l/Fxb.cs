/*
 * Signed-byte enum with three members: v is 0, r is 1, F is 2.
 */
namespace l
{
	public enum Fxb : sbyte
	{
		v = 0,
		r = 1,
		F = 2
	}
}
