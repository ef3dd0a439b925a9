/*
 * Int bit flags; some members are unions of the single bits.
 */
using System;
namespace A
{
	[Flags]
	public enum FKC : int
	{
		G = 1,
		M = 2,
		I = 4,
		P = 8,
		U = 16,
		R = 32,
		L = 64,
		H = 128,
		S = 256,
		/// <summary>
		/// D = M | U, since 2 + 16 = 18.
		/// </summary>
		D = 18,
		/// <summary>
		/// F has H's value, 128, so the two compare equal.
		/// </summary>
		F = 128,
		/// <summary>
		/// K = 63 sets G through R; O = 448 sets L, H and S.
		/// </summary>
		K = 63,
		O = 448,
	}
}
