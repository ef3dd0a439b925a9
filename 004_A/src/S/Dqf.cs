/*
 * Public sbyte enum with implicit values h = 0, N = 1 and a = 2.
 */
namespace S {
	public enum Dqf : sbyte
	{
		h,
		N,
		a
	}
}
