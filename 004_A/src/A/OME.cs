/*
 * Defines int flags 1 to 256 plus combinations: Z 18 is P and R, M 63 is S through K, D 448 is F,
 * V and I, and Q repeats V's 128.
 */
using System;

namespace A
{
	[Flags]
	public enum OME : int
	{
		S = 1,
		P = 2,
		L = 4,
		T = 8,
		R = 16,
		K = 32,
		F = 64,
		V = 128,
		I = 256,
		Z = 18,
		Q = 128,
		M = 63,
		D = 448
	}
}
