/*
 * Signed-byte enum with a gap in its values: W is zero, L is three and M is four.
 */
namespace A
{
	public enum TPX : sbyte
	{
		W,
		L = 3,
		M = 4
	}
}
