/*
 * Defines an int enumeration where M is one and L is zero.
 */
namespace A
{
	public enum UMM
	{
		M = 1,
		L = 0
	}
}
