/*
 * Sbyte flags in which U is 7 from bits 0 to 2, T is 56 from bits 3 to 5, and L is 0.
 */
using System;

namespace A
{
	[Flags]
	public enum YTK : sbyte
	{
		K = 1,
		Z = 2,
		I = 4,
		U = Z | K | I,
		O = 8,
		F = 16,
		S = 32,
		T = O | F | S,
		L = 0,
	}
}
