/*
 * Holds the same values as LTK: bits 0 to 8, with D equal to T at 128, H at 18, P at 63 and W at
 * 448.
 */
using System;

namespace A
{
	[Flags]
	public enum MSK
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
