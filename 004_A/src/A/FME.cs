/*
 * Defines sbyte flags: T = 7 combines S, P and L, V = 56 combines R, K and F, and I = 0 sets no
 * bit.
 */
using System;
using System.Runtime.CompilerServices;

namespace A
{
	[Flags]
	public enum FME : sbyte
	{
		S = 1,
		P = 2,
		L = 4,
		T = 7,
		R = 8,
		K = 16,
		F = 32,
		V = 56,
		I = 0
	}
}
