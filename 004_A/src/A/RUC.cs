/*
 * Defines two int-backed members, S as 0 and P as 1.
 */
namespace A
{
	public enum RUC
	{
		S,
		P
	}
}
