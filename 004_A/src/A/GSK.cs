/*
 * Int flags enum of seventeen single bits, 0 through 16, plus five masks combined from them.
 */
using System;

namespace A
{
	[Flags]
	public enum GSK
	{
		K = (1 << 0),
		Z = (1 << 1),
		I = (1 << 2),
		U = (1 << 3),
		O = (1 << 4),
		F = (1 << 5),
		S = (1 << 6),
		T = (1 << 7),
		L = (1 << 8),
		H = (1 << 9),
		D = (1 << 10),
		P = (1 << 11),
		W = (1 << 12),
		V = (1 << 13),
		R = (1 << 14),
		J = (1 << 15),
		M = (1 << 16),
		G = (K | F),
		Q = (L | H | D | P | W | V | R | J | M),
		YK = (K | U | O | F),
		KK = (Z | I | S | T),
		/// <summary>
		/// Union of the eight low bits, which equals YK | KK; for example, 1+2+4+8+16+32+64+128
		/// gives 255.
		/// </summary>
		CK = (K | Z | I | U | O | F | S | T)
	}
}
