/*
 * Defines four sbyte-backed members valued 0 through 3.
 */
namespace A
{
	public enum ORE : sbyte
	{
		S,
		P,
		L,
		T
	}
}
