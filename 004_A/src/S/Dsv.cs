/*
 * Public sbyte enum with explicit consecutive values from L = 0 to Q = 5.
 */
namespace S {
	public enum Dsv : sbyte
	{
		L = 0,
		g = 1,
		A = 2,
		i = 3,
		N = 4,
		Q = 5
	}
}
