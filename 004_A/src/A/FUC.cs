/*
 * Defines three int-backed members valued 0, 1 and 2 in order.
 */
namespace A
{
	public enum FUC
	{
		S,
		P,
		L
	}
}
