/*
 * Int flags over bits 0 to 8; D repeats T's value of 128, while H is 18, P is 63 and W is 448.
 */
using System;

namespace A
{
	[Flags]
	public enum LTK
	{
		K = 1,
		Z = 1 << 1,
		I = 1 << 2,
		U = 1 << 3,
		O = 1 << 4,
		F = 1 << 5,
		S = 1 << 6,
		T = 1 << 7,
		L = 1 << 8,
		H = Z | O,
		D = 1 << 7,
		P = O | U | I | Z | F | K,
		W = L | S | T
	}
}
