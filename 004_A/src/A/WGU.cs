/*
 * Public sbyte enumeration with eight consecutive values, U = 0 through L = 7.
 */
namespace A {
public enum WGU : sbyte {
	U = 0,
	G = 1,
	T = 2,
	R = 3,
	S = 4,
	Q = 5,
	H = 6,
	L = 7
}
}
