/*
 * Defines sbyte flags where T equals M, L and O combined (7), Z equals S, U and J combined (0x38),
 * and Q is zero.
 */
using System;

namespace A
{
	[Flags]
	public enum GGM : sbyte
	{
		M = 1,
		L = 2,
		O = 4,
		T = 7,
		S = 8,
		U = 0x10,
		J = 0x20,
		Z = 0x38,
		Q = 0
	}
}
