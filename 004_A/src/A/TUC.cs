/*
 * Defines four int-backed members valued 0 through 3.
 */
namespace A
{
	public enum TUC
	{
		S,
		P,
		L,
		T
	}
}
