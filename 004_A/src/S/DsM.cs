/*
 * Public sbyte enum with two members, E = 0 and v = 1.
 */
namespace S {
	public enum DsM : sbyte
	{
		E,
		v
	}
}
