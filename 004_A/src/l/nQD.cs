/*
 * A two-member int enum, where E is 0 and w is 1.
 */
namespace l
{
	public enum nQD
	{
		E,
		w
	}
}
