/*
 * Defines five sbyte-backed members numbered 0 through 4.
 */
namespace A
{
	public enum UYC : sbyte
	{
		S,
		P,
		L,
		T,
		R
	}
}
