/*
 * Signed-byte enum with three members: j is 0, v is 3, U is 4.
 */
namespace l
{
	public enum Fxx : sbyte
	{
		j = 0,
		v = 3,
		U = 4
	}
}
