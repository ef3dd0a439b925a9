/*
 * Defines a two-member int enumeration valued zero and one.
 */
namespace A
{
	public enum IBO
	{
		M,
		L
	}
}
