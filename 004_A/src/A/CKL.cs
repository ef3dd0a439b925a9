/*
 * Signed-byte enum with five members numbered zero to four in order.
 */
namespace A
{
	public enum CKL : sbyte
	{
		W,
		L,
		M,
		J,
		Z
	}
}
