/*
 * Public sbyte enum; c and n continue implicitly from f = 1 as 2 and 3, and g is 4.
 */
namespace S {
	public enum DsP : sbyte
	{
		f = 1,
		c,
		n,
		g = 4
	}
}
