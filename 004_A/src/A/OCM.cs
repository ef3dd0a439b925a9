/*
 * Two-valued int-backed enum with implicit values zero and one.
 */
namespace A
{
	public enum OCM
	{
		I,
		Q
	}
}
