/*
 * Three sbyte-backed values, numbered 0 to 2.
 */
namespace S
{
	public enum DDv : sbyte
	{
		x = 0,
		I = 1,
		A = 2
	}
}
