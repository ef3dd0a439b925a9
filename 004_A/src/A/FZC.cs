/*
 * Defines three sbyte-backed members valued 0, 1 and 2, so S is the default.
 */
namespace A
{
	public enum FZC : sbyte
	{
		S,
		P,
		L
	}
}
