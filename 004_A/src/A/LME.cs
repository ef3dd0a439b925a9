/*
 * Defines sbyte values under Flags: S through J count 0 to 13, then H is 31, U 32 and O 64.
 */
using System;

namespace A
{
	[Flags]
	public enum LME : sbyte
	{
		S,
		P,
		L,
		T,
		R,
		K,
		F,
		V,
		I,
		Z,
		Q,
		M,
		D,
		J,
		H = 31,
		U = 32,
		O = 64
	}
}
