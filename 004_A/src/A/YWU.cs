/*
 * Int flags where U through W are single bits from 1 to 256; F (18) is G plus S, Z repeats L at
 * 128, P (63) spans U through Q, and D (448) spans H, L and W.
 */
namespace A {
[System.Flags]
public enum YWU : int {
	U = 1,
	G = 2,
	T = 4,
	R = 8,
	S = 16,
	Q = 32,
	H = 64,
	L = 128,
	W = 256,
	F = 18,
	Z = 128,
	P = 63,
	D = 448
}
}
