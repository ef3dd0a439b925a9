/*
 * Power-of-two values without the Flags attribute, so a combined value prints as a plain number.
 */
namespace A
{
	public enum PKL : sbyte
	{
		W = 0,
		L = 1,
		M = 2,
		J = 4,
		Z = 8
	}
}
