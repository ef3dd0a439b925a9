/*
 * Defines a two-member sbyte enumeration valued zero and one.
 */
namespace A
{
	public enum SAM : sbyte
	{
		M,
		L
	}
}
