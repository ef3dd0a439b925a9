/*
 * Defines a two-member sbyte enumeration valued zero and one.
 */
namespace A
{
	public enum TBO : sbyte
	{
		M,
		L
	}
}
