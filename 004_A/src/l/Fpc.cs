/*
 * Signed-byte enum with two members: u has value 2 and l has value 3.
 */
namespace l
{
	public enum Fpc : sbyte
	{
		u = 2,
		l = 3
	}
}
