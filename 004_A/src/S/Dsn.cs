/*
 * Public sbyte enum covering 0 to 3 with its explicit values declared out of order.
 */
namespace S {
	public enum Dsn : sbyte
	{
		o = 1,
		d = 3,
		H = 2,
		c = 0
	}
}
