/*
 * Four-member signed-byte enum whose default value of zero is W.
 */
namespace A
{
	public enum IPL : sbyte
	{
		W,
		L,
		M,
		J
	}
}
