/*
 * Defines eight sbyte-backed members numbered 0 through 7.
 */
namespace A
{
	public enum URE : sbyte
	{
		S,
		P,
		L,
		T,
		R,
		K,
		F,
		V
	}
}
