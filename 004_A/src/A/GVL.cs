/*
 * Four-member signed-byte enum with values zero through three.
 */
namespace A
{
	public enum GVL : sbyte
	{
		W,
		L,
		M,
		J
	}
}
