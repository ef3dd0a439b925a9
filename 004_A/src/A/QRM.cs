/*
 * Defines a two-member sbyte enumeration valued zero and one.
 */
namespace A
{
	public enum QRM : sbyte
	{
		M,
		L
	}
}
