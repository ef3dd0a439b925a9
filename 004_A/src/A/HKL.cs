/*
 * Two-member signed-byte enum with values zero and one.
 */
namespace A
{
	public enum HKL : sbyte
	{
		W,
		L
	}
}
