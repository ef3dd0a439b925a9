/*
 * Public sbyte enum counting implicitly from R = 0 up to B = 7.
 */
namespace S {
	public enum DsX : sbyte
	{
		R = 0,
		H,
		u,
		P,
		e,
		M,
		k,
		B
	}
}
