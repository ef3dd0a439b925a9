/*
 * Two-member enum on the default int base, with values zero and one.
 */
namespace A
{
	public enum CML
	{
		W,
		L
	}
}
