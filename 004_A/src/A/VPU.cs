/*
 * Public sbyte enumeration with four consecutive values, U = 0 through R = 3.
 */
namespace A {
public enum VPU : sbyte {
	U = 0,
	G = 1,
	T = 2,
	R = 3
}
}
