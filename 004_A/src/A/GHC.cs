/*
 * Defines three sbyte-backed members valued 0 through 2.
 */
namespace A
{
	public enum GHC : sbyte
	{
		S,
		P,
		L
	}
}
