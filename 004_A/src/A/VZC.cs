/*
 * Defines three sbyte-backed members numbered 0 through 2.
 */
namespace A
{
	public enum VZC : sbyte
	{
		S,
		P,
		L
	}
}
