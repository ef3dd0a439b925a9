/*
 * Public sbyte enumeration with three consecutive values, 0 through 2.
 */
namespace A {
public enum ZNU : sbyte {
	U = 0,
	G = 1,
	T = 2
}
}
