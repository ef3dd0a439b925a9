/*
 * Defines a two-member sbyte enumeration valued zero and one.
 */
namespace A
{
	public enum JTM : sbyte
	{
		M,
		L
	}
}
