/*
 * Public sbyte enum whose explicit values 1 to 4 are declared out of numeric order.
 */
namespace S {
	public enum DsD : sbyte
	{
		L = 1,
		D = 4,
		K = 2,
		e = 3
	}
}
