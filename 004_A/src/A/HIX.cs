/*
 * Two-member signed-byte enum whose default value is W.
 */
namespace A
{
	public enum HIX : sbyte
	{
		W,
		L
	}
}
