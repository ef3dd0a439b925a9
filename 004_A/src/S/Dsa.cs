/*
 * Public int enum with implicit values running from T = 0 through h = 3.
 */
namespace S {
	public enum Dsa : int
	{
		T,
		p,
		d,
		h
	}
}
