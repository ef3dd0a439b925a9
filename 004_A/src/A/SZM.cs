/*
 * Defines a two-member int enumeration valued zero and one.
 */
namespace A
{
	public enum SZM
	{
		M,
		L
	}
}
