/*
 * Two-member int-based enum in which W is zero and L is one.
 */
namespace A
{
	public enum WHX
	{
		W,
		L
	}
}
