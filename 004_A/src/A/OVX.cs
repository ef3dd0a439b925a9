/*
 * Five-member signed-byte enum with implicit values zero through four.
 */
namespace A
{
	public enum OVX : sbyte
	{
		W,
		L,
		M,
		J,
		Z
	}
}
