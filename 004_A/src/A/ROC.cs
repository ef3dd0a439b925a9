/*
 * Defines five int-backed members valued 0 through 4.
 */
namespace A
{
	public enum ROC
	{
		S,
		P,
		L,
		T,
		R
	}
}
