using System;

namespace A
{
	/// <summary>
	/// Defines the same int flag values as OME: single bits from 1 to 256, Z 18, Q 128, M 63 and D
	/// 448.
	/// </summary>
	[Flags]
	public enum TME : int
	{
		S = 1,
		P = 2,
		L = 4,
		T = 8,
		R = 16,
		K = 32,
		F = 64,
		V = 128,
		I = 256,
		Z = 18,
		Q = 128,
		M = 63,
		D = 448
	}
}
