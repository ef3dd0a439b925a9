/*
 * Public sbyte enum; A defaults to 0, then the values jump to H = 3 and T = 4.
 */
namespace S {
	public enum Dqs : sbyte
	{
		A,
		H = 3,
		T = 4
	}
}
