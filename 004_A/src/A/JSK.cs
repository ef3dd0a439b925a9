/*
 * Sbyte flags enum in which K through V enumerate 0 to 13 using bits 0 to 3, with J and M as
 * separate single bits.
 */
using System;

namespace A
{
	[Flags]
	public enum JSK : sbyte
	{
		K = 0,
		Z = (1 << 0),
		I = (1 << 1),
		U = ((1 << 1) | (1 << 0)),
		O = (1 << 2),
		F = ((1 << 2) | (1 << 0)),
		S = ((1 << 2) | (1 << 1)),
		T = ((1 << 2) | (1 << 1) | (1 << 0)),
		L = (1 << 3),
		H = ((1 << 3) | (1 << 0)),
		D = ((1 << 3) | (1 << 1)),
		P = ((1 << 3) | (1 << 1) | (1 << 0)),
		W = ((1 << 3) | (1 << 2)),
		V = ((1 << 3) | (1 << 2) | (1 << 0)),
		/// <summary>
		/// Combines T (7), L (8) and bit 4 (16), for a total of 31.
		/// </summary>
		R = T | L | (1 << 4),
		J = (1 << 5),
		M = (1 << 6)
	}
}
