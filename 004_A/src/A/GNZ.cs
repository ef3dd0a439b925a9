/*
 * Int-backed enumeration of two values: K is 0 and Z is 1.
 */
namespace A
{
	public enum GNZ
	{
		K = 0,
		Z = 1
	}
}
