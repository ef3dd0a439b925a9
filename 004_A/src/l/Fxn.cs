/*
 * Signed-byte enum with three members: l is 0, D is 1, K is 2.
 */
namespace l
{
	public enum Fxn : sbyte
	{
		l = 0,
		D = 1,
		K = 2
	}
}
