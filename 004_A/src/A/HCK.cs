/*
 * Sbyte enumeration of four consecutive values, 0 through 3.
 */
namespace A
{
	public enum HCK : sbyte
	{
		K = 0,
		Z = 1,
		I = 2,
		U = 3
	}
}
