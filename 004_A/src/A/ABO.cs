/*
 * Defines a two-member int enumeration whose members are zero and one.
 */
namespace A
{
	public enum ABO
	{
		M,
		L
	}
}
