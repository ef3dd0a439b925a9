/*
 * Marked as flags, yet U through M count consecutively from 0 to 13; O is 31, all five low bits,
 * which covers every value from U to M, and J (32) and V (64) are single bits above that range.
 */
namespace A {
[System.Flags]
public enum VEU : sbyte {
	U = 0,
	G = 1,
	T = 2,
	R = 3,
	S = 4,
	Q = 5,
	H = 6,
	L = 7,
	W = 8,
	F = 9,
	Z = 10,
	P = 11,
	D = 12,
	M = 13,
	O = 31,
	J = 32,
	V = 64
}
}
