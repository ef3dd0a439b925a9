/*
 * Defines int flags, each a single bit from 1 to 128, with T as 2 and P as 4; I = 255 sets all
 * eight bits.
 */
using System;

namespace A
{
	[Flags]
	public enum MME : int
	{
		S = 1,
		P = 4,
		L = 8,
		T = 2,
		R = 16,
		K = 32,
		F = 64,
		V = 128,
		I = 255
	}
}
