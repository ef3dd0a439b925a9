/*
 * Defines three sbyte-backed members valued 0 through 2.
 */
namespace A
{
	public enum IZC : sbyte
	{
		S,
		P,
		L
	}
}
