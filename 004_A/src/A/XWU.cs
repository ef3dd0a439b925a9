/*
 * Flags over sbyte: R (7) combines U, G and T, L (56) combines S, Q and H, and W (0) means no flag
 * is set.
 */
namespace A {
[System.Flags]
public enum XWU : sbyte {
	U = 1,
	G = 2,
	T = 4,
	R = 7,
	S = 8,
	Q = 16,
	H = 32,
	L = 56,
	W = 0
}
}
