/*
 * Public sbyte enumeration with four consecutive values, 0 through 3.
 */
namespace A {
public enum ZGU : sbyte {
	U = 0,
	G = 1,
	T = 2,
	R = 3
}
}
