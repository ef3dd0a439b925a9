/*
 * Public sbyte enum; q = 1 counts implicitly up to L = 5, and h is set to 0.
 */
namespace S {
	public enum Dsq : sbyte
	{
		q = 1,
		C,
		P,
		O,
		L,
		h = 0
	}
}
